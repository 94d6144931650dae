using System;

namespace Bralavik
{
    /// <summary>
    /// Marks a class whose recovery members are kept over a reconnect by the RecoveryManager.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public class RecoveryClassAttribute : Attribute
    {
    }

    /// <summary>
    /// Marks a field or property of a recovery class whose value is given back after a reconnect.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class RecoveryVariableAttribute : Attribute
    {
    }

    /// <summary>
    /// A networked object whose state outlives a dropped connection: the RecoveryManager of the
    /// battle keeps the values of its recovery members and gives them back to the object made
    /// again after the reconnect.
    /// </summary>
    public abstract class RecoveryClass : Photon.MonoBehaviour
    {
        /// <summary>
        /// The start of the networked object; the classes below add theirs.
        /// </summary>
        protected virtual void Awake()
        {
        }
    }
}
