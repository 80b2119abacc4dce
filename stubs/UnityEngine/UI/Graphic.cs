// Stand-in for Unity's UI graphics: Graphic, MaskableGraphic, Image, RawImage and Text hold their state
// (colour, material, sprite, texture, text); nothing is drawn. Text estimates its preferred size from
// the character count and font size. Text.text stays virtual (subclasses in the game override it).
using System;
using System.Text.RegularExpressions;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [DisallowMultipleComponent]
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        private static Material s_DefaultUI;

        [SerializeField] protected Material m_Material;
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private bool m_RaycastTarget = true;

        public static Material defaultGraphicMaterial
        {
            get
            {
                if (s_DefaultUI == null)
                {
                    // Built from the shader found by the name "UI/Default" and cached for every
                    // graphic; Unity takes this material from Canvas.GetDefaultCanvasMaterial()
                    // instead.
                    s_DefaultUI = new Material(Shader.Find("UI/Default"));
                    s_DefaultUI.name = "Default UI Material";
                }
                return s_DefaultUI;
            }
        }

        public virtual Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        public virtual bool raycastTarget
        {
            get { return m_RaycastTarget; }
            set { m_RaycastTarget = value; }
        }

        public virtual Material defaultMaterial
        {
            get { return defaultGraphicMaterial; }
        }

        /// <summary>Never null: without an own material the shared default UI material is used, as in Unity.</summary>
        public virtual Material material
        {
            get { return m_Material != null ? m_Material : defaultMaterial; }
            set { m_Material = value; }
        }

        public virtual Material materialForRendering
        {
            // Returns the material as is. Unity first passes it through each IMaterialModifier on
            // the object, such as a Mask.
            get { return material; }
        }

        public virtual Texture mainTexture
        {
            // Null in this stub; Unity's base Graphic returns the white texture here.
            get { return null; }
        }

        public RectTransform rectTransform
        {
            get
            {
                RectTransform rt = transform as RectTransform;
                return rt != null ? rt : GetComponent<RectTransform>();
            }
        }

        public Canvas canvas
        {
            get { return GetComponentInParent<Canvas>(); }
        }

        public virtual void SetNativeSize()
        {
        }

        /// <summary>Sets the rect to the given pixel size around its anchors, as Unity's native-size does.</summary>
        protected void SetSizeKeepingAnchors(float width, float height)
        {
            RectTransform rt = rectTransform;
            if (rt == null)
            {
                return;
            }
            rt.anchorMax = rt.anchorMin;
            rt.sizeDelta = new Vector2(width, height);
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
        public bool maskable { get; set; } = true;
    }

    public class Image : MaskableGraphic
    {
        [SerializeField] private Sprite m_Sprite;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }

        public override Texture mainTexture
        {
            get
            {
                if (m_Sprite != null)
                {
                    return m_Sprite.texture;
                }
                if (m_Material != null && m_Material.mainTexture != null)
                {
                    return m_Material.mainTexture;
                }
                return Texture2D.whiteTexture;
            }
        }

        public override void SetNativeSize()
        {
            if (m_Sprite != null)
            {
                // Uses the sprite's pixel size as is. Unity divides both sides by the Image's
                // pixelsPerUnit, which is the sprite's pixels per unit over the canvas's reference
                // pixels per unit, so the two sizes agree only when that ratio is 1.
                SetSizeKeepingAnchors(m_Sprite.rect.width, m_Sprite.rect.height);
            }
        }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] private Texture m_Texture;
        [SerializeField] private Rect m_UVRect = new Rect(0f, 0f, 1f, 1f);

        public Texture texture
        {
            get { return m_Texture; }
            set { m_Texture = value; }
        }

        public Rect uvRect
        {
            get { return m_UVRect; }
            set { m_UVRect = value; }
        }

        public override Texture mainTexture
        {
            get
            {
                if (m_Texture != null)
                {
                    return m_Texture;
                }
                if (m_Material != null && m_Material.mainTexture != null)
                {
                    return m_Material.mainTexture;
                }
                return Texture2D.whiteTexture;
            }
        }

        public override void SetNativeSize()
        {
            Texture tex = mainTexture;
            if (tex != null)
            {
                SetSizeKeepingAnchors(MathF.Round(tex.width * m_UVRect.width), MathF.Round(tex.height * m_UVRect.height));
            }
        }
    }

    public class Text : MaskableGraphic
    {
        private static readonly Regex s_RichTag = new Regex("</?(b|i|size|color|material|quad)(=[^>]*)?>");

        [SerializeField] protected string m_Text = string.Empty;
        [SerializeField] private Font m_Font;
        [SerializeField] private int m_FontSize = 14;
        [SerializeField] private TextAnchor m_Alignment = TextAnchor.UpperLeft;
        [SerializeField] private HorizontalWrapMode m_HorizontalOverflow = HorizontalWrapMode.Wrap;
        [SerializeField] private bool m_RichText = true;

        /// <summary>Null and empty both store the empty string, as in Unity.</summary>
        public virtual string text
        {
            get { return m_Text; }
            set { m_Text = string.IsNullOrEmpty(value) ? string.Empty : value; }
        }

        public Font font
        {
            get { return m_Font; }
            set { m_Font = value; }
        }

        public int fontSize
        {
            get { return m_FontSize; }
            set { m_FontSize = value; }
        }

        public TextAnchor alignment
        {
            get { return m_Alignment; }
            set { m_Alignment = value; }
        }

        public HorizontalWrapMode horizontalOverflow
        {
            get { return m_HorizontalOverflow; }
            set { m_HorizontalOverflow = value; }
        }

        public bool supportRichText
        {
            get { return m_RichText; }
            set { m_RichText = value; }
        }

        /// <summary>
        /// Width of the longest line without wrapping: half the font size per narrow character and the
        /// full font size per wide (CJK, full-width) character; rich-text tags take no room.
        /// </summary>
        public virtual float preferredWidth
        {
            get
            {
                float widest = 0f;
                foreach (string line in ShownText().Split('\n'))
                {
                    float width = 0f;
                    foreach (char c in line)
                    {
                        width += c >= '\u2E80' ? m_FontSize : m_FontSize * 0.5f;
                    }
                    widest = Math.Max(widest, width);
                }
                return widest;
            }
        }

        /// <summary>One font size per line.</summary>
        public virtual float preferredHeight
        {
            get { return ShownText().Split('\n').Length * m_FontSize; }
        }

        public override Texture mainTexture
        {
            get
            {
                // The font is ignored here; Unity's Text returns its font material's texture first
                // when there is one.
                if (m_Material != null && m_Material.mainTexture != null)
                {
                    return m_Material.mainTexture;
                }
                return Texture2D.whiteTexture;
            }
        }

        private string ShownText()
        {
            string shown = text ?? string.Empty;
            return m_RichText ? s_RichTag.Replace(shown, string.Empty) : shown;
        }
    }
}
