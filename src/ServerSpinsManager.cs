/*
 * Supplies slot outcomes from precomputed server spin blocks instead of local tuning. Spin data
 * arrives per theme as base64 in SpinsReceived and waits as raw bytes in _downloadedSpins until
 * LoadNextSpinsFile or LoadSpinsForBonusGame checks its checksum, parses it and moves it into a
 * ServerSpinSet cached in _loadedSpins, with _currentThemeSpins pointing at the active theme's
 * set. Init must run first to hook the data-load and slot machine load and unload events, and
 * OnSlotMachineLoad then chooses the spin source for each theme. Most accessors dereference
 * _currentThemeSpins without a null check, so they only make sense while UseServerSpins and
 * HasSpinsForTheme hold. Each load or advance ends in DownloadMoreSpins, which records a pending
 * theme request in _needSpinsThemeId when stock runs low.
 */
using FC;
using UnityEngine;
using com.dorrelix.money2;
using System.Collections.Generic;
using System.Linq;

public static class ServerSpinsManager {
  public static bool _enabled;
  /// <summary>
  /// Refill thresholds used by DownloadMoreSpins: the Dev server asks for more once 5000 or fewer
  /// spins remain, any other server once 100 or fewer remain.
  /// </summary>
  public const int MIN_SPINS_DEV = 5000;
  public const int MIN_SPINS_PROD = 100;
  public static bool _debugText;
  public enum ServerSpinsType
  {
    ServerFile, //What we use for server tuned spins.
    LocalFile, //useful for testing. Using a local file to simulate server tuned spins.
    LocalTuning //useful for testing. Use local tuning, skip server stuff
  }
  /// <summary>
  /// Set to true on every slot machine load and back to false for local tuning; UseServerSpins
  /// returns false while it is false.
  /// </summary>
  static bool _spinsForTheme;

  static ServerSpinSet _currentThemeSpins;
  /// <summary>
  /// Theme whose spins are requested; "all" until the first SpinsReceived, and null when no request
  /// is pending.
  /// </summary>
  static string _needSpinsThemeId = "all";
  /// <summary>
  /// Set when a theme runs out of spins entirely, so that SpinsReceived hides the downloading
  /// dialog and loads the new block straight away.
  /// </summary>
  static bool _waitingOnSpins = false;
  /// <summary>
  /// Raw downloaded blocks by theme id; each entry is removed as soon as it is parsed, so a present
  /// key means unparsed data is waiting.
  /// </summary>
  static Dictionary<string, byte[]> _downloadedSpins = new Dictionary<string, byte[]>();
  static Dictionary<string, ServerSpinSet> _loadedSpins = new Dictionary<string, ServerSpinSet>();

  public static void Init() {
    _enabled = GameSettings.instance._useServerSpins;
    // Subscribes to data loading, machine unloading and machine loading; the singletons must
    // already exist when this runs.
    DataPersister.instance.AddOnDataLoadedCallback(OnDataLoaded);
    SlotMachine.instance.OnUnloadUi += OnSlotMachineUnload;

    SlotMachine.instance._model.BeforeLoadingCustomMechanics += OnSlotMachineLoad;
  }

  public static void ResetNeedSpinsThemeId() {
    _needSpinsThemeId = "all";
  }

  /// <summary>
  /// Returns the spin list for a bonus game, stored in the same _loadedSpins cache by its own id.
  /// Sources are tried in order: a cached LocalFile set, a bundled resource, downloaded bytes, then
  /// any cached set; returns null if none gives bytes.
  /// </summary>
  public static List<ServerSpin> LoadSpinsForBonusGame(SlotMachineThemeConfig config, string id, int numReels) {
    byte[] bytes = null;
    ServerSpinSet existing = null;
    if (config._SpinsType == ServerSpinsType.LocalFile) {
      // A cached local set is rewound to index 0 on every call, so the bonus game replays from the
      // start.
      if (_loadedSpins.TryGetValue(id, out existing)) {
        existing.SetIndex(0);
        return existing._spins;
      }

      string filename = id + "0000-spins";
      try {
        bytes = (Resources.Load(filename) as TextAsset).bytes;
      } catch {
        bytes = null;
      }

      if (bytes != null) {
        FC.Debug.LogWarning("ServerSpinsManager.LoadSpinsForBonusGame: using local spins file! " + filename);
      }
    }

    if (bytes == null) {
      _downloadedSpins.TryGetValue(id, out bytes);
    }

    if (bytes == null && _loadedSpins.TryGetValue(id, out existing)) {
      // Without fresh bytes the cached set is returned as it is, keeping its current index.
      return existing._spins;
    }

    List<ServerSpin> spins = null;
    if (bytes != null) {
      _downloadedSpins.Remove(id);
      spins = LoadSpinsFromBytes(bytes, numReels, id);

      if (!_loadedSpins.TryGetValue(id, out existing)) {
        // New sets are always tagged ServerFile, even when the bytes came from a local resource.
        existing = new ServerSpinSet(DataPersister.instance._data, id, ServerSpinsType.ServerFile);
        _loadedSpins.Add(id, existing);
      }
      existing.SetSpins(spins);
      existing.SetIndex(0);

      return spins;
    }
    
    FC.Debug.LogError("LoadSpinsFromResources: couldn't load! " + id);
    return null;
  }

