// Stand-in for UnityEngine.Rendering's CommandBuffer, RenderTargetIdentifier, BuiltinRenderTextureType
// and CameraEvent (Unity engine is not part of this project): a list of rendering commands that is kept,
// not run, as there is no renderer.
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine.Rendering
{
    public enum BuiltinRenderTextureType
    {
        CurrentActive = 1,
    }

    public enum CameraEvent
    {
        AfterImageEffects = 19,
    }

    /// <summary>A render target: a built-in one, or a temporary one by property id.</summary>
    public struct RenderTargetIdentifier
    {
        readonly BuiltinRenderTextureType m_Type;
        readonly int m_NameID;
        readonly bool m_IsBuiltin;

        public RenderTargetIdentifier(BuiltinRenderTextureType type)
        {
            m_Type = type;
            m_NameID = -1;
            m_IsBuiltin = true;
        }

        public RenderTargetIdentifier(int nameID)
        {
            m_Type = 0;
            m_NameID = nameID;
            m_IsBuiltin = false;
        }

        public static implicit operator RenderTargetIdentifier(BuiltinRenderTextureType type) { return new RenderTargetIdentifier(type); }
        public static implicit operator RenderTargetIdentifier(int nameID) { return new RenderTargetIdentifier(nameID); }

        public override string ToString()
        {
            return m_IsBuiltin ? m_Type.ToString() : "#" + m_NameID.ToString(CultureInfo.InvariantCulture);
        }
    }

    public class CommandBuffer
    {
        /// <summary>The commands recorded since the last Clear, one line each, in order.</summary>
        internal readonly List<string> m_Commands = new List<string>();

        public string name { get; set; } = "";

        public void Clear()
        {
            m_Commands.Clear();
        }

        /// <summary>Width and height -1 mean the camera's pixel size, -2 half of it, and so on.</summary>
        public void GetTemporaryRT(int nameID, int width, int height, int depthBuffer, FilterMode filter)
        {
            Add("GetTemporaryRT #{0} {1}x{2} depth {3} {4}", nameID, width, height, depthBuffer, filter);
        }

        public void ReleaseTemporaryRT(int nameID)
        {
            Add("ReleaseTemporaryRT #{0}", nameID);
        }

        public void Blit(RenderTargetIdentifier source, RenderTargetIdentifier dest)
        {
            Add("Blit {0} -> {1}", source, dest);
        }

        public void Blit(RenderTargetIdentifier source, RenderTargetIdentifier dest, Material mat)
        {
            Add("Blit {0} -> {1} material {2}", source, dest, mat == null ? "null" : mat.name);
        }

        public void SetGlobalTexture(string name, RenderTargetIdentifier value)
        {
            Add("SetGlobalTexture {0} = {1}", name, value);
        }

        public void SetGlobalVector(string name, Vector4 value)
        {
            Add("SetGlobalVector {0} = {1}", name, value);
        }

        void Add(string format, params object[] args)
        {
            m_Commands.Add(string.Format(CultureInfo.InvariantCulture, format, args));
        }
    }
}
