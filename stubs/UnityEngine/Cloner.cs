// Stand-in for Unity's Object.Instantiate copying and its serialization rules (engine not rebuilt). A GameObject is
// copied with its children and components. Game types copy the fields Unity serializes (public or [SerializeField],
// not static/readonly/[NonSerialized], of a serializable type); stand-in types from this library copy all their fields.
// Object references inside the copied hierarchy (also in arrays, List<T>, [Serializable] objects and delegate targets)
// point to the copies; other Object references are shared; [Serializable] plain objects are deep-copied.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        static readonly Dictionary<Type, FieldInfo[]> s_fields = new Dictionary<Type, FieldInfo[]>();
        static readonly Assembly s_lib = typeof(Object).Assembly;
        static readonly HashSet<Type> s_core = new HashSet<Type> { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(RectTransform), typeof(GameObject) };
        const BindingFlags Inst = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        // Unity's rule: is a value of this declared type written by the serializer?
        internal static bool IsSerializableType(Type t)
        {
            // Every non-pointer value type counts here, while Unity serializes a custom struct
            // only when it is marked [Serializable]; a field of an unmarked struct is copied to a
            // clone here but reset to default in Unity.
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType) return !t.IsPointer;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) { var e = t.GetElementType(); return t.GetArrayRank() == 1 && !e.IsArray && !IsList(e) && IsSerializableType(e); }
            if (IsList(t)) { var e = t.GetGenericArguments()[0]; return !e.IsArray && !IsList(e) && IsSerializableType(e); }
            if (t.IsAbstract || t.IsInterface || typeof(Delegate).IsAssignableFrom(t)) return false;
            if (t.Assembly == s_lib) return true;
            return t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && !(t.Namespace ?? "").StartsWith("System");
        }
        static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        // Fields Unity would serialize for a game type (declared in the type chain below the engine's core classes).
        internal static FieldInfo[] SerializedFields(Type type)
        {
            lock (s_fields)
            {
                if (s_fields.TryGetValue(type, out var cached)) return cached;
                var list = new List<FieldInfo>();
                var chain = new List<Type>();
                for (var t = type; t != null && t != typeof(object) && !s_core.Contains(t); t = t.BaseType) chain.Insert(0, t);
                foreach (var t in chain)
                    foreach (var f in t.GetFields(Inst))
                    {
                        if (f.IsLiteral || f.IsStatic) continue;
                        if (t.Assembly == s_lib) { list.Add(f); continue; }
                        if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                        if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
                        if (IsSerializableType(f.FieldType)) list.Add(f);
                    }
                return s_fields[type] = list.ToArray();
            }
        }

        internal static Object Clone(Object original, Transform parent, bool worldStays, (Vector3 pos, Quaternion rot)? pose)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.m_go;
            if (src == null) { var copy = original.ShallowCopy(); copy.m_name = original.m_name + "(Clone)"; return copy; }

            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            EngineLoop.s_defer++;
            GameObject root;
            try
            {
                root = CopyTree(src, null, map);
                foreach (var kv in map)
                    if (kv.Key is Component c && !(c is Transform)) CopyFields(c, kv.Value, map, 0);
                root.m_name = src.m_name + "(Clone)";
                Transform t = root.m_tf, st = src.m_tf;
                if (pose.HasValue)
                {
                    if (parent != null) t.SetParent(parent, false);
                    t.position = pose.Value.pos; t.rotation = pose.Value.rot;
                }
                else if (parent == null || worldStays)
                {
                    t.m_pos = st.position; t.m_rot = st.rotation;
                    if (parent != null) { t.m_scale = st.lossyScale; t.SetParent(parent, true); }
                }
                else t.SetParent(parent, false);
            }
            finally { EngineLoop.s_defer--; }
            EngineLoop.ActivateTree(root);
            return original is GameObject ? root : (Object)map[original];
        }

        static GameObject CopyTree(GameObject src, Transform parent, Dictionary<object, object> map)
        {
            var go = new GameObject(src.m_name, src.m_tf is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
            go.m_active = src.m_active; go.m_tag = src.m_tag; go.layer = src.layer;
            map[src] = go;
            Transform st = src.m_tf, t = go.m_tf;
            map[st] = t;
            t.m_pos = st.m_pos; t.m_rot = st.m_rot; t.m_scale = st.m_scale;
            if (st is RectTransform sr && t is RectTransform r) { r.m_anchorMin = sr.m_anchorMin; r.m_anchorMax = sr.m_anchorMax; r.m_pivot = sr.m_pivot; r.m_sizeDelta = sr.m_sizeDelta; }
            if (parent != null) { t.m_parent = parent; parent.m_children.Add(t); }
            foreach (var c in src.m_comps)
            {
                if (c is Transform) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                if (c is Behaviour b) ((Behaviour)nc).m_enabled = b.m_enabled;
                go.Attach(nc);
                map[c] = nc;
            }
            foreach (var ch in st.m_children) CopyTree(ch.m_go, t, map);
            return go;
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth)
        {
            foreach (var f in SerializedFields(src.GetType())) f.SetValue(dst, CopyValue(f.GetValue(src), map, depth + 1));
        }

        static object CopyValue(object v, Dictionary<object, object> map, int depth)
        {
            // A null field stays null in the copy, also for a field of a plain [Serializable]
            // class type, which Unity's serializer fills with a new default instance instead.
            if (v == null || v is string) return v;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            var t = v.GetType();
            // A struct is returned whole, so Object references inside it keep pointing at the
            // originals, while Unity remaps them to the copies like any other serialized
            // reference.
            if (t.IsValueType) return v;
            if (v is Delegate d) return RemapDelegate(d, map);
            if (depth > 10) return v;
            if (v is Array a)
            {
                if (a.Rank != 1) return v;
                var na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
                return na;
            }
            if (IsList(t))
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (var e in (IList)v) nl.Add(CopyValue(e, map, depth + 1));
                return nl;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>))
            {
                var nd = (IDictionary)Activator.CreateInstance(t);
                foreach (DictionaryEntry e in (IDictionary)v) nd[e.Key] = CopyValue(e.Value, map, depth + 1);
                return nd;
            }
            if (!IsSerializableType(t) || IsList(t) || t.IsArray) return v;
            object copy = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
            CopyFields(v, copy, map, depth);
            return copy;
        }

        static Delegate RemapDelegate(Delegate d, Dictionary<object, object> map)
        {
            Delegate result = null;
            foreach (var part in d.GetInvocationList())
            {
                var p = part;
                if (part.Target is Object o && map.TryGetValue(o, out var m)) p = Delegate.CreateDelegate(part.GetType(), m, part.Method);
                result = Delegate.Combine(result, p);
            }
            return result;
        }
    }
}
