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

        /// <summary>Takes a PNG's size from its header (no pixels are kept); false for other data.</summary>
        public bool LoadImage(byte[] data)
        {
            byte[] png = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
            if (data == null || data.Length < 24 || !System.Linq.Enumerable.SequenceEqual(System.Linq.Enumerable.Take(data, 8), png))
                return false;
            width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
            height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            return true;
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
