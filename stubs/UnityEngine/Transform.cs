// Stand-in for Unity's UnityEngine.Transform and RectTransform (engine not rebuilt): a local position/rotation/scale
// hierarchy with world values computed through the parent chain. RectTransform keeps its layout values; its rect comes
// from sizeDelta, the anchors and the parent's rect (a root with a Canvas takes the screen size); nothing is laid out.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Transform : Component, IEnumerable
    {
        internal Vector3 m_pos;
        internal Quaternion m_rot = Quaternion.identity;
        internal Vector3 m_scale = Vector3.one;
        internal Transform m_parent;
        internal List<Transform> m_children = new List<Transform>();

        internal Transform() { }

        public Vector3 localPosition { get => m_pos; set => m_pos = value; }
        public Quaternion localRotation { get => m_rot; set => m_rot = value; }
        public Vector3 localScale { get => m_scale; set => m_scale = value; }
        public Vector3 localEulerAngles { get => m_rot.eulerAngles; set => m_rot = Quaternion.Euler(value); }

        public Vector3 position
        {
            get => m_parent == null ? m_pos : m_parent.TransformPoint(m_pos);
            set => m_pos = m_parent == null ? value : m_parent.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => m_parent == null ? m_rot : m_parent.rotation * m_rot;
            set => m_rot = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 lossyScale => m_parent == null ? m_scale : Mul(m_parent.lossyScale, m_scale);
        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;

        public void SetPositionAndRotation(Vector3 position, Quaternion rotation) { this.position = position; this.rotation = rotation; }

        public Vector3 TransformPoint(Vector3 p)
        {
            for (var t = this; t != null; t = t.m_parent) p = t.m_pos + t.m_rot * Mul(t.m_scale, p);
            return p;
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            if (m_parent != null) p = m_parent.InverseTransformPoint(p);
            p = Quaternion.Inverse(m_rot) * (p - m_pos);
            return new Vector3(Div(p.x, m_scale.x), Div(p.y, m_scale.y), Div(p.z, m_scale.z));
        }
        public Vector3 TransformDirection(Vector3 d) => rotation * d;
        public Vector3 InverseTransformDirection(Vector3 d) => Quaternion.Inverse(rotation) * d;

        public void Translate(Vector3 translation) => position += TransformDirection(translation);
        public void Rotate(Vector3 eulers) => m_rot = m_rot * Quaternion.Euler(eulers);
        public void Rotate(float xAngle, float yAngle, float zAngle) => Rotate(new Vector3(xAngle, yAngle, zAngle));
        public void Rotate(Vector3 axis, float angle) => m_rot = m_rot * Quaternion.AngleAxis(angle, axis);
        public void LookAt(Vector3 worldPosition) { var d = worldPosition - position; if (d != Vector3.zero) rotation = Quaternion.LookRotation(d); }
        public void LookAt(Transform target) => LookAt(target.position);

        static Vector3 Mul(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        static float Div(float a, float b) => b == 0f ? 0f : a / b;

        // ---- hierarchy ----
        public Transform parent { get => m_parent; set => SetParent(value, true); }
        public Transform root { get { var t = this; while (t.m_parent != null) t = t.m_parent; return t; } }
        public int childCount => m_children.Count;
        public Transform GetChild(int index) => m_children[index];

        public void SetParent(Transform parent) => SetParent(parent, true);
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (parent == m_parent) return;
            for (var p = parent; p != null; p = p.m_parent)
                if (p == this) { Debug.LogError("Cannot make a Transform a child of itself or of its own child."); return; }
            Vector3 wp = position, ws = lossyScale; Quaternion wr = rotation;
            m_parent?.m_children.Remove(this);
            m_parent = parent;
            parent?.m_children.Add(this);
            if (worldPositionStays)
            {
                position = wp; rotation = wr;
                var ps = parent == null ? Vector3.one : parent.lossyScale;
                m_scale = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
            }
            if (parent != null && (parent.m_go.m_asset || parent.m_go.m_ddol))
                EngineLoop.MarkTree(m_go, parent.m_go.m_asset ? true : null, parent.m_go.m_ddol ? true : null);
            EngineLoop.ActivateTree(m_go);
        }
        public void DetachChildren() { foreach (var c in m_children.ToArray()) c.SetParent(null, true); }
        public bool IsChildOf(Transform parent) { for (var t = this; t != null; t = t.m_parent) if (t == parent) return true; return false; }

        public Transform Find(string n)
        {
            var t = this;
            foreach (var part in n.Split('/'))
            {
                Transform hit = null;
                foreach (var c in t.m_children) if (c.m_go.m_name == part) { hit = c; break; }
                if (hit == null) return null;
                t = hit;
            }
            return t;
        }

        /// <summary>
        /// A root Transform always gives 0 here, whereas Unity gives its place among the scene's
        /// root objects.
        /// </summary>
        public int GetSiblingIndex() => m_parent == null ? 0 : m_parent.m_children.IndexOf(this);
        public void SetSiblingIndex(int index)
        {
            // A root Transform is left where it is, whereas Unity reorders it among the scene's
            // root objects.
            if (m_parent == null) return;
            var l = m_parent.m_children;
            l.Remove(this);
            l.Insert(System.Math.Clamp(index, 0, l.Count), this);
        }
        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        // Like Unity, enumerates by index, so children moved away during a foreach are skipped.
        public IEnumerator GetEnumerator() { for (int i = 0; i < m_children.Count; i++) yield return m_children[i]; }

        // Swaps this Transform for another (used when a RectTransform is added), keeping place and children.
        internal void ReplaceBy(Transform n)
        {
            var go = m_go;
            n.m_go = go; n.m_pos = m_pos; n.m_rot = m_rot; n.m_scale = m_scale;
            n.m_parent = m_parent; n.m_children = m_children;
            if (m_parent != null) m_parent.m_children[m_parent.m_children.IndexOf(this)] = n;
            foreach (var c in m_children) c.m_parent = n;
            m_children = new List<Transform>(); m_parent = null;
            go.m_comps[go.m_comps.IndexOf(this)] = n;
            go.m_tf = n;
            m_destroyed = true;
        }
    }

    public partial class RectTransform : Transform
    {
        public enum Axis { Horizontal = 0, Vertical = 1 }

        internal Vector2 m_anchorMin = new Vector2(0.5f, 0.5f), m_anchorMax = new Vector2(0.5f, 0.5f), m_pivot = new Vector2(0.5f, 0.5f);
        internal Vector2 m_sizeDelta = new Vector2(100f, 100f);

        internal RectTransform() { }

        public Vector2 anchorMin { get => m_anchorMin; set => m_anchorMin = value; }
        public Vector2 anchorMax { get => m_anchorMax; set => m_anchorMax = value; }
        public Vector2 pivot { get => m_pivot; set => m_pivot = value; }
        public Vector2 sizeDelta { get => m_sizeDelta; set => m_sizeDelta = value; }

        // localPosition = the anchor reference point in the parent's rect + anchoredPosition.
        public Vector2 anchoredPosition
        {
            get { var a = AnchorRef(); return new Vector2(m_pos.x - a.x, m_pos.y - a.y); }
            set { var a = AnchorRef(); m_pos = new Vector3(a.x + value.x, a.y + value.y, m_pos.z); }
        }
        /// <summary>
        /// offsetMin and offsetMax are read-only in this stub; in Unity both can be set, which
        /// resizes and moves the rect.
        /// </summary>
        public Vector2 offsetMin => anchoredPosition - new Vector2(m_sizeDelta.x * m_pivot.x, m_sizeDelta.y * m_pivot.y);
        public Vector2 offsetMax => anchoredPosition + new Vector2(m_sizeDelta.x * (1f - m_pivot.x), m_sizeDelta.y * (1f - m_pivot.y));

        public Rect rect
        {
            get
            {
                var ps = ParentSize();
                float w = ps.x * (m_anchorMax.x - m_anchorMin.x) + m_sizeDelta.x, h = ps.y * (m_anchorMax.y - m_anchorMin.y) + m_sizeDelta.y;
                if (m_parent == null && m_go != null && m_go.GetComponent<Canvas>() != null) { w = Screen.width; h = Screen.height; }
                return new Rect(-m_pivot.x * w, -m_pivot.y * h, w, h);
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            var ps = ParentSize();
            if (axis == Axis.Horizontal) m_sizeDelta.x = size - ps.x * (m_anchorMax.x - m_anchorMin.x);
            else m_sizeDelta.y = size - ps.y * (m_anchorMax.y - m_anchorMin.y);
        }

        public void GetWorldCorners(Vector3[] corners)
        {
            // A null array or one with fewer than four elements throws here, whereas Unity logs an
            // error and returns without writing any corners.
            var r = rect;
            corners[0] = TransformPoint(new Vector3(r.x, r.y, 0f));
            corners[1] = TransformPoint(new Vector3(r.x, r.y + r.height, 0f));
            corners[2] = TransformPoint(new Vector3(r.x + r.width, r.y + r.height, 0f));
            corners[3] = TransformPoint(new Vector3(r.x + r.width, r.y, 0f));
        }

        Vector2 ParentSize() { if (m_parent is RectTransform p) { var r = p.rect; return new Vector2(r.width, r.height); } return Vector2.zero; }
        Vector2 AnchorRef()
        {
            if (!(m_parent is RectTransform p)) return Vector2.zero;
            var r = p.rect;
            float ax = m_anchorMin.x + (m_anchorMax.x - m_anchorMin.x) * m_pivot.x, ay = m_anchorMin.y + (m_anchorMax.y - m_anchorMin.y) * m_pivot.y;
            return new Vector2(r.x + r.width * ax, r.y + r.height * ay);
        }
    }
}