  /// <summary>
  /// Returns only the paid spins; each free spin is linked through _nextSpin onto the spin before
  /// it. For a block reading paid, free, free, paid the list holds two spins and the first chains
  /// to both free spins. Returns null if the checksum does not match.
  /// </summary>
  static List<ServerSpin> LoadSpinsFromBytes(byte[] bytes, int numReels, string id) {
    List<ServerSpin> spins = new List<ServerSpin>();
    int bytesLen = bytes.Length;
    int numFreeSpins = 0;
    int numPaidSpins = 0;
    byte[] serverChecksum = null;

    serverChecksum = ServerSpin.ExtractChecksumFromBytes(bytes, bytesLen);
    byte[] clientChecksum = ServerSpin.CreateChecksumFromBytes(bytes, bytesLen);
    if (!serverChecksum.IsSame(clientChecksum)) {
      FC.Debug.LogError("ServerSpinsManager.LoadSpinsFromBytes: checksum failed! id=" + id + ", bytes=" + bytesLen.ToString("N0") + ", server=" + serverChecksum.ToBase64() + ", client=" + clientChecksum.ToBase64());
      return null;
    }

    ServerSpin lastSpin = null;
    // The last 8 bytes are never parsed as spins; each spin advances the position by
    // ServerSpin._lastSize.
    for (int pos = 0, stopPos = bytesLen - 8; pos < stopPos; pos += ServerSpin._lastSize) {
      ServerSpin spin = new ServerSpin(bytes, pos, numReels);
      if (spin._paidSpin) {
        spins.Add(spin);
        ++numPaidSpins;
      } else {
        lastSpin._nextSpin = spin;
        ++numFreeSpins;
      }
      lastSpin = spin;
    }

    FC.Debug.Log("ServerSpinsManager.LoadSpinsFromBytes: id=" + id + ", bytes=" + bytesLen.ToString("N0") + ", free=" + numFreeSpins.ToString("N0") + ", paid=" + numPaidSpins.ToString("N0") + ", checksum=" + (serverChecksum != null ? serverChecksum.ToBase64() : string.Empty));
    return spins;
  }

  private static void OnDataLoaded(PersistedData pd) {
    if (pd.themeSpins == null) {
      // Ensures later code can read and write the per-theme spin record without a null check.
      pd.themeSpins = new Dictionary<string, int[]>();
    }
  }

  public static bool InFtueSpins {
    get {
      return UseServerSpins && _currentThemeSpins != null && _currentThemeSpins.IsFtueSpin();
    }
  }

  public static bool UseServerSpins {
    get {
      // All three conditions must hold: the setting is on, the loaded theme uses server or
      // local-file spins, and reel edit mode is off.
      if (!_enabled || !_spinsForTheme || Brain.instance._slotMachineModel._inReelEditMode == true) {
        return false; 
      }
      return true;
    }
  }

  public static bool HasSpinsForTheme {
    get {
      //lets check both. in case there is a current thi checks to see if we have any unverified spins available
      return UseServerSpins && _currentThemeSpins != null && ((_currentThemeSpins._spin != null && _currentThemeSpins._spin._nextSpin != null) || _currentThemeSpins._idx < _currentThemeSpins._cnt);
    }
  }

  public static int AvailableSpinsAmount
  {
      get { return _currentThemeSpins._cnt; }
  }

