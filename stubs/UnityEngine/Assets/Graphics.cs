// Stand-in for UnityEngine's Graphics (Unity engine is not part of this project): there is no renderer,
// so blits copy no pixels.
namespace UnityEngine
{
    public class Graphics
    {
        /// <summary>Would draw source into dest (the screen when dest is null) through the material's pass; nothing is drawn here.</summary>
        public static void Blit(Texture source, RenderTexture dest)
        {
        }

        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass = -1)
        {
        }

        /// <summary>Would draw source into dest once per offset, averaged by the material; nothing is drawn here.</summary>
        public static void BlitMultiTap(Texture source, RenderTexture dest, Material mat, params Vector2[] offsets)
        {
        }
    }
}
