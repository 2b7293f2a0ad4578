// Stand-in for the SuperBlur asset's SuperBlurBase (the asset is not part of this project). There is no
// renderer: the blur passes are Graphics.Blit calls on the given textures with the blur material.
using UnityEngine;

namespace SuperBlur
{
    /// <summary>
    /// Base of the blur camera effects: the settings they share and the blur itself. Blur copies
    /// the source into a working texture, runs iterations pairs of blur passes (horizontal, then
    /// vertical) over it with blurMaterial, and writes the result to the destination (null: the
    /// screen).
    /// </summary>
    public class SuperBlurBase : MonoBehaviour
    {
        protected static class Uniforms
        {
            public static readonly int _Radius = Shader.PropertyToID("_Radius");
            public static readonly int _BackgroundTexture = Shader.PropertyToID("_SuperBlurTexture");
        }

        public RenderMode renderMode = RenderMode.Standard;

        public float radius = 1f;

        public int iterations = 4;

        /// <summary>Each step halves the working texture's width and height.</summary>
        public int downsample = 1;

        public Material blurMaterial;

        /// <summary>The material of the UI that shows the blurred background.</summary>
        public Material UIMaterial;

        protected void Blur(RenderTexture source, RenderTexture destination)
        {
            RenderTexture work = RenderTexture.GetTemporary(source.width, source.height, 0, source.format);
            RenderTexture pass = RenderTexture.GetTemporary(source.width, source.height, 0, source.format);
            Graphics.Blit(source, work);
            for (int i = 0; i < iterations; i++)
            {
                // Each iteration spreads wider than the one before.
                blurMaterial.SetFloat(Uniforms._Radius, radius * (i + 1));
                Graphics.Blit(work, pass, blurMaterial, 1);
                Graphics.Blit(pass, work, blurMaterial, 2);
            }
            Graphics.Blit(work, destination);
            RenderTexture.ReleaseTemporary(pass);
            RenderTexture.ReleaseTemporary(work);
        }
    }
}
