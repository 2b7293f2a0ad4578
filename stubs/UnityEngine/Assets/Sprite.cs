// Stand-in for UnityEngine's Sprite (Unity engine is not part of this project): a rectangle of a texture.
namespace UnityEngine
{
    public sealed class Sprite : Object
    {
        Texture2D m_Texture;
        Rect m_Rect;

        Sprite()
        {
        }

        public Texture2D texture { get { return m_Texture; } }

        /// <summary>The sprite's rectangle in its texture, in pixels.</summary>
        public Rect rect { get { return m_Rect; } }

        /// <summary>Where the sprite sits in its texture; the same as rect, as nothing is packed into atlases here.</summary>
        public Rect textureRect { get { return m_Rect; } }

        /// <summary>A sprite of the given rectangle (in pixels) of a texture; the pivot is not kept.</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            Sprite sprite = new Sprite();
            sprite.m_Texture = texture;
            sprite.m_Rect = rect;
            return sprite;
        }
    }
}
