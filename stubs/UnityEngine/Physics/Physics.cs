// Stand-in for Unity's UnityEngine.Physics (engine not rebuilt): rays against the scene's enabled box and sphere
// colliders, filtered by layer mask; and the fixed step (EngineLoop.PhysicsStep) that moves the rigidbodies and
// sends OnCollisionEnter when two solid colliders of different bodies start to touch. Triggers are hit by rays
// but never collide.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Physics
    {
        /// <summary>
        /// All bits are set, so default queries here also hit objects on layer 2 (Ignore Raycast),
        /// while Unity's own default mask (-5) leaves that layer out.
        /// </summary>
        public const int DefaultRaycastLayers = ~0;

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            var hits = RaycastAll(origin, direction, maxDistance, layerMask);
            hitInfo = hits.Length > 0 ? hits[0] : default;
            return hits.Length > 0;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(origin, direction, out _, maxDistance, layerMask);
        }

        // Every collider the ray enters within maxDistance, nearest first.
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            var hits = new List<RaycastHit>();
            if (direction == Vector3.zero) return hits.ToArray();
            var dir = direction.normalized;
            Collider.s_all.RemoveAll(c => c.m_destroyed);
            foreach (var c in Collider.s_all.ToArray())
            {
                if (!c.IsActive || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                float t = c.Cast(origin, dir);
                if (t < 0f || t > maxDistance) continue;
                var body = c.attachedRigidbody;
                hits.Add(new RaycastHit { point = origin + dir * t, distance = t, collider = c, transform = body != null ? body.transform : c.transform });
            }
            // Hits come back nearest first here, while Unity's RaycastAll returns its hits in no
            // set order.
            return hits.OrderBy(h => h.distance).ToArray();
        }
    }

    public partial struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Rigidbody rigidbody => collider != null ? collider.attachedRigidbody : null;
    }

    public static partial class EngineLoop
    {
        // Pairs of colliders touching after the last step.
        static readonly HashSet<(Collider, Collider)> s_contacts = new HashSet<(Collider, Collider)>();

        static partial void PhysicsStep()
        {
            Rigidbody.s_all.RemoveAll(b => b.m_destroyed);
            Collider.s_all.RemoveAll(c => c.m_destroyed);
            float dt = Time.fixedDeltaTime;
            foreach (var body in Rigidbody.s_all.ToArray()) if (body.IsActive) body.Step(dt);

            // Triggers are left out of the contact test, so OnTriggerEnter and the other trigger
            // messages that Unity sends are never sent here.
            var solid = Collider.s_all.Where(c => c.IsActive && !c.isTrigger).ToArray();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < solid.Length; i++)
                for (int j = i + 1; j < solid.Length; j++)
                {
                    Collider a = solid[i], b = solid[j];
                    Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
                    if ((ra == null && rb == null) || ra == rb) continue;
                    if ((a.BoundsCenter - b.BoundsCenter).magnitude > a.BoundsRadius + b.BoundsRadius || !a.Overlaps(b)) continue;
                    var pair = a.m_id < b.m_id ? (a, b) : (b, a);
                    now.Add(pair);
                    // A message goes out only on the first step of a contact. OnCollisionStay and
                    // OnCollisionExit are never sent here, unlike Unity, which sends both.
                    if (s_contacts.Contains(pair)) continue;
                    Vector3 va = ra != null ? ra.velocity : Vector3.zero, vb = rb != null ? rb.velocity : Vector3.zero;
                    SendCollision(a, ra, new Collision { collider = b, rigidbody = rb, relativeVelocity = va - vb });
                    SendCollision(b, rb, new Collision { collider = a, rigidbody = ra, relativeVelocity = vb - va });
                }
            s_contacts.Clear();
            s_contacts.UnionWith(now);
        }

        // Unity tells the scripts of the collider's object and, if different, of its rigidbody's object.
        static void SendCollision(Collider self, Rigidbody body, Collision collision)
        {
            var targets = new List<GameObject> { self.gameObject };
            if (body != null && body.gameObject != self.gameObject) targets.Add(body.gameObject);
            foreach (var go in targets)
                foreach (var c in go.m_comps.ToArray())
                    if (c is MonoBehaviour mb && mb.m_live && !mb.m_destroyed) CallByName(mb, "OnCollisionEnter", collision, true);
        }
    }
}
