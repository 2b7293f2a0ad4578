using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One download of a file from the server's files/ into the device's download folder, with the
/// callbacks of everyone who asked for it.
/// </summary>
public class DownloadRequest
{
    /// <summary>The file's name under the server's files/ and the download folder.</summary>
    public string _filename;

    /// <summary>Where the file is kept on the device.</summary>
    public string _path;

    /// <summary>The theme of a theme download, else null.</summary>
    public string _theme;

    /// <summary>What the asker gave to know its request again.</summary>
    public object _userData;

    public DownloadFlags _flags;
    public AssetBundle _assetBundle;
    public List<DownloadRequestCallbackGroup> _callbacks = new List<DownloadRequestCallbackGroup>();

    /// <summary>
    /// Loads the downloaded file as an asset bundle and tells the askers: loaded, or an error.
    /// </summary>
    public void LoadAssetBundle(DownloadRequestSource source)
    {
        if (_assetBundle == null)
        {
            _assetBundle = AssetBundle.LoadFromFile(_path);
        }

        FC.Debug.Log("DownloadRequest.LoadAssetBundle: " + _filename + " for " + source + (_assetBundle == null ? ": failed" : string.Empty));
        foreach (DownloadRequestCallbackGroup cb in _callbacks.ToArray())
        {
            if (_assetBundle != null && cb._assetBundleLoadedCb != null)
            {
                cb._assetBundleLoadedCb(this);
            }
            else if (_assetBundle == null && cb._errorCb != null)
            {
                cb._errorCb(this);
            }
        }
    }

    /// <summary>
    /// The asker is done with the bundle: it is unloaded, and with clearUnusedResources the assets
    /// nothing uses any more go too.
    /// </summary>
    public void DoneWithAssetBundle(DownloadRequestSource source, bool clearUnusedResources = false)
    {
        if (_assetBundle != null)
        {
            _assetBundle.Unload(false);
            _assetBundle = null;
        }

        if (clearUnusedResources)
        {
            Resources.UnloadUnusedAssets();
        }
    }
}
