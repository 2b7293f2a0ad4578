// Stand-in for UnityEngine's Material (Unity engine is not part of this project): a shader with its
// property values and keywords, kept so that each Get returns what the last Set stored.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        Dictionary<int, float> m_Floats = new Dictionary<int, float>();
        Dictionary<int, Texture> m_Textures = new Dictionary<int, Texture>();
        Dictionary<int, Vector4> m_Vectors = new Dictionary<int, Vector4>();
        List<string> m_Keywords = new List<string>();

        // For Instantiate's copy.
        Material()
        {
        }

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        /// <summary>A copy of another material: its shader, name, values and keywords.</summary>
        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            m_Floats = new Dictionary<int, float>(source.m_Floats);
            m_Textures = new Dictionary<int, Texture>(source.m_Textures);
            m_Vectors = new Dictionary<int, Vector4>(source.m_Vectors);
            m_Keywords = new List<string>(source.m_Keywords);
        }

        public Shader shader { get; set; }

        public void SetFloat(string name, float value) { SetFloat(Shader.PropertyToID(name), value); }
        public void SetFloat(int nameID, float value) { m_Floats[nameID] = value; }

        /// <summary>The value last set; 0 for a property never set.</summary>
        public float GetFloat(string name) { return GetFloat(Shader.PropertyToID(name)); }
        public float GetFloat(int nameID)
        {
            float value;
            return m_Floats.TryGetValue(nameID, out value) ? value : 0f;
        }

        public void SetTexture(string name, Texture value) { SetTexture(Shader.PropertyToID(name), value); }
        public void SetTexture(int nameID, Texture value) { m_Textures[nameID] = value; }

        /// <summary>The texture last set (what the shader would sample); null for one never set.</summary>
        public Texture GetTexture(string name)
        {
            Texture value;
            return m_Textures.TryGetValue(Shader.PropertyToID(name), out value) ? value : null;
        }

        public void SetVector(string name, Vector4 value) { m_Vectors[Shader.PropertyToID(name)] = value; }

        public void EnableKeyword(string keyword)
        {
            if (!m_Keywords.Contains(keyword)) m_Keywords.Add(keyword);
        }

        public void DisableKeyword(string keyword)
        {
            m_Keywords.Remove(keyword);
        }
    }
}
