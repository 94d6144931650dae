// Stand-in for Unity's UnityEngine.RaycastHit (engine not rebuilt): a plain holder of a hit's point, distance and
// transform; nothing here casts rays.
namespace UnityEngine
{
    public partial struct RaycastHit
    {
        public Vector3 point { get; set; }
        public float distance { get; set; }
        public Transform transform { get; internal set; }
    }
}
