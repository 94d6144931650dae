// Stand-in for Unity's UnityEngine.UI graphics (engine not rebuilt): Graphic, MaskableGraphic, Text,
// Image and Mask hold their values; nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] bool m_RaycastTarget = true;
        [SerializeField] protected Material m_Material;
        Material m_DefaultMaterial;

        public virtual Color color { get => m_Color; set => m_Color = value; }
        public virtual bool raycastTarget { get => m_RaycastTarget; set => m_RaycastTarget = value; }

        // Unset material: a default UI material (one per graphic), as Unity's default material.
        public virtual Material material
        {
            get
            {
                if (m_Material != null) return m_Material;
                if (m_DefaultMaterial == null) m_DefaultMaterial = new Material(Shader.Find("UI/Default"));
                return m_DefaultMaterial;
            }
            set => m_Material = value;
        }

        public Canvas canvas => GetComponentInParent<Canvas>();
        public RectTransform rectTransform => transform as RectTransform ?? GetComponent<RectTransform>();

        public virtual void SetNativeSize() { }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        [SerializeField] string m_Text = string.Empty;
        [SerializeField] int m_FontSize = 14;

        public virtual string text { get => m_Text; set => m_Text = value ?? string.Empty; }
        public int fontSize { get => m_FontSize; set => m_FontSize = value; }
    }

    public class Image : MaskableGraphic
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] float m_FillAmount = 1f;

        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }

        // Sizes the rect to the sprite's pixel rect.
        public override void SetNativeSize()
        {
            var rt = rectTransform;
            if (m_Sprite == null || rt == null) return;
            // Unlike Unity, this stub neither divides the size by the image's pixels per unit nor
            // sets anchorMax to anchorMin first.
            rt.sizeDelta = m_Sprite.rect.size;
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class Mask : UIBehaviour { }
}