  public static ServerSpin GetCurrentSpin() {
    return _currentThemeSpins._spin;
  }

  public static ServerSpin GetLinkedNextSpin() {
    return _currentThemeSpins._spin._nextSpin;
  }

  public static bool IsPaidSpin() {
    return _currentThemeSpins._spin._paidSpin;
  }

  public static ServerSpin GetSpinAtIndex(int index) {
    return _currentThemeSpins.GetSpinAtIndex(index); 
  }

  public static ReelSpinSequence GetSpinSequence(ReelSpinList spinList) {
    if (_currentThemeSpins == null) {
      return null;
    }

    ServerSpin spin = _currentThemeSpins._spin;
    // A negative _rsmSpinIndex means the spin has no forced sequence, giving null.
    return spin._rsmSpinIndex >= 0 ? spinList._spinDoctorList[spin._rsmSpinIndex]._sequence : null;
  }

  public static int[] GetMidSpinOutcomeIndexes() {
    return _currentThemeSpins._spin._rsmMidSpinOutcomeIndexes;
  }

  public static int GetNextSetOfReelIndexes(int totalSymbolsOnReel, int reel) {
    return _currentThemeSpins._spin._reelIndexes[reel];
  }

  public static void VerifySpinWinRatio(double winRatio) {
    _currentThemeSpins._spin.VerifyWinRatio(winRatio);
  }

  /// <summary>
  /// With no bytes, reuses the cached set if it still has spins; otherwise parses the given bytes
  /// (tagged LocalFile) or the downloaded ones (ServerFile) and rewinds to index 0. On failure
  /// _currentThemeSpins is null. It always ends by checking whether more spins should be requested.
  /// </summary>
  public static void LoadNextSpinsFile(PersistedData pd, SlotMachineThemeConfig themeConfig, byte[] bytes = null) {
    bool result = false;

    if (!result && bytes == null) {
      // TryGetValue assigns null to _currentThemeSpins when the theme is missing, and keeps an
      // exhausted set in place so it can be refilled below.
      if (_loadedSpins.TryGetValue(themeConfig._id, out _currentThemeSpins)) {
        if (_currentThemeSpins.AvailableSpins() > 0) {
          result = true;
        }
      }
    }

    if (!result) {
      ServerSpinsType spinsType = (bytes == null) ? ServerSpinsType.ServerFile : ServerSpinsType.LocalFile;
      if (bytes != null || _downloadedSpins.TryGetValue(themeConfig._id, out bytes)) {
        _downloadedSpins.Remove(themeConfig._id);
        List<ServerSpin> spins = LoadSpinsFromBytes(bytes, themeConfig._reelsConfig._NumReels, themeConfig._id);
        if (spins != null) {
          if (!_loadedSpins.TryGetValue(themeConfig._id, out _currentThemeSpins)) {
            _currentThemeSpins = new ServerSpinSet(pd, themeConfig._id, spinsType);
            _loadedSpins.Add(themeConfig._id, _currentThemeSpins);
          }
          _currentThemeSpins.SetSpins(spins);
          _currentThemeSpins.SetIndex(0);
          result = true;
        }
      }
    }

    if (!result) {
      _currentThemeSpins = null;
      FC.Debug.Log("ServerSpinsManager.LoadNextSpinsFile: failed to load spins!");
    } else {
      FC.Debug.Log("ServerSpinsManager.LoadNextSpinsFile: loaded spins. spinsInTheme=" + _currentThemeSpins._themeSpin[0].ToString("N0") + ", idx=" + _currentThemeSpins._idx + ", totalSpins=" + _currentThemeSpins._cnt + ", availableSpins=" + _currentThemeSpins.AvailableSpins());
    }

    DownloadMoreSpins(themeConfig._id);
  }

