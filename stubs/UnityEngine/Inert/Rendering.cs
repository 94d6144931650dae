// Stand-in for Unity's renderers and render assets (engine not rebuilt): Renderer, MeshRenderer, TrailRenderer,
// Material, Shader, Texture, Texture2D and Sprite keep what is set and give it back; nothing is drawn.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public partial class Renderer : Component
    {
        bool m_Enabled = true;
        Material[] m_Materials = Array.Empty<Material>();

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }

        public Material sharedMaterial
        {
            get => m_Materials.Length > 0 ? m_Materials[0] : null;
            set => SetSlot0(value);
        }

        public Material[] sharedMaterials
        {
            get => (Material[])m_Materials.Clone();
            set => m_Materials = value == null ? Array.Empty<Material>() : (Material[])value.Clone();
        }

        // As in Unity, reading material/materials gives this renderer its own copies of the shared materials
        // (a copy made for another renderer, e.g. the original of an Instantiate, is copied again).
        public Material material
        {
            get { if (m_Materials.Length == 0) return null; MakeOwn(0); return m_Materials[0]; }
            set => SetSlot0(value);
        }

        public Material[] materials
        {
            get { for (int i = 0; i < m_Materials.Length; i++) MakeOwn(i); return (Material[])m_Materials.Clone(); }
            set => sharedMaterials = value;
        }

        void SetSlot0(Material m)
        {
            var mats = m_Materials.Length > 0 ? (Material[])m_Materials.Clone() : new Material[1];
            mats[0] = m;
            m_Materials = mats;
        }

        void MakeOwn(int i)
        {
            var m = m_Materials[i];
            if (m == null || ReferenceEquals(m.m_Owner, this)) return;
            var mats = (Material[])m_Materials.Clone();
            mats[i] = new Material(m) { name = m.name.EndsWith(" (Instance)") ? m.name : m.name + " (Instance)", m_Owner = this };
            m_Materials = mats;
        }
    }

    public partial class MeshRenderer : Renderer { }

    public partial class TrailRenderer : Renderer
    {
        /// <summary>
        /// Empty body: no trail points are kept here, while Unity removes all points of the trail.
        /// </summary>
        public void Clear() { }
    }

    public partial class Material : Object
    {
        readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        readonly Dictionary<string, Vector4> m_Vectors = new Dictionary<string, Vector4>();
        readonly Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
        readonly Dictionary<string, Vector2> m_Offsets = new Dictionary<string, Vector2>();
        readonly Dictionary<string, Vector2> m_Scales = new Dictionary<string, Vector2>();
        readonly HashSet<string> m_Keywords = new HashSet<string>();
        internal Renderer m_Owner;   // the renderer that made this copy through material/materials

        public Material(Shader shader) { this.shader = shader; name = string.Empty; }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            foreach (var kv in source.m_Floats) m_Floats[kv.Key] = kv.Value;
            foreach (var kv in source.m_Vectors) m_Vectors[kv.Key] = kv.Value;
            foreach (var kv in source.m_Textures) m_Textures[kv.Key] = kv.Value;
            foreach (var kv in source.m_Offsets) m_Offsets[kv.Key] = kv.Value;
            foreach (var kv in source.m_Scales) m_Scales[kv.Key] = kv.Value;
            m_Keywords.UnionWith(source.m_Keywords);
        }

        public Shader shader { get; set; }

        // A holder has no shader source: a property exists once a value was set for it.
        public bool HasProperty(string name) =>
            m_Floats.ContainsKey(name) || m_Vectors.ContainsKey(name) || m_Textures.ContainsKey(name);

        public void SetFloat(string name, float value) => m_Floats[name] = value;
        public float GetFloat(string name) => m_Floats.TryGetValue(name, out var v) ? v : 0f;
        public void SetInt(string name, int value) => m_Floats[name] = value;
        public int GetInt(string name) => (int)GetFloat(name);
        public void SetVector(string name, Vector4 value) => m_Vectors[name] = value;
        public Vector4 GetVector(string name) => m_Vectors.TryGetValue(name, out var v) ? v : default;
        public void SetTexture(string name, Texture value) => m_Textures[name] = value;
        public Texture GetTexture(string name) => m_Textures.TryGetValue(name, out var v) ? v : null;
        public void SetTextureOffset(string name, Vector2 value) => m_Offsets[name] = value;
        public Vector2 GetTextureOffset(string name) => m_Offsets.TryGetValue(name, out var v) ? v : Vector2.zero;
        public void SetTextureScale(string name, Vector2 value) => m_Scales[name] = value;
        public Vector2 GetTextureScale(string name) => m_Scales.TryGetValue(name, out var v) ? v : Vector2.one;
        public void EnableKeyword(string keyword) => m_Keywords.Add(keyword);
        public void DisableKeyword(string keyword) => m_Keywords.Remove(keyword);
        public bool IsKeywordEnabled(string keyword) => m_Keywords.Contains(keyword);
    }

    public sealed partial class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_Found = new Dictionary<string, Shader>();

        Shader() { }

        // Every name is found: the same Shader object is given back for the same name.
        public static Shader Find(string name)
        {
            if (name == null) return null;
            // Unity returns null when no shader of that name exists; here a new Shader is made and
            // cached on the first request for a name.
            if (!s_Found.TryGetValue(name, out var s) || s == null)
                s_Found[name] = s = new Shader { name = name };
            return s;
        }
    }

    public partial class Texture : Object
    {
        protected int m_Width, m_Height;

        public virtual int width => m_Width;
        public virtual int height => m_Height;
    }

    public enum TextureFormat
    {
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5,
    }

    public sealed partial class Texture2D : Texture
    {
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            // mipChain is ignored here, while Unity allocates mip levels when it is true.
            m_Width = width; m_Height = height; format = textureFormat; name = string.Empty;
        }

        public TextureFormat format { get; private set; }

        // Nothing is rendered, so the pixels stay black.
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps) { }
        /// <summary>
        /// Empty body: no pixels are kept, so there is nothing to upload, while Unity copies the
        /// pixel changes to the GPU.
        /// </summary>
        public void Apply() { }

        // A valid PNG of the texture's size (8-bit RGB, or RGBA unless the format is RGB24), all pixels zero.
        public byte[] EncodeToPNG()
        {
            bool alpha = format != TextureFormat.RGB24;
            int w = Math.Max(1, m_Width), h = Math.Max(1, m_Height), stride = w * (alpha ? 4 : 3) + 1;
            var png = new MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A });
            var ihdr = new byte[13];
            WriteBE(ihdr, 0, (uint)w); WriteBE(ihdr, 4, (uint)h);
            ihdr[8] = 8; ihdr[9] = (byte)(alpha ? 6 : 2);
            WriteChunk(png, "IHDR", ihdr);
            var z = new MemoryStream();
            using (var zs = new ZLibStream(z, CompressionLevel.Optimal, true))
            {
                var row = new byte[stride];   // filter byte 0, then the zero pixels
                for (int y = 0; y < h; y++) zs.Write(row, 0, row.Length);
            }
            WriteChunk(png, "IDAT", z.ToArray());
            WriteChunk(png, "IEND", Array.Empty<byte>());
            return png.ToArray();
        }

        static void WriteBE(byte[] b, int at, uint v) { b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v; }

        static void WriteChunk(Stream s, string type, byte[] data)
        {
            var head = new byte[8];
            WriteBE(head, 0, (uint)data.Length);
            for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
            s.Write(head, 0, 8);
            s.Write(data, 0, data.Length);
            uint crc = 0xFFFFFFFFu;
            crc = Crc(crc, head, 4, 4);
            crc = Crc(crc, data, 0, data.Length);
            var tail = new byte[4];
            WriteBE(tail, 0, crc ^ 0xFFFFFFFFu);
            s.Write(tail, 0, 4);
        }

        static uint Crc(uint crc, byte[] b, int at, int n)
        {
            for (int i = at; i < at + n; i++)
            {
                crc ^= b[i];
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
            }
            return crc;
        }
    }

    public sealed partial class Sprite : Object
    {
        Sprite() { }

        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) =>
            new Sprite { texture = texture, rect = rect, name = string.Empty };
    }
}
