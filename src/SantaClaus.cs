using UnityEngine;

/// <summary>
/// The anti-cheat flags: once tampering is found, presents are hidden (nothing is saved any more)
/// and the player is marked naughty (the nickname is tinted).
/// </summary>
public class SantaClaus : SingletonObject<SantaClaus>
{
    /// <summary>
    /// Set when cheating is detected; while set, no save is written, locally or to the cloud.
    /// </summary>
    public static bool HidePresents;

    public bool IsNaughty;
}
