// Stand-in for Unity's UnityEngine.LayerMask (engine not rebuilt): a bit mask of layers, convertible to and from int.
namespace UnityEngine
{
    public partial struct LayerMask
    {
        int m_Mask;

        public int value { get => m_Mask; set => m_Mask = value; }

        public static implicit operator int(LayerMask mask) => mask.m_Mask;
        public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };
    }
}
