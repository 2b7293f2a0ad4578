// Stand-in for UnityEngine's Texture, Texture2D, FilterMode and GUI.DrawTexture (Unity engine is not part
// of this project): image assets that hold their size and settings; there is no renderer, so nothing is drawn.
namespace UnityEngine
{
    public enum FilterMode
    {
        Point = 0,
        Bilinear = 1,
    }

    public class Texture : Object
    {
        int m_Width;
        int m_Height;

        public virtual int width { get { return m_Width; } set { m_Width = value; } }
        public virtual int height { get { return m_Height; } set { m_Height = value; } }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
    }

    public class Texture2D : Texture
    {
        // For Instantiate's copy.
        Texture2D()
        {
        }

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class GUI
    {
        /// <summary>There is no screen to draw on: this does nothing.</summary>
        public static void DrawTexture(Rect position, Texture image)
        {
        }
    }
}
