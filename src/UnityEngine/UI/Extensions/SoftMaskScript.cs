/*
 * Applies a soft alpha mask texture to a UI graphic by giving it a material that uses the soft
 * mask shader. Start creates that material and keeps the graphic's original one, and Enable
 * assigns the mask material. Every Update recomputes where MaskArea lies in canvas space and
 * passes it to the material as the _AlphaMask offset and scale. SetActive(false) restores the
 * original material, and SetActive(true) runs Enable again.
 */
namespace UnityEngine.UI.Extensions
{
    [AddComponentMenu("UI/Effects/Extensions/SoftMaskScript")]
    [ExecuteInEditMode]
    public class SoftMaskScript : MonoBehaviour
    {
        private Material mat;
        private Canvas cachedCanvas;
        private Transform cachedCanvasTransform;

        [Tooltip("The area that is to be used as the container.")]
        public RectTransform MaskArea;
        [Tooltip("Texture to be used to do the soft alpha")]
        public Texture AlphaMask;

        private Shader defaultShader;
        private Shader maskShader;
        private Material defaultMaterial;
        private Material maskMaterial;

        private readonly Vector3[] m_WorldCorners = new Vector3[4];
        private readonly Vector3[] m_CanvasCorners = new Vector3[4];

        Vector2 maskOffset = Vector2.zero;
        Vector2 maskScale = Vector2.one;

        // Use this for initialization
        void Start()
        {
            maskShader = Shader.Find("UI Extensions/SoftMaskShader");

            // The graphic's original material is kept before Enable replaces it, so
            // SetActive(false) can restore it.
            defaultMaterial = GetComponent<Graphic>().material;
            defaultShader = defaultMaterial.shader;
            // Without an assigned MaskArea the mask follows this object's own rect.
            if (MaskArea == null)
                MaskArea = GetComponent<RectTransform>();

            maskMaterial = new Material(maskShader);
            mat = maskMaterial;
            Enable();
        }

        void Enable()
        {
            // Text gets its own material instance, made once, and the parent gets a Mask that is
            // left disabled.
            var graphic = GetComponent<Text>();
            if (graphic != null)
            {
                if (mat == maskMaterial)
                    mat = new Material(Shader.Find("UI Extensions/SoftMaskShader"));
                graphic.material = mat;
                cachedCanvas = graphic.canvas;
                cachedCanvasTransform = cachedCanvas.transform;

                if (transform.parent.GetComponent<Mask>() == null)
                    transform.parent.gameObject.AddComponent<Mask>();
                transform.parent.GetComponent<Mask>().enabled = false;
            }
            else
            {
                var otherGraphic = GetComponent<Graphic>();
                if (otherGraphic != null)
                {
                    mat = maskMaterial;
                    otherGraphic.material = mat;
                    cachedCanvas = otherGraphic.canvas;
                    cachedCanvasTransform = cachedCanvas.transform;
                }
            }
        }

        /// <summary>
        /// remove mask from material (required to ensure multiple UI elements using this mask getting Unity UI compositing issues)
        /// </summary>
        /// <param name="enable"></param>
        public void SetActive(bool enable)
        {
            if (!enable)
            {
                var graphic = GetComponent<Graphic>();
                graphic.material = defaultMaterial;
            }
            else
            {
                Enable();
            }
        }

        void Update()
        {
            // cachedCanvas is set only once Enable has found a Graphic, so an object without one
            // never updates the material.
            if (cachedCanvas != null)
            {
                SetMask();
            }
        }

        void SetMask()
        {
            var canvasRect = GetCanvasRect();
            var canvasSize = canvasRect.size;
            // Scale and offset map MaskArea onto 0..1: for a rect at min (-100, -50) with size
            // 200×100, scale is (0.005, 0.01) and offset (0.5, 0.5), so min × scale + offset is 0
            // and the max corner gives 1.
            maskScale.Set(1 / canvasSize.x, 1 / canvasSize.y);
            maskOffset = -canvasRect.min;
            maskOffset.Scale(maskScale);

            mat.SetTextureOffset("_AlphaMask", maskOffset);
            mat.SetTextureScale("_AlphaMask", maskScale);
            mat.SetTexture("_AlphaMask", AlphaMask);
        }

        /// <summary>
        /// Calculate a rectangle representing MaskArea in the canvas
        /// </summary>
        /// <returns></returns>
        public Rect GetCanvasRect()
        {
            // Returns an empty rect before Enable has cached a canvas.
            if (cachedCanvas == null)
                return default(Rect);

            MaskArea.GetWorldCorners(m_WorldCorners);

            // Get the corners from canvas space 
            for (var i = 0; i < 4; ++i)
            {
                // Corners are moved into the canvas's local space, the space SetMask measures the
                // rect in.
                m_CanvasCorners[i] = cachedCanvasTransform.InverseTransformPoint(m_WorldCorners[i]);
            }

            // GetWorldCorners yields bottom-left, top-left, top-right, bottom-right, so corners 0
            // and 2 give the rect's min and max.
            return new Rect(m_CanvasCorners[0].x, m_CanvasCorners[0].y, m_CanvasCorners[2].x - m_CanvasCorners[0].x, m_CanvasCorners[2].y - m_CanvasCorners[0].y);
        }
    }
}
