// Stand-in for UnityEngine.AssetBundle (the Unity engine is not part of this project): a bundle holds its
// assets by name.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AssetBundle : Object
    {
        internal readonly Dictionary<string, Object> _assets = new Dictionary<string, Object>();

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