  public static void OnSlotMachineLoad(SlotMachineThemeConfig themeConfig) {
    // Set first so that UseServerSpins can be true while the spin source is chosen.
    _spinsForTheme = true;
    _currentThemeSpins = null;

    ServerSpinsType type = themeConfig._SpinsType;
    if (UseServerSpins && type == ServerSpinsType.ServerFile) {
      LoadNextSpinsFile(DataPersister.instance._data, themeConfig);

      if (_currentThemeSpins == null) {
        FC.Debug.Log("ServerSpinsManager.OnSlotMachineLoad: " + themeConfig._id + ", failed to load server spins");
      }
    }
    else if (UseServerSpins && type == ServerSpinsType.LocalFile) {
      //some code to load a local file

      string filename = themeConfig._id + "0000-spins";
      FC.Debug.LogWarning("ServerSpinsManager.OnSlotMachineLoad: using local spins file! " + filename);
      byte[] bytes = (Resources.Load(filename) as TextAsset).bytes;
      LoadNextSpinsFile(DataPersister.instance._data, themeConfig, bytes);

      if (_currentThemeSpins == null) {
        FC.Debug.Log("ServerSpinsManager.OnSlotMachineLoad: " + themeConfig._id + ", failed to load server spins");
      }
    }
    else {
      _spinsForTheme = false;
      FC.Debug.LogWarning("ServerSpinsManager.OnSlotMachineLoad: using local tuning!");
    }
  }

  public static ServerSpinSet LoadNextSpinsFile() {
    LoadNextSpinsFile(DataPersister.instance._data, SlotMachine.instance._themeConfig);

    return _currentThemeSpins;
  }

  public static void GetNextSpin() {
    // Advancing and then checking stock keeps the request state current after every spin.
    if (UseServerSpins) {
      _currentThemeSpins.NextSpin(false);
      DownloadMoreSpins(SlotMachine.instance._themeId);
    }
  }

  /// <summary>
  /// Returns true without moving anything when server spins are off; otherwise false if spins run
  /// out before or after the advance.
  /// </summary>
  public static bool NextPaidSpinForForcedWin() {
    if (UseServerSpins) {
      if (!HasSpinsForTheme) {
        FC.Debug.Log("ServerSpinsManager.NextPaidSpinForForcedWin: out of spins before! " + _currentThemeSpins);
        return false;
      }
      _currentThemeSpins.NextSpin(true);

      if (!HasSpinsForTheme) {
        FC.Debug.Log("ServerSpinsManager.NextPaidSpinForForcedWin: out of spins after! " + _currentThemeSpins);
        return false;
      }
    }
    FC.Debug.Log("ServerSpinsManager.NextPaidSpinForForcedWin: success! " + _currentThemeSpins);
    return true;
  }
  
  public static void ReplayLastSpin(int idx = -1) {
    if (idx == -1) {
      // Default -1 rewinds the set to the current spin's own _idx.
      idx = _currentThemeSpins._spin._idx;
    }
    _currentThemeSpins.SetIndex(idx);

    if (!SlotMachine.instance._simulatorSkipLogs) {
      FC.Debug.Log("ServerSpinsManager.ReplayLastSpin: idx=" + _currentThemeSpins._idx);
    }
  }

  /// <summary>
  /// Reloads a block once the current one is used up and then reports whether spins exist; always
  /// true when server spins are off.
  /// </summary>
  public static bool HasMoreSpins() {
    if (UseServerSpins) {
      if (!HasSpinsForTheme) {  // check if we have any spins avaialble
        FC.Debug.Log("ServerSpinsManager.HasMoreSpins: no more spins in block, loading next one");
        LoadNextSpinsFile();  //load next spins
      }

      return HasSpinsForTheme;  // related to hasSpinsForTheme
    }

    return true;
  }

  static void OnSlotMachineUnload(UiManagerSlotMachine ui) {
    // Dropping the flag stops a later SpinsReceived from hiding the dialog and reloading for a
    // machine that is gone.
    _waitingOnSpins = false;
  }

  public static int GetCurrentSpinIdx() {
	  return _currentThemeSpins._spin._idx;
  }

  public static string GetCurrentSpinIdxDescription() {
    if (UseServerSpins) {
      return _currentThemeSpins.ToString();
    }

    return null;
  }

  public static void SetIndex(int index) {
    if (UseServerSpins) {
      int previousIndex = _currentThemeSpins._idx;
      _currentThemeSpins.SetIndex(index);
      // An index that leaves no playable spin is undone by restoring the previous index.
      if (!HasSpinsForTheme) {
        FC.Debug.LogError("Invalid index! We have " + _currentThemeSpins._spins.Count + " for this theme. Reverting to old position.");
        _currentThemeSpins.SetIndex(previousIndex);
      }
      FC.Debug.Log("ServerSpinsManager.SetIndex: index=" + index + ", spin=" + _currentThemeSpins._spin);
    }
  }

