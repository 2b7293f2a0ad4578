// Stand-in for UnityEngine's RenderTexture and RenderTextureFormat (Unity engine is not part of this
// project): render targets that hold their size and format, with Unity's pool of temporary ones.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum RenderTextureFormat
    {
        ARGB32 = 0,
        Default = 7,
    }

    public class RenderTexture : Texture
    {
        static readonly List<RenderTexture> s_FreeTemporaries = new List<RenderTexture>();

        // For Instantiate's copy.
        RenderTexture()
        {
        }

        public RenderTexture(int width, int height, int depth)
            : this(width, height, depth, RenderTextureFormat.Default)
        {
        }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            this.width = width;
            this.height = height;
            this.depth = depth;
            this.format = format;
        }

        /// <summary>Bits of the depth buffer (0, 16 or 24).</summary>
        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }

        /// <summary>Makes the texture's storage; there are no pixels here, so it always succeeds.</summary>
        public bool Create()
        {
            return true;
        }

        /// <summary>Frees the storage; with no pixels held, there is nothing to free.</summary>
        public void Release()
        {
        }

        /// <summary>A free temporary of this size, depth and format from the pool, else a new one.</summary>
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0, RenderTextureFormat format = RenderTextureFormat.Default)
        {
            for (int i = 0; i < s_FreeTemporaries.Count; i++)
            {
                RenderTexture rt = s_FreeTemporaries[i];
                if (rt == null)
                {
                    s_FreeTemporaries.RemoveAt(i--);
                    continue;
                }
                if (rt.width == width && rt.height == height && rt.depth == depthBuffer && rt.format == format)
                {
                    s_FreeTemporaries.RemoveAt(i);
                    rt.filterMode = FilterMode.Bilinear;
                    return rt;
                }
            }
            RenderTexture created = new RenderTexture(width, height, depthBuffer, format);
            created.name = "TempBuffer " + created.GetInstanceID() + " " + width + "x" + height;
            created.Create();
            return created;
        }

        /// <summary>Hands a temporary back to the pool for a later GetTemporary.</summary>
        public static void ReleaseTemporary(RenderTexture temp)
        {
            if (temp == null || s_FreeTemporaries.Contains(temp)) return;
            s_FreeTemporaries.Add(temp);
        }
    }
}
