// Stand-in for UnityEngine.UI's Graphic, MaskableGraphic, Image and RawImage (the Unity engine is not part of
// this project): what a UI picture holds (colour, material, sprite or texture); nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        static Material s_DefaultUI;

        [SerializeField]
        Color m_Color = Color.white;

        [SerializeField]
        Material m_Material;

        /// <summary>The material UI graphics use when none is set, shared by all of them.</summary>
        public static Material defaultGraphicMaterial
        {
            get
            {
                if (s_DefaultUI == null)
                {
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

        /// <summary>The material set on this graphic, else the shared default (not a copy, as in Unity).</summary>
        public virtual Material material
        {
            get { return m_Material != null ? m_Material : defaultGraphicMaterial; }
            set { m_Material = value; }
        }

        public RectTransform rectTransform
        {
            get { return GetComponent<RectTransform>(); }
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        [SerializeField]
        Sprite m_Sprite;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }

        /// <summary>Sizes the rect to the sprite's pixel size (one UI unit per sprite pixel, Unity's default).</summary>
        public void SetNativeSize()
        {
            if (m_Sprite == null)
            {
                return;
            }
            RectTransform rt = rectTransform;
            if (rt == null)
            {
                return;
            }
            Rect pixels = m_Sprite.textureRect;
            rt.anchorMax = rt.anchorMin;
            rt.sizeDelta = new Vector2(pixels.width, pixels.height);
        }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField]
        Texture m_Texture;

        public Texture texture
        {
            get { return m_Texture; }
            set { m_Texture = value; }
        }

        /// <summary>Sizes the rect to the texture's pixel size.</summary>
        public void SetNativeSize()
        {
            RectTransform rt = rectTransform;
            if (m_Texture == null || rt == null)
            {
                return;
            }
            rt.anchorMax = rt.anchorMin;
            rt.sizeDelta = new Vector2(m_Texture.width, m_Texture.height);
        }
    }
}
