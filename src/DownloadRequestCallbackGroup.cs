using System;

/// <summary>
/// The callbacks of one asker of a download; several askers of the same file each add theirs.
/// </summary>
public class DownloadRequestCallbackGroup
{
    /// <summary>The file is downloaded.</summary>
    public Func<DownloadRequest, bool> _successCb;

    /// <summary>The download failed.</summary>
    public Action<DownloadRequest> _errorCb;

    /// <summary>Progress of the download, 0 to 100.</summary>
    public Action<int> _statusCb;

    /// <summary>The downloaded asset bundle is loaded.</summary>
    public Action<DownloadRequest> _assetBundleLoadedCb;
}
