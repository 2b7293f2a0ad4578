// Stand-in for UnityEngine.AssetBundle (the Unity engine is not part of this project): a bundle holds its
// assets by name. There is no asset pipeline: a bundle file holds the name of a bundle the host built and
// registered (StandInRegister), and loading the file gives that bundle.
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public sealed class AssetBundle : Object
    {
        internal readonly Dictionary<string, Object> _assets = new Dictionary<string, Object>();

        static readonly Dictionary<string, AssetBundle> s_built = new Dictionary<string, AssetBundle>();

        /// <summary>Stand-in control for the host: a bundle of the assets, by their names, that a bundle file names.</summary>
        public static void StandInRegister(string bundleName, params Object[] assets)
        {
            AssetBundle bundle = new AssetBundle { name = bundleName };
            foreach (Object asset in assets) bundle._assets[asset.name] = asset;
            s_built[bundleName] = bundle;
        }

        /// <summary>The bundle the file names; null for a missing file or an unknown bundle.</summary>
        public static AssetBundle LoadFromFile(string path)
        {
            AssetBundle bundle;
            if (!File.Exists(path) || !s_built.TryGetValue(File.ReadAllText(path).Trim(), out bundle))
            {
                Debug.LogError("AssetBundle.LoadFromFile: not a bundle: " + path);
                return null;
            }
            return bundle;
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
        }

        public AssetBundleRequest LoadAssetAsync(string name)
        {
            Object o;
            return new AssetBundleRequest { asset = _assets.TryGetValue(name, out o) ? o : null, isDone = true, progress = 1f };
        }
    }

    public sealed class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }
}
