// Stand-in for UnityEngine's Shader (Unity engine is not part of this project): shaders known by name,
// and the table that turns property names into ids.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
        static readonly Dictionary<string, int> s_PropertyIds = new Dictionary<string, int>();

        Shader()
        {
        }

        /// <summary>The shader of that name; every name is known here, and the same name gives the same shader.</summary>
        public static Shader Find(string name)
        {
            lock (s_Shaders)
            {
                Shader shader;
                if (!s_Shaders.TryGetValue(name, out shader) || shader == null)
                {
                    shader = new Shader();
                    shader.name = name;
                    s_Shaders[name] = shader;
                }
                return shader;
            }
        }

        /// <summary>The id of a property name: the same for the same name for the whole run, different for different names.</summary>
        public static int PropertyToID(string name)
        {
            lock (s_PropertyIds)
            {
                int id;
                if (!s_PropertyIds.TryGetValue(name, out id))
                {
                    id = s_PropertyIds.Count + 1;
                    s_PropertyIds[name] = id;
                }
                return id;
            }
        }
    }
}
