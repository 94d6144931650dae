// Stand-in for Unity's UnityEngine.Rigidbody (engine not rebuilt): a body moved each fixed step by its velocity and
// turned by its angular velocity (radians per second, world axes); no forces, gravity or contact response.
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Rigidbody : Component
    {
        internal static readonly List<Rigidbody> s_all = new List<Rigidbody>();

        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }

        public Rigidbody() { s_all.Add(this); }

        internal bool IsActive => !m_destroyed && m_go != null && !m_go.m_asset && m_go.activeInHierarchy;

        internal void Step(float dt)
        {
            var t = transform;
            if (velocity != Vector3.zero) t.position += velocity * dt;
            if (angularVelocity != Vector3.zero)
                t.rotation = Quaternion.AngleAxis(angularVelocity.magnitude * Mathf.Rad2Deg * dt, angularVelocity.normalized) * t.rotation;
        }
    }
}
