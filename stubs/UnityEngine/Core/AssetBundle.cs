// Stand-in for UnityEngine.AssetBundle (the Unity engine is not part of this project): a bundle holds the
// assets the host registered under the bundle's name; a downloaded bundle file holds that name.
using System.Collections.Generic;
using System.Text;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public sealed class AssetBundle : Object
    {
        internal readonly Dictionary<string, Object> _assets = new Dictionary<string, Object>();

        public static AssetBundle LoadFromMemory(byte[] binary) { return Player.FindBundle(Encoding.UTF8.GetString(binary).Trim()); }

        public Object LoadAsset(string name) { Object o; return _assets.TryGetValue(name, out o) ? o : null; }
        public AssetBundleRequest LoadAssetAsync(string name) { return new AssetBundleRequest { asset = LoadAsset(name), isDone = true, progress = 1f }; }
        public void Unload(bool unloadAllLoadedObjects) { }
    }

    public sealed class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }
}
