// Stand-in for the Unity UI Extensions line types (UnityEngine.UI.Extensions; SoftMaskScript is in src):
// UILineRenderer holds its sprite and points, UILineConnector keeps the renderer's points at its
// transforms' anchored positions. Nothing is drawn.
using UnityEngine.UI;

namespace UnityEngine.UI.Extensions
{
    public class UIPrimitiveBase : MaskableGraphic
    {
        [SerializeField] Sprite m_Sprite;
        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
    }

    public class UILineRenderer : UIPrimitiveBase
    {
        public Vector2[] Points { get; set; } = new Vector2[0];
    }

    [RequireComponent(typeof(UILineRenderer))]
    public class UILineConnector : MonoBehaviour
    {
        public RectTransform[] transforms;

        // Copies the transforms' anchored positions into the line renderer's points.
        public void ForcedUpdate()
        {
            var line = GetComponent<UILineRenderer>();
            if (line == null || transforms == null) return;
            var pts = new Vector2[transforms.Length];
            for (int i = 0; i < transforms.Length; i++)
                if (transforms[i] != null) pts[i] = transforms[i].anchoredPosition;
            line.Points = pts;
        }
    }
}