  /// <summary>
  /// Requests a refill when the theme's available spins are at or below the threshold, skipping
  /// themes whose bytes are already downloaded. For example, on a non-Dev server 80 spins left sets
  /// the request, and 0 also marks waiting. A repeat request only saves data again, unless a remote
  /// save is running.
  /// </summary>
  static void DownloadMoreSpins(string themeId) {
    int count = _currentThemeSpins == null ? 0 : _currentThemeSpins.AvailableSpins();
    if (_needSpinsThemeId.IsNotEmpty() && themeId.IsNotEmpty() && _needSpinsThemeId == themeId) {
      FC.Debug.Log("ServerSpinsManager.DownloadMoreSpins: already requested new spins! " + _needSpinsThemeId);
      if (!RemoteSaves.instance._saving) {
        DataPersister.instance.SaveData();
      }
      if (count == 0) {
        _waitingOnSpins = true;
      }
      return;
    }

    int minCount = RemoteSaves._server == RemoteSaves.ServerType.Dev ? MIN_SPINS_DEV : MIN_SPINS_PROD;
    if (count <= minCount) {
      if (_downloadedSpins.ContainsKey(themeId)) {
        return;
      }
      _needSpinsThemeId = themeId;
      if (count == 0) {
        _waitingOnSpins = true;
        FC.Debug.Log("ServerSpinsManager.DownloadMoreSpins: no spins available, downloading more now! " + _needSpinsThemeId);
      } else {
        FC.Debug.Log("ServerSpinsManager.DownloadMoreSpins: minimum spins available ("+ count + "), downloading more now! " + _needSpinsThemeId);
      }
      DataPersister.instance.SaveData();
    } else {
      // Stock above the threshold clears any pending request and the waiting flag.
      _needSpinsThemeId = null;
      _waitingOnSpins = false;
    }
  }

  static internal string RequestedThemeSpins() {
    return _needSpinsThemeId;
  }

  static internal void OnNewThemeUnlocked(string themeId) {
    // A pending "all" request is never narrowed to a single theme.
    if (_needSpinsThemeId.IsEmpty() || _needSpinsThemeId != "all") {
      if (!_downloadedSpins.ContainsKey(themeId)) {
        _needSpinsThemeId = themeId;
      }
    }
  }

  static internal void SpinsReceived(Dictionary<string, string> spins) {
    // Any response clears "all", so it is only requested once.
    if (_needSpinsThemeId == "all") {
      _needSpinsThemeId = null; //set it to something regardless to indicate we havc fetched spins for all themes
    }

    foreach (KeyValuePair<string, string> item in spins) {
      string themeId = item.Key;
      byte[] bytes = item.Value.Base64DecodeIntoBytes();
      _downloadedSpins[themeId] = bytes;
      if (themeId == _needSpinsThemeId) {
        _needSpinsThemeId = null;
      }
      FC.Debug.Log("ServerSpinsManager.SpinsReceived: " + themeId + ", bytes=" + bytes.Length);
    }

    if (_waitingOnSpins) {
      _waitingOnSpins = false;
      DownloadingAndErrorDialog dad = DownloadingAndErrorDialog.GetInstance(DownloadingAndErrorDialog.DialogState.DownloadingTuningData);
      if (dad != null) {
        dad.HideImmediately();
      }
      LoadNextSpinsFile(DataPersister.instance._data, SlotMachine.instance._themeConfig);
    }
  }

  public static int[] GetCurrentThemeSpins() {
    if (_currentThemeSpins == null) {
      // With no loaded set, returns a two-element array of zeros.
      return new int[2];
    }
    return _currentThemeSpins._themeSpin;
  }

  public static string GetCurrentSpinReelIndexes() {
    if (_currentThemeSpins == null || _currentThemeSpins._spin == null) {
      return string.Empty;
    }
    
    byte[] reels = _currentThemeSpins._spin._reelIndexes;
    if (reels == null) {
      return string.Empty;
    }

    int len = reels.Length;
    string[] nums = new string[len];
    for (int q = 0; q < len; ++q) {
      nums[q] = reels[q].ToString();
    }
    // Reel indexes 3, 17 and 0 give "3-17-0".
    return string.Join("-", nums);
  }

  public static void AddDebugSpin(ServerSpin spin) {
    _currentThemeSpins.AddDebugSpin(spin);
  }
}
