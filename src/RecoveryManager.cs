using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Bralavik;
using UnityEngine;

namespace Models
{
    /// <summary>
    /// Keeps the state of the battle's own networked objects over a reconnect: when the connection
    /// drops it reads the recovery members of every live object of a [RecoveryClass] class that
    /// this client owns, and after the reconnect it writes them into the objects made again.
    /// Recovery members are the fields and properties marked [RecoveryVariable] and the non-public
    /// properties named "...RecoveryProperty".
    /// </summary>
    public class RecoveryManager : SingletonObject<RecoveryManager>
    {
        private const string RecoveryPropertySuffix = "RecoveryProperty";
        private const BindingFlags DeclaredMembers = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private class RecoveryState
        {
            public Type type;
            public bool sceneObject;
            public int order;
            public object[] values;
        }

        /// <summary>
        /// Stands for a value that could not be read, and is not written back.
        /// </summary>
        private static readonly object Unread = new object();

        private static Dictionary<Type, MemberInfo[]> recoveryClasses;

        private readonly List<RecoveryClass> instances = new List<RecoveryClass>();
        private readonly List<RecoveryState> states = new List<RecoveryState>();

        protected virtual void Start()
        {
            PhotonReconnector.Instance.OnDisconnectCleanup += SaveStates;
            PhotonReconnector.Instance.OnRestore += RestoreStates;
        }

        /// <summary>
        /// Finds the classes marked [RecoveryClass] and their recovery members (once).
        /// </summary>
        public void RecoveryClasses()
        {
            if (recoveryClasses != null)
                return;

            recoveryClasses = new Dictionary<Type, MemberInfo[]>();
            foreach (Type type in typeof(RecoveryManager).Assembly.GetTypes())
            {
                if (type.IsAbstract || !typeof(RecoveryClass).IsAssignableFrom(type) || !type.IsDefined(typeof(RecoveryClassAttribute), true))
                    continue;
                recoveryClasses.Add(type, GetRecoveryMembers(type));
            }
        }

        /// <summary>
        /// Adds the live objects of recovery classes that this client owns.
        /// </summary>
        public void CollectInstances()
        {
            RecoveryClasses();
            foreach (RecoveryClass behaviour in FindObjectsOfType<RecoveryClass>())
            {
                if (instances.Contains(behaviour) || !recoveryClasses.ContainsKey(behaviour.GetType()))
                    continue;
                if (behaviour.photonView == null || !behaviour.photonView.isMine)
                    continue;
                instances.Add(behaviour);
            }
        }

        private static MemberInfo[] GetRecoveryMembers(Type type)
        {
            var members = new List<MemberInfo>();
            for (Type t = type; t != null && t != typeof(RecoveryClass); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(DeclaredMembers))
                {
                    if (field.IsDefined(typeof(RecoveryVariableAttribute), true))
                        members.Add(field);
                }
                foreach (PropertyInfo property in t.GetProperties(DeclaredMembers))
                {
                    if (!property.CanRead || !property.CanWrite || property.GetIndexParameters().Length > 0)
                        continue;
                    bool hiddenRecoveryProperty = property.Name.EndsWith(RecoveryPropertySuffix) && !property.GetGetMethod(true).IsPublic;
                    if (property.IsDefined(typeof(RecoveryVariableAttribute), true) || hiddenRecoveryProperty)
                        members.Add(property);
                }
            }
            return members.ToArray();
        }

        /// <summary>
        /// The objects in the order their states are matched: by class and by owner (the room's
        /// objects, as the bots, or the player's), then by view id.
        /// </summary>
        private IEnumerable<IGrouping<KeyValuePair<Type, bool>, RecoveryClass>> InstancesByClass()
        {
            instances.RemoveAll(i => i == null);
            return instances.OrderBy(i => i.photonView.viewID).GroupBy(i => new KeyValuePair<Type, bool>(i.GetType(), i.photonView.isSceneView));
        }

        private void SaveStates()
        {
            states.Clear();
            foreach (var group in InstancesByClass())
            {
                MemberInfo[] members = recoveryClasses[group.Key.Key];
                int order = 0;
                foreach (RecoveryClass instance in group)
                {
                    states.Add(new RecoveryState
                    {
                        type = group.Key.Key,
                        sceneObject = group.Key.Value,
                        order = order++,
                        values = members.Select(m => GetValue(m, instance)).ToArray()
                    });
                }
            }
            Debug.Log("<color=yellow>Recovery: saved " + states.Count + " objects</color>");
        }

        private void RestoreStates()
        {
            StopAllCoroutines();
            StartCoroutine(RestoreProcess());
        }

        /// <summary>
        /// Waits a frame, so that the restore handlers have made the local player again, then gives
        /// the saved values to the new objects.
        /// </summary>
        private IEnumerator RestoreProcess()
        {
            yield return null;

            CollectInstances();
            int restored = 0;
            foreach (var group in InstancesByClass())
            {
                MemberInfo[] members = recoveryClasses[group.Key.Key];
                int order = 0;
                foreach (RecoveryClass instance in group)
                {
                    RecoveryState state = states.FirstOrDefault(s => s.type == group.Key.Key && s.sceneObject == group.Key.Value && s.order == order);
                    order++;
                    if (state == null)
                        continue;
                    for (int i = 0; i < members.Length; i++)
                    {
                        if (state.values[i] != Unread)
                            SetValue(members[i], instance, state.values[i]);
                    }
                    restored++;
                }
            }
            states.Clear();
            Debug.Log("<color=yellow>Recovery: restored " + restored + " objects</color>");
        }

        private static object GetValue(MemberInfo member, object instance)
        {
            try
            {
                var field = member as FieldInfo;
                return field != null ? field.GetValue(instance) : ((PropertyInfo)member).GetValue(instance, null);
            }
            catch (Exception e)
            {
                Debug.LogWarning("Recovery: can't read " + member.Name + ": " + (e.InnerException ?? e).Message);
                return Unread;
            }
        }

        private static void SetValue(MemberInfo member, object instance, object value)
        {
            try
            {
                var field = member as FieldInfo;
                if (field != null)
                    field.SetValue(instance, value);
                else
                    ((PropertyInfo)member).SetValue(instance, value, null);
            }
            catch (Exception e)
            {
                Debug.LogWarning("Recovery: can't restore " + member.Name + ": " + (e.InnerException ?? e).Message);
            }
        }
    }
}
