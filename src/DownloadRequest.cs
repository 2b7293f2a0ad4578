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

    public void LoadAssetBundle(DownloadRequestSource source)
    {
        throw new NotImplementedException();
    }

    public void DoneWithAssetBundle(DownloadRequestSource source, bool clearUnusedResources = false)
    {
        throw new NotImplementedException();
    }
}
