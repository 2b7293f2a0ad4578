using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using UnityEngine;

/// <summary>
/// Downloads files from the server's files/ into the device's download folder
/// (persistentDataPath/downloads), one at a time: requests marked Background wait behind the
/// others, and a file already asked for is downloaded once for all its askers. The askers'
/// callbacks run on the game loop. A theme's bundle is the file themes/&lt;theme id, lower case&gt;.
/// </summary>
public class DownloadManager : MonoBehaviour
{
    const string DOWNLOAD_FOLDER = "downloads";
    const string THEME_FOLDER = "themes";
    const string PROMO_FOLDER = "promos";
    const string LOBBY_CARD_FOLDER = "lobbycards";

    static DownloadManager _instance;

    public static DownloadManager instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject go = new GameObject("_DownloadManager");
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<DownloadManager>();
            }
            return _instance;
        }
    }

    /// <summary>Set while unused assets of released bundles are being unloaded.</summary>
    static AsyncOperation _unloadingAssetBundles;

    readonly List<DownloadRequest> _queue = new List<DownloadRequest>();
    Coroutine _processing;

    void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
        }
    }

    /// <summary>Waits until no released asset bundle is still being unloaded.</summary>
    public static IEnumerator WaitForAssetBundleUnloaded()
    {
        while (_unloadingAssetBundles != null && !_unloadingAssetBundles.isDone)
        {
            yield return null;
        }
        _unloadingAssetBundles = null;
    }

    public static string GetLocalPath(string filename)
    {
        return Path.Combine(Application.persistentDataPath, DOWNLOAD_FOLDER, filename);
    }

    static string ThemeFilename(string themeId)
    {
        return THEME_FOLDER + "/" + themeId.ToLower();
    }

    public bool IsFileDownloaded(string filename)
    {
        return File.Exists(GetLocalPath(filename));
    }

    public bool IsThemeDownloaded(string themeId)
    {
        return IsFileDownloaded(ThemeFilename(themeId));
    }

    public void DownloadFile(string filename, DownloadRequestSource source, DownloadRequestCallbackGroup callbacks, DownloadFlags flags)
    {
        Download(filename, null, source, callbacks, flags);
    }

    public void DownloadTheme(string themeId, DownloadRequestSource source, DownloadRequestCallbackGroup callbacks, DownloadFlags flags = 0)
    {
        Download(ThemeFilename(themeId), themeId, source, callbacks, flags);
    }

    /// <summary>
    /// A theme's lobby card bundle: lobbycards/&lt;theme id, lower case&gt;. Cards download in the
    /// order asked, ahead of the background downloads, whatever their priority.
    /// </summary>
    public void DownloadLobbyCard(string themeId, DownloadRequestSource source = DownloadRequestSource.ThemeSelector, DownloadRequestCallbackGroup callbacks = null, int priority = 0)
    {
        Download(LOBBY_CARD_FOLDER + "/" + themeId.ToLower(), themeId, source, callbacks, 0);
    }

    /// <summary>
    /// A promo's bundle: promos/&lt;url&gt;; the request carries userData (the promo's id).
    /// </summary>
    public void DownloadPromo(string url, DownloadRequestSource source, DownloadRequestCallbackGroup callbacks, int priority, object userData)
    {
        string filename = PROMO_FOLDER + "/" + url;
        Download(filename, null, source, callbacks, 0);
        DownloadRequest request = _queue.Find(r => r._filename == filename);
        if (request != null)
        {
            request._userData = userData;
        }
    }

    public void DeleteFile(string filename)
    {
        string path = GetLocalPath(filename);
        if (File.Exists(path))
        {
            File.Delete(path);
            FC.Debug.Log("DownloadManager.DeleteFile: " + filename);
        }
    }

    void Download(string filename, string themeId, DownloadRequestSource source, DownloadRequestCallbackGroup callbacks, DownloadFlags flags)
    {
        DownloadRequest request = _queue.Find(r => r._filename == filename);
        if (request == null)
        {
            request = new DownloadRequest
            {
                _filename = filename,
                _path = GetLocalPath(filename),
                _theme = themeId,
                _flags = flags,
            };
            _queue.Add(request);
            FC.Debug.Log("DownloadManager: queued " + filename + " for " + source + ((flags & DownloadFlags.Background) != 0 ? " (background)" : string.Empty));
        }
        else if ((flags & DownloadFlags.Background) == 0)
        {
            // Someone waits for it now, so it no longer waits behind the other downloads.
            request._flags &= ~DownloadFlags.Background;
        }

        if (callbacks != null)
        {
            request._callbacks.Add(callbacks);
        }

        if (_processing == null)
        {
            _processing = StartCoroutine(ProcessQueue());
        }
    }

    IEnumerator ProcessQueue()
    {
        while (_queue.Count > 0)
        {
            DownloadRequest request = _queue.Find(r => (r._flags & DownloadFlags.Background) == 0) ?? _queue[0];

            ReportStatus(request, 0);
            Task download = DownloadToFile(request._filename, request._path);
            while (!download.IsCompleted)
            {
                yield return null;
            }

            _queue.Remove(request);
            List<DownloadRequestCallbackGroup> callbacks = new List<DownloadRequestCallbackGroup>(request._callbacks);

            if (download.Status == TaskStatus.RanToCompletion)
            {
                FC.Debug.Log("DownloadManager: downloaded " + request._filename);
                ReportStatus(request, 100);
                foreach (DownloadRequestCallbackGroup cb in callbacks)
                {
                    if (cb._successCb != null)
                    {
                        Run(() => cb._successCb(request));
                    }
                }
            }
            else
            {
                FC.Debug.LogWarning("DownloadManager: downloading " + request._filename + " failed: " + RemoteSaves.ErrorOf(download));
                foreach (DownloadRequestCallbackGroup cb in callbacks)
                {
                    if (cb._errorCb != null)
                    {
                        Run(() => cb._errorCb(request));
                    }
                }
            }
        }

        _processing = null;
    }

    static void ReportStatus(DownloadRequest request, int status)
    {
        foreach (DownloadRequestCallbackGroup cb in request._callbacks.ToArray())
        {
            if (cb._statusCb != null)
            {
                Run(() => cb._statusCb(status));
            }
        }
    }

    /// <summary>One asker's failing callback does not stop the others or the queue.</summary>
    static void Run(Action callback)
    {
        try
        {
            callback();
        }
        catch (Exception e)
        {
            UnityEngine.Debug.LogException(e);
        }
    }

    /// <summary>Writes beside the file first, so a file that exists is always whole.</summary>
    static async Task DownloadToFile(string filename, string path)
    {
        byte[] bytes = await RemoteSaves.GetBytes("files/" + filename);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        string partPath = path + ".part";
        File.WriteAllBytes(partPath, bytes);
        File.Move(partPath, path, true);
    }
}
