// Stand-in for Unity's UnityEngine.Component and Behaviour (engine not rebuilt): a component forwards to its
// GameObject; Behaviour.enabled drives OnEnable/OnDisable through the engine loop.
using System;

namespace UnityEngine
{
    public partial class Component : Object
    {
        internal GameObject m_go;

        /// <summary>
        /// Still returns the object after the component has been destroyed, while Unity throws
        /// MissingReferenceException there.
        /// </summary>
        public GameObject gameObject => m_go;
        public Transform transform => m_go?.m_tf;
        public string tag { get => m_go.tag; set => m_go.tag = value; }
        public bool CompareTag(string tag) => m_go.CompareTag(tag);

        public T GetComponent<T>() => m_go.GetComponent<T>();
        public Component GetComponent(Type type) => m_go.GetComponent(type);
        public T[] GetComponents<T>() => m_go.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => m_go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => m_go.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => m_go.GetComponentInParent<T>();

        public void SendMessage(string methodName) => m_go.SendMessage(methodName);
        public void SendMessage(string methodName, object value) => m_go.SendMessage(methodName, value);
        public void SendMessage(string methodName, object value, SendMessageOptions options) => m_go.SendMessage(methodName, value, options);
        public void SendMessage(string methodName, SendMessageOptions options) => m_go.SendMessage(methodName, options);
        public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
            => m_go.BroadcastMessage(methodName, value, options);
    }

    public partial class Behaviour : Component
    {
        internal bool m_enabled = true;

        public bool enabled
        {
            get => m_enabled;
            set { if (m_enabled == value) return; m_enabled = value; if (this is MonoBehaviour mb) EngineLoop.Refresh(mb); }
        }
        public bool isActiveAndEnabled => this is MonoBehaviour mb ? mb.m_live : m_enabled && m_go != null && m_go.activeInHierarchy;
    }
}
