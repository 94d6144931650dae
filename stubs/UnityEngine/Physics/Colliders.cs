// Stand-in for Unity's Collider, BoxCollider, SphereCollider and Collision (engine not rebuilt): boxes and spheres
// placed by their transform (position, rotation, lossy scale); rays and contacts are tested against these shapes.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Collider : Component
    {
        internal static readonly List<Collider> s_all = new List<Collider>();

        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        public Collider() { s_all.Add(this); }

        public Rigidbody attachedRigidbody => gameObject != null ? gameObject.GetComponentInParent<Rigidbody>() : null;

        // Live, enabled and on an active object of the scene (not a prefab asset).
        internal bool IsActive => !m_destroyed && m_go != null && !m_go.m_asset && enabled && m_go.activeInHierarchy;

        // The point of the shape nearest to point; point itself when inside.
        public virtual Vector3 ClosestPoint(Vector3 point) => transform.position;

        // Distance along the ray to where it enters the shape, or -1; a ray starting inside misses, as in Unity.
        internal virtual float Cast(Vector3 origin, Vector3 direction) => -1f;

        /// <summary>
        /// Collider shapes other than box and sphere never report an overlap here, so they never
        /// collide, unlike Unity, where every solid collider shape does.
        /// </summary>
        internal virtual bool Overlaps(Collider other) => false;

        // A sphere around the shape, for a quick miss before the exact test.
        internal virtual Vector3 BoundsCenter => transform.position;
        internal virtual float BoundsRadius => 0f;
    }

    public partial class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        internal Vector3 WorldCenter => transform.TransformPoint(center);
        internal override Vector3 BoundsCenter => WorldCenter;
        internal override float BoundsRadius => HalfExtents.magnitude;
        internal Vector3 HalfExtents
        {
            get { var s = transform.lossyScale; return new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), Math.Abs(size.z * s.z)) * 0.5f; }
        }

        public override Vector3 ClosestPoint(Vector3 point)
        {
            var rot = transform.rotation;
            var local = Quaternion.Inverse(rot) * (point - WorldCenter);
            var h = HalfExtents;
            if (Math.Abs(local.x) <= h.x && Math.Abs(local.y) <= h.y && Math.Abs(local.z) <= h.z) return point;
            var clamped = new Vector3(Mathf.Clamp(local.x, -h.x, h.x), Mathf.Clamp(local.y, -h.y, h.y), Mathf.Clamp(local.z, -h.z, h.z));
            return WorldCenter + rot * clamped;
        }

        internal override float Cast(Vector3 origin, Vector3 direction)
        {
            var inv = Quaternion.Inverse(transform.rotation);
            Vector3 o = inv * (origin - WorldCenter), d = inv * direction, h = HalfExtents;
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-8f)
                {
                    if (o[i] < -h[i] || o[i] > h[i]) return -1f;
                    continue;
                }
                float t1 = (-h[i] - o[i]) / d[i], t2 = (h[i] - o[i]) / d[i];
                if (t1 > t2) { var t = t1; t1 = t2; t2 = t; }
                tmin = Math.Max(tmin, t1);
                tmax = Math.Min(tmax, t2);
                if (tmin > tmax) return -1f;
            }
            return tmin >= 0f ? tmin : -1f;
        }

        internal Vector3[] Axes()
        {
            var r = transform.rotation;
            return new[] { r * Vector3.right, r * Vector3.up, r * Vector3.forward };
        }

        // Half the length of the box's shadow on axis.
        internal float Radius(Vector3 axis)
        {
            var a = Axes();
            var h = HalfExtents;
            return h.x * Math.Abs(Vector3.Dot(a[0], axis)) + h.y * Math.Abs(Vector3.Dot(a[1], axis)) + h.z * Math.Abs(Vector3.Dot(a[2], axis));
        }

        internal override bool Overlaps(Collider other)
        {
            if (other is SphereCollider sphere) return sphere.Overlaps(this);
            if (!(other is BoxCollider box)) return false;
            // Separating axes: the 3 faces of each box and the 9 edge cross products.
            var axes = new List<Vector3>(Axes());
            var b = box.Axes();
            axes.AddRange(b);
            foreach (var x in Axes()) foreach (var y in b) { var c = Vector3.Cross(x, y); if (c.sqrMagnitude > 1e-6f) axes.Add(c.normalized); }
            var between = box.WorldCenter - WorldCenter;
            foreach (var axis in axes)
                if (Math.Abs(Vector3.Dot(between, axis)) > Radius(axis) + box.Radius(axis)) return false;
            return true;
        }
    }

    public partial class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        internal Vector3 WorldCenter => transform.TransformPoint(center);
        internal override Vector3 BoundsCenter => WorldCenter;
        internal override float BoundsRadius => WorldRadius;
        internal float WorldRadius { get { var s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))); } }

        public override Vector3 ClosestPoint(Vector3 point)
        {
            var offset = point - WorldCenter;
            return offset.magnitude <= WorldRadius ? point : WorldCenter + offset.normalized * WorldRadius;
        }

        internal override float Cast(Vector3 origin, Vector3 direction)
        {
            var oc = origin - WorldCenter;
            float r = WorldRadius, b = Vector3.Dot(oc, direction), c = oc.sqrMagnitude - r * r;
            if (c <= 0f) return -1f;
            float disc = b * b - c;
            if (disc < 0f) return -1f;
            float t = -b - (float)Math.Sqrt(disc);
            return t >= 0f ? t : -1f;
        }

        internal override bool Overlaps(Collider other)
        {
            if (other is SphereCollider s) return (s.WorldCenter - WorldCenter).magnitude <= WorldRadius + s.WorldRadius;
            if (other is BoxCollider box) return (box.ClosestPoint(WorldCenter) - WorldCenter).magnitude <= WorldRadius;
            return false;
        }
    }

    public partial class Collision
    {
        public Collider collider { get; internal set; }
        public Rigidbody rigidbody { get; internal set; }
        public Vector3 relativeVelocity { get; internal set; }
        public GameObject gameObject => rigidbody != null ? rigidbody.gameObject : collider.gameObject;
        public Transform transform => gameObject.transform;
    }
}
