// Stand-in for Unity's collider and rigidbody components (engine not rebuilt): plain holders of the values the
// scripts set and read; no physics is simulated here.
namespace UnityEngine
{
    public partial class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }

    public partial class BoxCollider : Collider { }

    public partial class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
    }

    public partial class Collision { }
}
