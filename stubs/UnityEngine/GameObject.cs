// Stand-in for Unity's UnityEngine.GameObject (engine not rebuilt): a named node with a Transform (or RectTransform)
// and components; activation sends OnEnable/OnDisable through the engine loop; Find by name/path and by tag.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public sealed partial class GameObject : Object
    {
        internal readonly List<Component> m_comps = new List<Component>();
        internal Transform m_tf;
        internal bool m_active = true, m_asset, m_ddol;
        internal string m_tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, Type.EmptyTypes) { }
        public GameObject(string name, params Type[] components)
        {
            m_name = name;
            m_tf = Array.IndexOf(components, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform();
            m_tf.m_go = this;
            m_comps.Add(m_tf);
            EngineLoop.Register(this);
            foreach (var t in components) if (t != typeof(RectTransform) && t != typeof(Transform)) AddComponent(t);
        }

        public Transform transform => m_tf;
        public GameObject gameObject => this;
        /// <summary>
        /// Any string is accepted as a tag here, while Unity throws a UnityException when the tag
        /// is not defined in the tag manager.
        /// </summary>
        public string tag { get => m_tag; set => m_tag = value; }
        /// <summary>
        /// Any int is stored here, while Unity logs an error for a layer outside 0 to 31.
        /// </summary>
        public int layer { get; set; }
        public bool CompareTag(string tag) => m_tag == tag;

        public bool activeSelf => m_active;
        public bool activeInHierarchy
        {
            get { for (var t = m_tf; t != null; t = t.m_parent) if (!t.m_go.m_active) return false; return true; }
        }
        public void SetActive(bool value)
        {
            if (m_active == value) return;
            m_active = value;
            EngineLoop.ActivateTree(this);
        }

        // ---- components ----
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
            {
                Debug.LogError("AddComponent asking for invalid type " + type);
                return null;
            }
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(m_tf is RectTransform)) m_tf.ReplaceBy(new RectTransform());
                return m_tf;
            }
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var f in rc.GetType().GetFields())
                    if (f.GetValue(rc) is Type req && GetComponent(req) == null) AddComponent(req);
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (c is MonoBehaviour mb) EngineLoop.Refresh(mb);
            return c;
        }
        internal void Attach(Component c)
        {
            c.m_go = this;
            m_comps.Add(c);
            if (c is MonoBehaviour mb) EngineLoop.Register(mb);
        }

        public T GetComponent<T>() { foreach (var c in m_comps) if (c is T t) return t; return default; }
        public Component GetComponent(Type type) { foreach (var c in m_comps) if (type.IsInstanceOfType(c)) return c; return null; }
        public T[] GetComponents<T>() { var l = new List<T>(); foreach (var c in m_comps) if (c is T t) l.Add(t); return l.ToArray(); }
        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            var l = new List<T>(); Collect(this, includeInactive, l, true); return l.Count > 0 ? l[0] : default;
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var l = new List<T>(); Collect(this, includeInactive, l, false); return l.ToArray();
        }
        static bool Collect<T>(GameObject go, bool inactive, List<T> into, bool first)
        {
            if (!inactive && !go.activeInHierarchy) return false;
            foreach (var c in go.m_comps) if (c is T t) { into.Add(t); if (first) return true; }
            foreach (var ch in go.m_tf.m_children.ToArray()) if (Collect(ch.m_go, inactive, into, first)) return true;
            return false;
        }
        public T GetComponentInParent<T>()
        {
            for (var t = m_tf; t != null; t = t.m_parent)
                if (t.m_go.activeInHierarchy) foreach (var c in t.m_go.m_comps) if (c is T r) return r;
            return default;
        }

        // ---- messages ----
        public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool any = false;
            foreach (var c in m_comps.ToArray())
                if (c is MonoBehaviour mb && !mb.m_destroyed) any |= EngineLoop.CallByName(mb, methodName, value, true);
            if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        /// <summary>
        /// The options argument is ignored: every object is sent DontRequireReceiver, so no error
        /// is logged when nothing receives the message, unlike Unity with RequireReceiver.
        /// </summary>
        public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
            foreach (var ch in m_tf.m_children.ToArray()) ch.m_go.BroadcastMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
        }

        // ---- finding ----
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            bool rooted = name[0] == '/';
            string path = rooted ? name.Substring(1) : name;
            int slash = path.IndexOf('/');
            string head = slash < 0 ? path : path.Substring(0, slash);
            foreach (var go in EngineLoop.LiveObjects())
            {
                if (go.m_name != head || (rooted && go.m_tf.m_parent != null)) continue;
                if (slash < 0) return go;
                var t = go.m_tf.Find(path.Substring(slash + 1));
                if (t != null && t.m_go.activeInHierarchy) return t.m_go;
            }
            return null;
        }
        /// <summary>
        /// The tag is not checked here, while Unity throws a UnityException when the tag is not
        /// defined.
        /// </summary>
        public static GameObject FindWithTag(string tag) { foreach (var go in EngineLoop.LiveObjects()) if (go.m_tag == tag) return go; return null; }
        public static GameObject FindGameObjectWithTag(string tag) => FindWithTag(tag);
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            var l = new List<GameObject>(); foreach (var go in EngineLoop.LiveObjects()) if (go.m_tag == tag) l.Add(go); return l.ToArray();
        }
    }
}
