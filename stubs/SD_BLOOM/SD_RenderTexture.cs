// Stand-in for the SD BLOOM asset's SD_RenderTexture (the asset is not part of this project).
using System.Collections.Generic;
using UnityEngine;

namespace SD_BLOOM
{
    /// <summary>
    /// The shared pool of the bloom's working textures: each one requested is a temporary render
    /// texture that goes back to Unity's pool when released.
    /// </summary>
    public class SD_RenderTexture
    {
        static SD_RenderTexture instance;

        readonly List<RenderTexture> _inUse = new List<RenderTexture>();

        public static SD_RenderTexture Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new SD_RenderTexture();
                }
                return instance;
            }
        }

        public RenderTexture RequestRenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            RenderTexture texture = RenderTexture.GetTemporary(width, height, depth, format);
            _inUse.Add(texture);
            return texture;
        }

        public void ReleaseRenderTexture(RenderTexture texture)
        {
            if (_inUse.Remove(texture))
            {
                RenderTexture.ReleaseTemporary(texture);
            }
        }

        public void ReleaseAllRenderTextures()
        {
            foreach (RenderTexture texture in _inUse)
            {
                RenderTexture.ReleaseTemporary(texture);
            }
            _inUse.Clear();
        }

        public void Dispose()
        {
            ReleaseAllRenderTextures();
        }
    }
}
