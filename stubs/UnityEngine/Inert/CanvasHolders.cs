// Stand-in for Unity's UnityEngine.Canvas and CanvasGroup (engine not rebuilt): holders of their settings.
namespace UnityEngine
{
    public partial class Canvas : Behaviour { }

    public partial class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }
}
