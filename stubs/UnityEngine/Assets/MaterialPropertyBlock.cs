// Stand-in for UnityEngine's MaterialPropertyBlock (Unity engine is not part of this project): property
// values a renderer applies on top of its material, kept by property id.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class MaterialPropertyBlock
    {
        readonly Dictionary<int, Vector4> m_Vectors = new Dictionary<int, Vector4>();

        /// <summary>Stores the colour as its four channels, so GetVector reads it back.</summary>
        public void SetColor(string name, Color value)
        {
            m_Vectors[Shader.PropertyToID(name)] = value;
        }

        /// <summary>The value last set; zero for a property never set.</summary>
        public Vector4 GetVector(string name)
        {
            Vector4 value;
            return m_Vectors.TryGetValue(Shader.PropertyToID(name), out value) ? value : Vector4.zero;
        }

        /// <summary>Makes this block hold exactly the values of another (for Renderer.Get/SetPropertyBlock).</summary>
        internal void CopyFrom(MaterialPropertyBlock other)
        {
            if (ReferenceEquals(other, this)) return;
            m_Vectors.Clear();
            foreach (KeyValuePair<int, Vector4> kv in other.m_Vectors) m_Vectors[kv.Key] = kv.Value;
        }
    }
}
