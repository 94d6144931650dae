// Stand-in for Unity's UnityEngine.Rect (engine not rebuilt): a 2D rectangle given by position and size.
using System.Globalization;

namespace UnityEngine
{
    public partial struct Rect
    {
        float m_X, m_Y, m_Width, m_Height;

        public Rect(float x, float y, float width, float height) { m_X = x; m_Y = y; m_Width = width; m_Height = height; }

        public float x { get => m_X; set => m_X = value; }
        public float y { get => m_Y; set => m_Y = value; }
        public float width { get => m_Width; set => m_Width = value; }
        public float height { get => m_Height; set => m_Height = value; }
        public float xMin => Mathf.Min(m_X, m_X + m_Width);
        public float xMax => Mathf.Max(m_X, m_X + m_Width);
        public float yMin => Mathf.Min(m_Y, m_Y + m_Height);
        public float yMax => Mathf.Max(m_Y, m_Y + m_Height);
        public Vector2 min => new Vector2(xMin, yMin);
        public Vector2 size { get => new Vector2(m_Width, m_Height); set { m_Width = value.x; m_Height = value.y; } }

        // As in Unity: the point must lie within [x, x + width) and [y, y + height).
        public bool Contains(Vector2 point) =>
            point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax;

        public override string ToString() =>
            string.Format(CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", m_X, m_Y, m_Width, m_Height);
    }
}
