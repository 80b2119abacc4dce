// Stand-in for Unity's asset objects: TextAsset (real text and bytes), Texture/Texture2D (a pixel
// buffer; LoadImage reads only the size from a PNG or JPEG header), Sprite, Material (a property
// bag), Shader, Mesh, Font and AudioClip. Art and sound are blank placeholders, never files.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private byte[] m_Bytes;

        private TextAsset() { }

        internal TextAsset(string name, byte[] bytes)
        {
            this.name = name;
            m_Bytes = bytes ?? new byte[0];
        }

        public byte[] bytes { get { return m_Bytes; } }

        /// <summary>The bytes read as UTF-8, without a byte order mark.</summary>
        public string text
        {
            get
            {
                int skip = m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(m_Bytes, skip, m_Bytes.Length - skip);
            }
        }

        public override string ToString() { return text; }
    }

    public class Texture : Object
    {
        internal int m_Width;
        internal int m_Height;

        public virtual int width { get { return m_Width; } set { m_Width = value; } }
        public virtual int height { get { return m_Height; } set { m_Height = value; } }
    }

    public class Texture2D : Texture
    {
        private Color32[] m_Pixels;
        private static Texture2D s_White;

        private Texture2D() { }

        public Texture2D(int width, int height)
        {
            Resize(width, height);
        }

        public static Texture2D whiteTexture
        {
            get
            {
                if (s_White == null)
                {
                    s_White = new Texture2D(4, 4);
                    s_White.name = "UnityWhite";
                    for (int i = 0; i < s_White.m_Pixels.Length; i++) s_White.m_Pixels[i] = new Color32(255, 255, 255, 255);
                }
                return s_White;
            }
        }

        public Color32[] GetPixels32() { return (Color32[])m_Pixels.Clone(); }

        public void SetPixels32(Color32[] colors)
        {
            // Any length other than width*height throws here, so a longer array also fails,
            // whereas Unity, as the message says, accepts an array of at least that size.
            if (colors == null || colors.Length != m_Pixels.Length)
                throw new ArgumentException("Array size must be at least width*height");
            Array.Copy(colors, m_Pixels, colors.Length);
        }

        /// <summary>
        /// Does nothing here, since there is no GPU copy to update; Unity uploads the pixels to the
        /// graphics card.
        /// </summary>
        public void Apply() { }

        private void Resize(int width, int height)
        {
            m_Width = Math.Max(width, 0);
            m_Height = Math.Max(height, 0);
            m_Pixels = new Color32[m_Width * m_Height];
        }

        /// <summary>
        /// Takes the size from a PNG or JPEG header; the pixels stay blank (no image decoder here).
        /// False if the bytes are neither.
        /// </summary>
        public bool LoadImage(byte[] data)
        {
            int w, h;
            if (!ImageSize(data, out w, out h)) return false;
            Resize(w, h);
            return true;
        }

        internal static bool ImageSize(byte[] d, out int w, out int h)
        {
            w = h = 0;
            if (d == null || d.Length < 24) return false;
            if (d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
            {
                w = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
                h = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
                return w > 0 && h > 0;
            }
            if (d[0] == 0xFF && d[1] == 0xD8)
            {
                int i = 2;
                while (i + 9 < d.Length)
                {
                    if (d[i] != 0xFF)
                    {
                        i++;
                        continue;
                    }
                    byte marker = d[i + 1];
                    int len = (d[i + 2] << 8) | d[i + 3];
                    if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                    {
                        h = (d[i + 5] << 8) | d[i + 6];
                        w = (d[i + 7] << 8) | d[i + 8];
                        return w > 0 && h > 0;
                    }
                    i += 2 + len;
                }
            }
            return false;
        }
    }

    public class Sprite : Object
    {
        private Texture2D m_Texture;
        private Rect m_Rect;

        /// <summary>
        /// The pivot is ignored and not stored, unlike Unity, where the sprite keeps it.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            Sprite s = new Sprite();
            s.m_Texture = texture;
            s.m_Rect = rect;
            s.name = texture != null ? texture.name : string.Empty;
            return s;
        }

        public Texture2D texture { get { return m_Texture; } }
        public Rect rect { get { return m_Rect; } }
    }

    public class Shader : Object
    {
        public static int globalMaximumLOD { get; set; } = int.MaxValue;

        public int maximumLOD { get; set; } = int.MaxValue;

        public static Shader Find(string name)
        {
            // Every name gives a new Shader here, whereas Unity returns null for a shader it
            // cannot find.
            Shader s = new Shader();
            s.name = name;
            return s;
        }
    }

    public class Material : Object
    {
        // A list, not a dictionary, so Instantiate's member copy gives each copy its own values.
        [Serializable]
        private class Property
        {
            public string Name;
            public object Value;
        }

        private List<Property> m_Properties = new List<Property>();

        private Material() { }

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader != null ? shader.name : string.Empty;
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            foreach (Property p in source.m_Properties) m_Properties.Add(new Property { Name = p.Name, Value = p.Value });
        }

        public Shader shader { get; set; }

        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

        private Property Find(string n)
        {
            foreach (Property p in m_Properties)
                if (p.Name == n) return p;
            return null;
        }

        private void Set(string n, object v)
        {
            Property p = Find(n);
            if (p == null) m_Properties.Add(new Property { Name = n, Value = v });
            else p.Value = v;
        }

        public void SetFloat(string n, float value) { Set(n, value); }

        /// <summary>Unity keeps floats and ints in one store, so an int set with SetInt reads back here too.</summary>
        public float GetFloat(string n)
        {
            Property p = Find(n);
            if (p != null && p.Value is int) return (int)p.Value;
            return p != null && p.Value is float ? (float)p.Value : 0f;
        }

        public void SetInt(string n, int value) { Set(n, value); }

        public void SetTexture(string n, Texture value) { Set(n, value); }
        public Texture GetTexture(string n)
        {
            Property p = Find(n);
            return p != null ? p.Value as Texture : null;
        }
    }

    public class Mesh : Object
    {
        private Vector3[] m_Vertices = new Vector3[0];
        private Vector2[] m_UV = new Vector2[0];

        // Like Unity, the arrays are handed out and taken in as copies.
        public Vector3[] vertices { get { return (Vector3[])m_Vertices.Clone(); } set { m_Vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone(); } }
        public Vector2[] uv { get { return (Vector2[])m_UV.Clone(); } set { m_UV = value == null ? new Vector2[0] : (Vector2[])value.Clone(); } }

        /// <summary>
        /// Does nothing, and this Mesh has no bounds to read; Unity computes the bounds from the
        /// vertices.
        /// </summary>
        public void RecalculateBounds() { }
    }

    public class Font : Object
    {
        public Font() { }
    }

    public class AudioClip : Object
    {
        internal float m_Length;

        public float length { get { return m_Length; } }
        internal const int Frequency = 44100;
    }

    /// <summary>Blank assets that stand in for art and sound the repository does not hold.</summary>
    internal static class Placeholder
    {
        public const int Size = 64;

        public static bool Supports(Type t)
        {
            return t == typeof(Sprite) || t == typeof(Texture2D) || t == typeof(Texture) || t == typeof(AudioClip)
                || t == typeof(Material) || t == typeof(Font) || t == typeof(Mesh);
        }

        /// <summary>A blank asset of type t named name, or null for a type with no placeholder.</summary>
        public static Object Create(Type t, string name, byte[] image = null)
        {
            Object o = null;
            if (t == typeof(Texture2D) || t == typeof(Texture) || t == typeof(Sprite))
            {
                Texture2D tex = new Texture2D(Size, Size);
                tex.name = name;
                if (image != null) tex.LoadImage(image);
                o = t == typeof(Sprite) ? Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f)) : tex;
            }
            else if (t == typeof(AudioClip)) o = new AudioClip();
            else if (t == typeof(Material)) o = new Material(Shader.Find("Standard"));
            else if (t == typeof(Font)) o = new Font();
            else if (t == typeof(Mesh)) o = new Mesh();
            if (o != null) o.name = name;
            return o;
        }
    }
}
