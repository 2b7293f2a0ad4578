// Stand-in for UnityEngine.Resources, TextAsset and ScriptableObject (the Unity engine is not part of
// this project): Resources.Load finds the assets the host registered under a path, else the data files
// shipped under src/Resources (copied beside the program), as text assets.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] _bytes;
        public TextAsset() : this("") { }
        public TextAsset(string text) { _bytes = Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes) { _bytes = bytes; }
        public string text { get { return Encoding.UTF8.GetString(_bytes); } }
        public byte[] bytes { get { return _bytes; } }
        public override string ToString() { return text; }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = "";
            Player.SendMessage(so, "Awake", null);
            Player.SendMessage(so, "OnEnable", null);
            return so;
        }
    }

    public sealed class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> s_files = new Dictionary<string, Object>();

        /// <summary>The shipped Resources folder: GAME_RESOURCES_DIR, else Resources beside the program.</summary>
        public static string Folder
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("GAME_RESOURCES_DIR");
                return string.IsNullOrEmpty(dir) ? Path.Combine(AppContext.BaseDirectory, "Resources") : dir;
            }
        }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        public static Object Load(string path, Type systemTypeInstance)
        {
            Object found = Player.FindAsset(path) ?? LoadFile(path);
            if (found is GameObject go && typeof(Component).IsAssignableFrom(systemTypeInstance)) return go.GetComponent(systemTypeInstance);
            return systemTypeInstance.IsInstanceOfType(found) ? found : null;
        }

        public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }
        public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }
        public static ResourceRequest LoadAsync(string path, Type type)
        {
            // The request is already done when it is returned, and its completed event never fires
            // because Complete is never called. In Unity the load runs asynchronously and
            // completed is raised when it finishes.
            return new ResourceRequest { asset = Load(path, type), isDone = true, progress = 1f };
        }

        /// <summary>
        /// Does nothing in this stub, unlike Unity, which unloads the asset from memory.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload) { }

        /// <summary>Drops the text assets read from files; a later Load reads them again.</summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            s_files.Clear();
            AsyncOperation op = new AsyncOperation();
            op.Complete();
            return op;
        }

        static Object LoadFile(string path)
        {
            if (s_files.TryGetValue(path, out Object cached)) return cached;
            string full = Path.Combine(Folder, path);
            string dir = Path.GetDirectoryName(full);
            TextAsset asset = null;
            if (Directory.Exists(dir))
                foreach (string f in Directory.GetFiles(dir, Path.GetFileName(full) + ".*"))
                    if (Path.GetFileNameWithoutExtension(f) == Path.GetFileName(full) && !f.EndsWith(".meta"))
                    {
                        asset = new TextAsset(File.ReadAllBytes(f)) { name = Path.GetFileName(full) };
                        break;
                    }
            if (asset != null) s_files[path] = asset;
            return asset;
        }
    }
}
