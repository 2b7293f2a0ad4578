using System;
using System.Collections;
using System.Threading.Tasks;
using JsonFx.Json;
using UnityEngine;

/// <summary>
/// Keeps the server's tuning data (tuning.json). RemoteSaves asks for it with a save when
/// ShouldDownloadTuningData says so. The tuning callbacks reach into the slot machine, the UI and
/// the lobby, so downloaded data is handed over (set as _data, callbacks run) once the game has
/// fully loaded. Until tuning data arrives _data stays null and the game shows its waiting and
/// no-internet paths.
/// </summary>
public class TuningDataManager : MonoBehaviour
{
    const string TUNING_FILE = "tuning.json";

    public static TuningData _data;

    /// <summary>True once tuning data came from the server in this run (cleared to ask again).</summary>
    public bool _tuningDataDownloaded;

    static TuningDataManager _instance;

    public static TuningDataManager instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject go = new GameObject("_TuningDataManager");
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<TuningDataManager>();
            }
            return _instance;
        }
    }

    event Action<TuningData> _onGotTuningData;
    bool _downloading;

    void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
        }
    }

    /// <summary>Whether the next save should ask for tuning data: when forced, or none came yet.</summary>
    public static bool ShouldDownloadTuningData(bool forceGetTuningData)
    {
        return forceGetTuningData || (!instance._tuningDataDownloaded && !instance._downloading);
    }

    /// <summary>
    /// A callback is registered once however often it is added; with data already here it also
    /// runs right away.
    /// </summary>
    public void AddOnGotTuningDataCallback(Action<TuningData> cb)
    {
        _onGotTuningData -= cb;
        _onGotTuningData += cb;

        if (_data != null)
        {
            cb(_data);
        }
    }

    /// <summary>Starts a download of tuning.json unless one is already on its way.</summary>
    public void DownloadTuningData()
    {
        if (_downloading)
        {
            return;
        }

        _downloading = true;
        StartCoroutine(DownloadTuningDataCor());
    }

    IEnumerator DownloadTuningDataCor()
    {
        Task<string> request = RemoteSaves.GetText(TUNING_FILE);
        while (!request.IsCompleted)
        {
            yield return null;
        }

        if (request.Status != TaskStatus.RanToCompletion)
        {
            _downloading = false;
            FC.Debug.LogWarning("TuningDataManager: getting tuning data failed: " + RemoteSaves.ErrorOf(request));
            yield break;
        }

        TuningData data = null;
        try
        {
            data = JsonReader.Deserialize<TuningData>(request.Result);
        }
        catch (Exception e)
        {
            FC.Debug.LogError("TuningDataManager: bad tuning data from the server: " + e.Message);
        }

        if (data == null)
        {
            _downloading = false;
            yield break;
        }

        while (!Brain._fullyLoaded)
        {
            yield return null;
        }

        _downloading = false;
        _data = data;
        _tuningDataDownloaded = true;
        Brain.instance._tuningData = data;
        FC.Debug.Log("TuningDataManager: got tuning data");

        if (_onGotTuningData != null)
        {
            foreach (Action<TuningData> cb in _onGotTuningData.GetInvocationList())
            {
                try
                {
                    cb(data);
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.LogException(e);
                }
            }
        }
    }
}
