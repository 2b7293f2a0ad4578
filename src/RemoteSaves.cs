using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using JsonFx.Json;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// The game's client of its server. Saves are uploaded to saves/&lt;guid&gt;; each save also asks
/// for tuning data, promos and spins when they are wanted. Errors, log dumps and daily-active
/// reports are posted as well. Requests run asynchronously and their answers are handed back on
/// the game loop by this object's coroutines, so no frame waits on the network.
/// The server's base url comes from the setting GAME_SERVER_URL.
/// </summary>
public class RemoteSaves : MonoBehaviour
{
    public enum ServerType
    {
        Prod = 0,
        Dev = 1,
    }

    public enum LogDumpType
    {
        GenericError,
        StartupCrash,
    }

    public enum RegisterSocialNetworkResponse
    {
        ErrorOccurred,
        FoundExistingGuid,
        RegisteredGuid,
    }

    const string DEFAULT_SERVER_URL = "http://127.0.0.1:5080";
    const string PROMOS_FILE = "promos.json";
    const string ALL_THEMES = "all";

    static RemoteSaves _instance;

    /// <summary>
    /// Made on first use on an object that survives scene loads, as DataPersister needs it before
    /// any scene object could hold it.
    /// </summary>
    public static RemoteSaves instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject go = new GameObject("_RemoteSaves");
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<RemoteSaves>();
            }
            return _instance;
        }
    }

    public static ServerType _server = ServerType.Prod;

    /// <summary>
    /// True while the first save upload of this run is on its way; DataPersister.SaveData waits
    /// for it.
    /// </summary>
    public static bool _firstSave;
    static bool _firstSaveSent;

    /// <summary>True while a save upload is on its way.</summary>
    public bool _saving;
    public float _nextGiftCheckTime;

    int _savesInFlight;
    string _newGuid;
    bool _gettingPromos;
    bool _gettingSpins;
    DateTime _lastDauDate = DateTime.MinValue;

    void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
        }
    }

    #region Server access
    /// <summary>The server's base url: the setting GAME_SERVER_URL, else the local default.</summary>
    public static string ServerUrl
    {
        get
        {
            string url = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
            if (string.IsNullOrEmpty(url))
            {
                url = DEFAULT_SERVER_URL;
            }
            return url.TrimEnd('/');
        }
    }

    static string Url(string path)
    {
        string[] parts = path.Split('/');
        for (int i = 0; i < parts.Length; i++)
        {
            parts[i] = Uri.EscapeDataString(parts[i]);
        }
        return ServerUrl + "/" + string.Join("/", parts);
    }

    /// <summary>GET of a path on the server; fails on a missing file or no server.</summary>
    public static Task<byte[]> GetBytes(string path)
    {
        return Send(UnityWebRequest.Get(Url(path)), request => request.downloadHandler.data);
    }

    public static Task<string> GetText(string path)
    {
        return Send(UnityWebRequest.Get(Url(path)), request => request.downloadHandler.text);
    }

    /// <summary>POST of a text body to a path on the server; the answer's text.</summary>
    public static Task<string> Post(string path, string body)
    {
        return Send(UnityWebRequest.Post(Url(path), body, "application/json"), request => request.downloadHandler.text);
    }

    /// <summary>
    /// Sends the request; the task ends on the game loop when the request has ended, with the
    /// answer, or failing with the HTTP status.
    /// </summary>
    static Task<T> Send<T>(UnityWebRequest request, Func<UnityWebRequest, T> answer)
    {
        TaskCompletionSource<T> done = new TaskCompletionSource<T>();
        request.SendWebRequest().completed += operation =>
        {
            if (request.result == UnityWebRequest.Result.Success)
            {
                done.SetResult(answer(request));
            }
            else
            {
                HttpStatusCode? status = request.responseCode > 0 ? (HttpStatusCode)request.responseCode : (HttpStatusCode?)null;
                done.SetException(new HttpRequestException(request.error, null, status));
            }
            request.Dispose();
        };
        return done.Task;
    }

    /// <summary>Why a request failed, for the log.</summary>
    public static string ErrorOf(Task task)
    {
        if (task.Exception != null)
        {
            return task.Exception.GetBaseException().Message;
        }
        return task.Status.ToString();
    }

    static bool IsNotFound(Task task)
    {
        HttpRequestException e = task.Exception != null ? task.Exception.GetBaseException() as HttpRequestException : null;
        return e != null && e.StatusCode == HttpStatusCode.NotFound;
    }

    static string CurrentGuid()
    {
        if (DataPersister.instance == null || DataPersister.instance._data == null)
        {
            return string.Empty;
        }
        return DataPersister.instance._data.guid ?? string.Empty;
    }

    /// <summary>Posts a record to a server log; failures are only logged.</summary>
    void PostRecord(string path, Dictionary<string, object> record)
    {
        StartCoroutine(PostRecordCor(path, JsonWriter.Serialize(record)));
    }

    IEnumerator PostRecordCor(string path, string body)
    {
        Task<string> upload = Post(path, body);
        while (!upload.IsCompleted)
        {
            yield return null;
        }

        if (upload.Status != TaskStatus.RanToCompletion)
        {
            FC.Debug.LogWarning("RemoteSaves: upload to " + path + " failed: " + ErrorOf(upload));
        }
    }
    #endregion

    #region Saves
    public void SetServerType(ServerType serverType)
    {
        _server = serverType;
        FC.Debug.Log("RemoteSaves.SetServerType: " + _server + " at " + ServerUrl);
    }

    /// <summary>
    /// Uploads the save (checksum then json, as in the save files) to saves/&lt;guid&gt;. A save
    /// with no guid yet gets one here, kept once the server has taken the upload. With the save
    /// go the requests for tuning data (when asked), promos (when PromoManager wants them) and
    /// spins (when ServerSpinsManager wants them).
    /// </summary>
    public void Save(string json, int rid, string hash, bool forceGetTuningData)
    {
        string guid = CurrentGuid();
        bool newGuid = guid.Length == 0;
        if (newGuid)
        {
            if (_newGuid == null)
            {
                _newGuid = Guid.NewGuid().ToString();
            }
            guid = _newGuid;
        }

        if (!_firstSaveSent)
        {
            _firstSaveSent = true;
            _firstSave = true;
        }

        _savesInFlight++;
        _saving = true;
        StartCoroutine(SaveCor(Post("saves/" + guid, hash + json), guid, rid, newGuid));

        if (forceGetTuningData)
        {
            TuningDataManager.instance.DownloadTuningData();
        }

        if (!_gettingPromos && PromoManager.ShouldGetPromosWithSave())
        {
            StartCoroutine(GetPromosCor());
        }

        string spinsThemeId = ServerSpinsManager.RequestedThemeSpins();
        if (!_gettingSpins && !string.IsNullOrEmpty(spinsThemeId))
        {
            StartCoroutine(GetSpinsCor(spinsThemeId));
        }
    }

    IEnumerator SaveCor(Task<string> upload, string guid, int rid, bool newGuid)
    {
        while (!upload.IsCompleted)
        {
            yield return null;
        }

        _savesInFlight--;
        _saving = _savesInFlight > 0;
        _firstSave = false;

        if (upload.Status != TaskStatus.RanToCompletion)
        {
            FC.Debug.LogWarning("RemoteSaves.Save: upload failed (rid " + rid + "): " + ErrorOf(upload));
            yield break;
        }

        FC.Debug.Log("RemoteSaves.Save: uploaded save " + guid + " (rid " + rid + ")");

        if (newGuid && DataPersister.instance != null && DataPersister.instance._data != null && CurrentGuid().Length == 0)
        {
            DataPersister.instance._data.guid = guid;
            _newGuid = null;
            FC.Debug.Log("RemoteSaves.Save: the server took the first save, guid " + guid);
        }
    }

    IEnumerator GetPromosCor()
    {
        _gettingPromos = true;
        Task<string> request = GetText(PROMOS_FILE);
        while (!request.IsCompleted)
        {
            yield return null;
        }
        _gettingPromos = false;

        if (request.Status != TaskStatus.RanToCompletion)
        {
            FC.Debug.LogWarning("RemoteSaves: getting promos failed: " + ErrorOf(request));
            yield break;
        }

        PromoResponse promos = null;
        try
        {
            promos = JsonReader.Deserialize<PromoResponse>(request.Result);
        }
        catch (Exception e)
        {
            FC.Debug.LogError("RemoteSaves: bad promos from the server: " + e.Message);
        }

        if (promos != null && Brain.instance != null)
        {
            Brain.instance.RunSetPromoWaitForBilling(promos);
        }
    }

    /// <summary>
    /// Gets spins/&lt;theme&gt;.bytes for the theme ServerSpinsManager asks for ("all": every lobby
    /// theme) and hands them over base64 encoded. A theme the server has no spins for is left out;
    /// with no server nothing is handed over, so the request stays open for the next save.
    /// </summary>
    IEnumerator GetSpinsCor(string requestedThemeId)
    {
        _gettingSpins = true;
        List<string> themeIds = new List<string>();
        if (requestedThemeId == ALL_THEMES)
        {
            foreach (SlotMachineLobbyConfig theme in GameSettings.instance.LobbyThemes)
            {
                themeIds.Add(theme._id);
            }
        }
        else
        {
            themeIds.Add(requestedThemeId);
        }

        Dictionary<string, Task<byte[]>> requests = new Dictionary<string, Task<byte[]>>();
        foreach (string themeId in themeIds)
        {
            requests[themeId] = GetBytes("spins/" + themeId + ".bytes");
        }

        foreach (Task<byte[]> request in requests.Values)
        {
            while (!request.IsCompleted)
            {
                yield return null;
            }
        }
        _gettingSpins = false;

        bool answered = false;
        Dictionary<string, string> spins = new Dictionary<string, string>();
        foreach (KeyValuePair<string, Task<byte[]>> request in requests)
        {
            if (request.Value.Status == TaskStatus.RanToCompletion)
            {
                answered = true;
                spins[request.Key] = Convert.ToBase64String(request.Value.Result);
            }
            else if (IsNotFound(request.Value))
            {
                answered = true;
            }
            else
            {
                FC.Debug.LogWarning("RemoteSaves: getting spins for " + request.Key + " failed: " + ErrorOf(request.Value));
            }
        }

        if (answered)
        {
            ServerSpinsManager.SpinsReceived(spins);
        }
    }
    #endregion

    #region Reports
    /// <summary>Posts an error report to the server's errors log.</summary>
    public void UploadUserError(string errorType, string message, bool isFatal)
    {
        FC.Debug.Log("RemoteSaves.UploadUserError: " + errorType + ": " + message);
        PostRecord("errors", new Dictionary<string, object>
        {
            { "guid", CurrentGuid() },
            { "type", errorType },
            { "message", message },
            { "fatal", isFatal },
            { "time", DateTime.UtcNow.ToString("o") },
        });
    }

    /// <summary>Posts a log dump to the server's log for its type (logdumps/&lt;type&gt;).</summary>
    public void UploadLogDump(string log, LogDumpType logDumpType)
    {
        PostRecord("logdumps/" + logDumpType, new Dictionary<string, object>
        {
            { "guid", CurrentGuid() },
            { "time", DateTime.UtcNow.ToString("o") },
            { "log", log },
        });
    }

    /// <summary>
    /// Reports the player as active once per server day; a save with no guid yet is not reported.
    /// </summary>
    public void ReportDau()
    {
        string guid = CurrentGuid();
        if (guid.Length == 0)
        {
            return;
        }

        DateTime now = ServerTimeManager.instance != null ? ServerTimeManager.instance.GetServerTimeUtcNow() : DateTime.UtcNow;
        if (now.Date == _lastDauDate)
        {
            return;
        }

        _lastDauDate = now.Date;
        PostRecord("dau", new Dictionary<string, object>
        {
            { "guid", guid },
            { "date", now.ToString("yyyy-MM-dd") },
        });
    }

    /// <summary>Asks the server for its time; cb gets whether it answered.</summary>
    public void CheckConnection(Action<bool> cb = null)
    {
        StartCoroutine(CheckConnectionCor(cb));
    }

    IEnumerator CheckConnectionCor(Action<bool> cb)
    {
        Task<string> ping = GetText("time");
        while (!ping.IsCompleted)
        {
            yield return null;
        }

        bool connected = ping.Status == TaskStatus.RanToCompletion;
        FC.Debug.Log("RemoteSaves.CheckConnection: " + (connected ? "connected" : "no connection: " + ErrorOf(ping)));

        if (cb != null)
        {
            cb(connected);
        }
    }

    /// <summary>
    /// Registers this save's guid for a social network id. The server keeps the guid that first
    /// registered the id; when that is another guid, its save is downloaded and replaces this one.
    /// </summary>
    public void RegisterSocialNetworkId(string socialNetworkId, SocialNetworkType socialNetworkType, Action<RegisterSocialNetworkResponse> cb)
    {
        StartCoroutine(RegisterSocialNetworkIdCor(socialNetworkId, socialNetworkType, cb));
    }

    IEnumerator RegisterSocialNetworkIdCor(string socialNetworkId, SocialNetworkType socialNetworkType, Action<RegisterSocialNetworkResponse> cb)
    {
        string guid = CurrentGuid();
        Task<string> register = Post("social/" + socialNetworkType + "/" + socialNetworkId, guid);
        while (!register.IsCompleted)
        {
            yield return null;
        }

        if (register.Status != TaskStatus.RanToCompletion)
        {
            FC.Debug.LogWarning("RemoteSaves.RegisterSocialNetworkId: " + ErrorOf(register));
            cb(RegisterSocialNetworkResponse.ErrorOccurred);
            yield break;
        }

        string registeredGuid = register.Result.Trim();
        if (registeredGuid == guid)
        {
            cb(RegisterSocialNetworkResponse.RegisteredGuid);
            yield break;
        }

        FC.Debug.Log("RemoteSaves.RegisterSocialNetworkId: " + socialNetworkId + " belongs to guid " + registeredGuid + ", getting its save");
        Task<string> download = GetText("saves/" + registeredGuid);
        while (!download.IsCompleted)
        {
            yield return null;
        }

        if (download.Status != TaskStatus.RanToCompletion)
        {
            FC.Debug.LogWarning("RemoteSaves.RegisterSocialNetworkId: getting the save failed: " + ErrorOf(download));
            cb(RegisterSocialNetworkResponse.ErrorOccurred);
            yield break;
        }

        yield return StartCoroutine(DataPersister.instance.ReplaceDataWithDownloadedSave(download.Result, registeredGuid, 0));
        cb(RegisterSocialNetworkResponse.FoundExistingGuid);
    }

    public void UploadUserTrackingData()
    {
        throw new NotImplementedException();
    }
    #endregion

    #region Purchases
    /// <summary>
    /// Sends a purchase's receipt (the store's signed JSON and signature) to the server, which
    /// answers whether it is genuine; the check's Success or Error runs with the answer. No answer
    /// counts as not verified.
    /// </summary>
    public void VerifyReceipt(IapSignatureCheck check)
    {
        Dictionary<string, object> receipt = new Dictionary<string, object>
        {
            { "guid", CurrentGuid() },
            { "sku", check.sku },
            { "orderId", check.orderId },
            { "token", check.token },
            { "json", check.json },
            { "signature", check.signature },
        };
        StartCoroutine(VerifyReceiptCor(check, Post("verify", JsonWriter.Serialize(receipt))));
    }

    IEnumerator VerifyReceiptCor(IapSignatureCheck check, Task<string> request)
    {
        while (!request.IsCompleted)
        {
            yield return null;
        }

        if (request.Status != TaskStatus.RanToCompletion)
        {
            check.Error("no answer: " + ErrorOf(request));
            yield break;
        }

        Dictionary<string, object> answer = null;
        try
        {
            answer = JsonReader.Deserialize<Dictionary<string, object>>(request.Result);
        }
        catch (Exception e)
        {
            FC.Debug.LogWarning("RemoteSaves.VerifyReceipt: bad answer: " + e.Message);
        }

        object valid;
        if (answer != null && answer.TryGetValue("valid", out valid) && valid is bool && (bool)valid)
        {
            check.Success();
        }
        else
        {
            check.Error("receipt not valid");
        }
    }
    #endregion
}
