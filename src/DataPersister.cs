/*
 * Loads, saves and replaces the player's persisted game state. Start reads a plain JSON log file,
 * then the data file it names. If that fails, it scans a ring of five numbered data files and
 * keeps the one with the most actions, or creates fresh data. OnDataLoaded then repairs null
 * collections, migrates old fields, notifies subscribers and enables saving. WriteData and
 * SaveToServer rotate writes across the ring, prefix each file with a validating hash and throttle
 * uploads. ReplaceDataWithDownloadedSave swaps in a cloud save and falls back to the current state
 * if the download fails.
 */
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ZENLANIX;
using JsonFx.Json;
using DG.Tweening;
using CodeStage.AntiCheat.ObscuredTypes;

public class DataPersister
{

	private const float SAVE_FREQUENCY = 30f; // minimum seconds between server saves unless forced
	/// <summary>
	/// Stamped into the log on every successful load and on new logs; TryLoadingDataFile uses the
	/// log's version to decide whether a data file carries a checksum prefix.
	/// </summary>
	private const int CURRENT_DATA_SAVE_VERSION = 122;
	/// <summary>
	/// Size of the save ring: WriteData picks the slot as numActions modulo this, and Start,
	/// CopySaves and DeleteSaveFiles walk slots 0 to 4.
	/// </summary>
	private const int NUM_SAVE_FILES = 5;
	
	/// <summary>
	/// Data JSON without its checksum prefix; filled by CreateJsonData when saving and by
	/// TryLoadingDataFile when loading, and reused by ReplaceDataWithDownloadedSave as the fallback
	/// copy.
	/// </summary>
	private string					_json;
	public static bool 				_isAdmin = false;
	public static int 				_clientGameVersionOverride = 0;
	/// <summary>
	/// Matched against the Facebook user id, both in the _FacebookUserId setter and in
	/// OnDataLoaded.
	/// </summary>
	public static HashSet<string>	_adminSnIds = new HashSet<string>
	{
		"10000000000000001",
		"10000000000000002",
	};
	
	/// <summary>
	/// Matched against HelperMethods.DeviceId in OnDataLoaded to set _isAdmin.
	/// </summary>
	public static HashSet<string>	_adminDeviceIds = new HashSet<string>
	{
		"i-13575D5C-3F82-49C1-ACB2-AA7D4451EC82",
		"i-656A7AE7-34F7-4626-96D9-ABBFB03C29AB",
		"i-86BFE06B-C205-4A16-B6C2-27B4E13654D8",
	 	"i-8E637555-ECA7-497A-B85C-5B95D8CEBE43",
		"i-FF51EF8A-EFB8-48BC-B0D4-BBD3F3366089",
		"a-1382fa5ee4cf303cec88093ae38163ea",
		"a-3780a1cd2efdc7c49b02db09cb1ba238",
		"a-a1653426987a4b4359a966b09d4893c6",
		"i-BA908D27-D378-46AD-BB98-5A37B8566C39",
 	    "i-2BB48EBC-FE8D-403F-80AE-5F7624BAAD40",
 	    "i-FA1563D9-0C6C-4A15-88D7-467CC2EDBBF6",
		"i-BB3A0F86-4F41-46D7-8058-16671EEDB2B8",
		"i-EF25DC7D-E906-4F37-B53C-7750ABD7558C",
		"a-3d64fcebbd082fbf3004474212748fe2",
		"a-2480bd1b53e0c3dba56bb033c556a83b",
		"a-614b9131c780960d27fc6e488d6c32b4",
		"i-20CB5750-6269-4B4F-9F27-3955986E01BC",
		"i-D43FA0C8-41DC-471C-9312-F718118324F2",
		"a-77a63f2d54fb0ae5c30d580eb43fec72",
		"i-0039D501-9B04-47C1-8F9D-233CEF37307B",
		"a-41487bc2a38c9c2fcb4f08c1bae133e9",
		"i-4116DA10-BB45-4A33-ABE1-CE4DE1DA08EA",
		"i-67E09F89-04AB-480A-9959-1159D21D9AD4",
		"i-CB6390C5-3FEF-4EB3-81A5-CB5FAD733F7A",
		"i-7B70A23B-A9A2-4D38-8E57-269C65E274CE",
		"i-9E2A8403-A08C-431E-AE1B-11977BBE0326",
		"a-976c3b7b7d5488b65091755580b1d4dd",
		"i-2DD22A06-B31C-4441-BCF7-9A692D0C6DB3",
		"i-0167E98E-83CB-4D01-A6B5-C067056D99D4",
		"i-157D57A3-0BDC-4E0D-9346-5443D31EF99B",
		"i-AC1DF3CB-0DF5-46FE-9C65-A8121E268397",
		"a-a14d153b41a04381f757f9982b4b3133",
		"i-7B17ED9C-A496-44A0-8A89-1C0AC8ACD0E2",
		"i-0D81B4BF-1763-452A-8D9E-08A4EA069E5E",
		"i-A5286B37-EFAF-49BF-B86E-F8BB16A4C932",
		"i-8A5F39F1-4E05-4F18-97E3-1C128890FEC0",
		"i-DEA257C9-C9E3-42AD-A227-4BCB503B742B",
		"i-E3596A83-85AA-4F84-B387-E1994A875A98",
		"a-c03201dbcb5cd84346cc82763d517553",
		"a-5fd7fc2c164365fc12d26d89ee3142f1afe6225d",
		"a-12f53c3cf9a365de9a5e276167cbd5e4",
		"a-6596cb9a0a7b675b45f412e90bb586f1",

 	    "i-89D9CEC4-B71B-461E-AD59-BD31529E4590",
 	    "i-9329E23C-9C1F-4C02-984F-8819122600D4",
 	    "a-3b8571817401b5492326ebfe262e533d",
 	    "a-eaff1714d3109e2e77fe1b2160e9e355",
		"a-c1f6a41a73a1548c9c32a6bd18e8ef7b",
		"a-afe9ded5363c60184cf324bf645de0a4",
		"a-3c00f7a65d3ce02f5cb6952d8f8dbb9a",
		"i-9AA8513A-047A-475A-B10B-1398F98F0A3E",
		"a-63118b797f32e23ae06625d86075671b",
		"i-495CD26C-D5C5-427B-854B-4D4CF75C66AA",
 	  	"i-57489E9D-0509-47B8-BCAB-DF995543CD72",
		"i-A4D45637-A201-4771-B48D-E418A3348038",
		
	};

	public PersistedData _data;
	public PersistedDataLog _log;

	/// <summary>
	/// Set only at the very end of OnDataLoaded; WriteData refuses to run until it is true, and
	/// AddOnDataLoadedCallback uses it to decide whether to call back at once.
	/// </summary>
	public bool _loadedData = false;
	/// <summary>
	/// Fired by OnDataLoaded after the data has been repaired and migrated, so it runs again on
	/// every cloud replacement, not just at startup.
	/// </summary>
	private event Action<PersistedData> _onDataLoaded;

	public static bool IsAdmin
	{
		get
		{
			// Both the options switch and the stored flag must be true; the setter only changes
			// the stored flag.
			return OptionsScreen._allowAdmin && _isAdmin;
		}
		set
		{
			_isAdmin = value;
		}
	}

	// Facebook Information relevant to us and set here
	public string _FirstName
	{
		get
		{
			// Returns null rather than an empty string when the log is missing or holds no name.
			if (_log != null &&
			    !string.IsNullOrEmpty(_log.firstName))
			{
				return _log.firstName;
			}

			return null;
		}
	}

	public string _FacebookUserId
	{
		get
		{
			return _data.fbUserId;
		}
		set
		{
			ZENLANIX.Debug.Log("Facebook: setting fb user id to " + (value ?? "null"));
			
			// Only a non-empty id clears the reconnect timer and can grant admin. An empty or null
			// id is still stored, but nothing is tracked or registered for it.
			if ( value.IsNotEmpty() )
			{
				_log.fbConxNextTime = DateTime.MinValue;
			
				if ( _adminSnIds.Contains(value) )
					_isAdmin = true;
			}
			
			_data.fbUserId = value;
			
			if ( value.IsNotEmpty() )
			{
				TrackingEngine.UploadEvent(new TrackingEvent(TrackingEventCategory.channel) {sub1=TrackingEventSub1.fb_connect, cnt=1},true);
				// Registration is asynchronous; its outcome arrives in
				// RegisterSocialNetworkIdCallback.
				RemoteSaves.instance.RegisterSocialNetworkId(_data.fbUserId, SocialNetworkType.Facebook, RegisterSocialNetworkIdCallback);
			}
		}
	}

	/// <summary>
	/// Only a freshly registered guid grants the connect reward; an existing guid is accepted
	/// silently and an error is only logged.
	/// </summary>
	private void RegisterSocialNetworkIdCallback(RemoteSaves.RegisterSocialNetworkResponse response)
	{
		if (response == RemoteSaves.RegisterSocialNetworkResponse.ErrorOccurred)
		{
			ZENLANIX.Debug.LogError("OnFbConnected: error");
		}
		else if (response == RemoteSaves.RegisterSocialNetworkResponse.FoundExistingGuid)
		{
		}
		else if (response == RemoteSaves.RegisterSocialNetworkResponse.RegisteredGuid)
		{
			ZENLANIX.Debug.Log("OnFbConnected: registered our current guid");
         	
         	SocialNetworkFacebook.GiveConnectReward();
		}
	}

	public void AddOnDataLoadedCallback(Action<PersistedData> cb)
	{
		// Removing before adding keeps a callback from being registered twice when a caller
		// subscribes repeatedly.
		_onDataLoaded -= cb;
		_onDataLoaded += cb;
		
		// Late subscribers get the current data immediately, because OnDataLoaded has already
		// fired.
		if (_loadedData)
			cb(_data);
	}

	public void RemoveOnDataLoadedCallback(Action<PersistedData> cb)
	{
		_onDataLoaded -= cb;
	}

	public static DataPersister	instance;

	public DataPersister() : base()
	{
		instance = this;
	}

	/// <summary>
	/// Startup load sequence; ends with OnDataLoaded(true), so data is always set, loaded, new or
	/// recovered, and an initial save is made.
	/// </summary>
	public void Start()
	{
		bool success = false;
		string errMsg;
		string crashLog = null;
		int memWarnings = 0;
		
		success = TryLoadingLogFile(out errMsg);
		
		// When the log cannot be read, the Android save-location fix is tried and the log is read
		// again only if the fix reports that it did something.
		if (!success && AndroidSaveLocationFix.Fix())
			success = TryLoadingLogFile(out errMsg);
		
		bool checksumValidation = true;
		
		if (success)
		{
			// Memory warnings and the crash flag describe the previous run. They are reported
			// before the data file is read and the warning count is reset here.
			memWarnings = _log.memoryWarnings;

			if (memWarnings > 0)
			{
				ZENLANIX.Debug.Log("Startup: detected memory warnings in last run: " + _log.memoryWarnings);
				
				TrackingEngine.UploadEvent(new TrackingEvent(TrackingEventCategory.debug, TrackingEventType.client_perf) {
					sub1 = TrackingEventSub1.memory_warning_startup, cnt = memWarnings, txt_val = Brain.instance.GetMemoryDebugMessage()
				}, true);
				
				_log.memoryWarnings = 0;
			}
			
			// _crashed is set to true by OnDataLoaded on every load, so finding it still set means
			// the previous session ended without clearing it.
			if (_log != null && _log._crashed)
			{
				_log.crashes++;
				
				ZENLANIX.Debug.Log("Startup: detected crash in last run");
				
				TrackingEngine.UploadEvent(new TrackingEvent(TrackingEventCategory.debug, TrackingEventType.client_perf) {
					sub1 = TrackingEventSub1.app_crash, cnt = memWarnings
				}, true);
				
				crashLog = ZENLANIX.Debug.GetLastLog();
			}
			
			ToolTipShowDataManager.OnDataLoaded(_log);

			// The log names the slot of the last write; only this one file is tried before the
			// full scan below.
			success = TryLoadingDataFile<PersistedData>(_log.fileId, out _data, out errMsg, null, checksumValidation);
			
			if (!success && errMsg != null)
			{
				RemoteSaves.instance.UploadUserError("LoadSave", errMsg, false);
			}
		}

		if (!success)
		{
			// The log is replaced, so the scan runs with a default log, and the checksum handling
			// in TryLoadingDataFile follows its version.
			_log = new PersistedDataLog();
			ZENLANIX.Debug.Log("loading all possible data files to check for best one.");
			
			int currentBestActionCount = 0;
			PersistedData bestData = null;
			
			for (int i=0; i < NUM_SAVE_FILES; ++i)
			{
				// Each attempt overwrites _data, so the best candidate is kept separately in
				// bestData. Because the comparison is strict and starts from 0, a valid file with
				// numActions 0 is never chosen.
				success = TryLoadingDataFile<PersistedData>(i, out _data, out errMsg, null, checksumValidation);

				// Example: slots holding 40, 44, 41, 42 and 43 actions give fileId 1, the slot
				// written most recently under the modulo rotation.
				if (success && _data.numActions > currentBestActionCount)
				{
					bestData = _data;
					currentBestActionCount = _data.numActions;
					_log.fileId = i;
				}
			}
			
			if (bestData != null)
			{
				_data = bestData;
				ZENLANIX.Debug.Log(string.Format("found a working data file: level({0}) xp({1}) numActions({2})",
										   _data.xpLevel, _data.xpAmount, _data.numActions));
				success = true;
			}
			else
			{
				ZENLANIX.Debug.Log("no saved data found!");
			}
		}
		
		if (success)
		{
			ZENLANIX.Debug.Log("complete success. loaded: " + GetFilename(_log.fileId));
			
			// an upgrade from a pre version 112 save shows the tooltips again
			if (_data.clientGameVersion > 0 && _data.clientGameVersion < 112)
			{
				ToolTipShowDataManager.SetupNewData(_log);
			}
			
			// Marks the log as current so later loads take the checksum-prefix path.
			_log.version = CURRENT_DATA_SAVE_VERSION;
		}
		else
		{
			SetupNewData();
		}
		
		// crashLog is only set when a crash was detected, so the dump is uploaded once per
		// detected crash.
		if (crashLog.IsNotEmpty())
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("===================================================");
			sb.AppendLine(HelperMethods.GetClientDebugInfo());
			sb.AppendLine("===================================================\n");
			sb.AppendLine(crashLog);
			sb.AppendLine("CRASH/OOM DETECTED! memoryWarningsInLastSession="+memWarnings+" crashesTotal="+_log.crashes);
			
			RemoteSaves.instance.UploadLogDump(sb.ToString(),RemoteSaves.LogDumpType.StartupCrash);
			ZENLANIX.Debug.Log("Startup: uploaded last log. size="+sb.Length+" memoryWarningsInLastSession="+memWarnings+" crashesTotal="+_log.crashes);
		}
		
		OnDataLoaded(true);
	}
	
	/// <summary>
	/// Coroutine that swaps the current state for a downloaded save. The order of attempts is the
	/// downloaded JSON, then the current state as a fallback, then brand-new data, and it always
	/// ends with a forced upload.
	/// </summary>
	public IEnumerator ReplaceDataWithDownloadedSave(string json, string newGuid, int expectedRandomId, Action cb = null)
	{
		ZENLANIX.Debug.Log("ReplaceDataWithDownloadedSave: starting, showing loading screen");
		
		UiManager.instance.ShowBackToLobbyLoading();
		
		// Yields a frame so the loading screen can appear before the blocking parse work.
		yield return 1;
		
		_cloudSyncCount++;
		_cloudSyncLastTime = Time.time;
		
		string workingJson = null;
		if (string.IsNullOrEmpty(_json))
		{
			// WriteData serializes _data into _json through SaveToServer, but only when all its
			// guards pass, which is why _json is checked again below.
			WriteData();
		}
		
		if (string.IsNullOrEmpty(_json))
		{
			ZENLANIX.Debug.LogError("ReplaceDataWithDownloadedSave _json IS STILL NULL!");
		}
		else
		{
			// Prepends the hash so the fallback copy has the same checksum-prefixed shape that
			// TryLoadingDataFile strips and validates.
			workingJson = _json.GetValidatingMessageHash() + _json;
		}
		
		bool success = false;
		string errMsg = null;
		if (json != null && json != "null" && json != string.Empty)
		{
			// A file id of -1 is never used for a path here because the JSON argument is given;
			// the expected random id ties the download to the server request.
			success = TryLoadingDataFile<PersistedData>(-1, out _data, out errMsg, json, true, expectedRandomId);
		}
		
		if (!success)
		{
			if (errMsg != null)
			{
				ZENLANIX.Debug.LogError(errMsg);
				RemoteSaves.instance.UploadUserError("LoadSave", errMsg, false);
			}
			
			ZENLANIX.Debug.Log("error loading downloaded save:");
			ZENLANIX.Debug.Log(errMsg);
			// The fallback is validated against its checksum prefix, so the zero random id is not
			// consulted for it.
			if (string.IsNullOrEmpty(workingJson) || !TryLoadingDataFile<PersistedData>(-1, out _data, out errMsg, workingJson, true, 0))
			{
				if (errMsg != null)
				{
					RemoteSaves.instance.UploadUserError("LoadSave", errMsg, false);
				}
				ZENLANIX.Debug.Log("error loading 'working' json too. creating new data. error: "+ errMsg);
				SetupNewData();
				_data.numSessions--;
				success = true;
			}
			else
			{
				ZENLANIX.Debug.Log("################ reverted to 'working' json #####################");
				// The fallback keeps local progress but adopts the guid from the download,
				// normalized to empty when null.
				_data.guid = newGuid;
				if (_data.guid == null)
				{
					_data.guid = string.Empty;
				}
				success = true;
			}
		}
		else
		{
			ZENLANIX.Debug.Log("loaded ##remote## save successfully");
			// A successful download gets a fresh log, with the age-gate flag set so that screen is
			// not shown again.
			SetupNewDataLog();
			_log.seenAgeGateScreen = true;
		}
		
		ZENLANIX.Debug.Log("ReplaceDataWithDownloadedSave: OnDataLoaded start");
		
		// False skips OnDataLoaded's own save; the forced upload at the end replaces it.
		OnDataLoaded(false);
		
		ZENLANIX.Debug.Log("ReplaceDataWithDownloadedSave: OnDataLoaded end");
		
		TrackingEngine.UploadEvent(new TrackingEvent(TrackingEventCategory.debug, TrackingEventType.client_perf)
		{
			sub1 = TrackingEventSub1.cloud_sync,
			sub6 = success ? TrackingEventSub6.success.ToString() : TrackingEventSub6.fail.ToString(),
			val = 1,
			cnt = 1,
			txt_val = UiManager.instance.GetCloudSyncSaveInfoString("loaded save"),

		}, true);
		
		if (cb != null)
		{
			cb();
		}

		// Clearing the downloaded flag and the spin theme, then forcing tuning data on the upload,
		// makes the server resend state for the new save. The disk write is skipped here.
		TuningDataManager.instance._tuningDataDownloaded = false;
		ServerSpinsManager.ResetNeedSpinsThemeId();
		SaveToServer(true,false,true);
	}
	
	// returns true if the log file is loaded & parsed
	private bool TryLoadingLogFile(out string errMsg)
	{
		_log = LoadFromFile<PersistedDataLog>(GetLogFilename(),out errMsg,false);
		return (_log != null);
	}

	/// <summary>
	/// Returns null, with errMsg set and a warning logged, when the file is missing or empty, fails
	/// to parse, or parses to null.
	/// </summary>
	public T LoadFromFile<T>(string path, out string errMsg, bool isEncryptedMessage) where T : class
	{
		bool success = true;
		errMsg = null;
		T foundData = null;

		if (File.Exists(path))
		{
			StreamReader reader = new StreamReader(path);
			string rawData = reader.ReadToEnd();
			reader.Close();

			if (rawData.Length > 0)
			{
				try
				{
					if (isEncryptedMessage)
					{
						// Encrypted input is decrypted as well as deserialized; the log is loaded
						// with this off, as plain JSON.
						foundData = EncryptedMessage.DecryptMessageV2<T>(rawData, false);
					}
					else
					{
						foundData = JsonReader.Deserialize<T>(rawData);
					}
				}
				catch (Exception e)
				{
					success = false;
					ZENLANIX.Debug.Log(e.ToString());
					ZENLANIX.Debug.Log(rawData);

					errMsg = "failed parsing input file json: JsonFx exception: " + e.Message + ", " + path + " => " + rawData;
				}

				if (foundData == null)
				{
					success = false;
					ZENLANIX.Debug.Log(rawData);

					errMsg = "failed parsing input file json: input is null: " + path + " => " + rawData;
				}
				else
				{
					success = true;
				}
			}
			else
			{
				success = false;
				errMsg = "read data from input file but it was empty: " + path;
			}
		}
		else
		{
			success = false;
			errMsg = "no saved input file data: " + path;
		}

		if (!success && errMsg != null)
		{
			ZENLANIX.Debug.LogWarning(errMsg);
		}

		return foundData;
	}

	/// <summary>
	/// Reads save data either from the json argument, a cloud save with its checksum prefix, or
	/// from ring slot fileId on disk. It then parses, validates and rejects a missing guid. Leaves
	/// the body in _json and returns success, with errMsg explaining a failure.
	/// </summary>
	private bool TryLoadingDataFile<T>(int fileId, out T data, out string errMsg, string json = null, bool runChecksum = true, int expectedRandomId = 0) where T: PersistedDataSaveFile
	{
		bool success = true;
		errMsg = null;
		data = null;
		
		string checksum = null;
		// This loads from staring cloud sync.
		if (json != null && json != "null" && json != String.Empty)
		{
			_json = json;
			checksum = json.Substring(0,ValidatingMessage.CONST_CHECKSUM_LENGTH);
			_json = json.Substring(ValidatingMessage.CONST_CHECKSUM_LENGTH); // The checksum prefix is 12 chars. Json has - characters, so it is cut by length.
		}
		// This will load from disk.
		else
		{
			string path = GetFilename(fileId);

			if (File.Exists(path))
			{
				// The checksum prefix is only read for PersistedData when the log version is 0 or
				// at least 63. For versions 1 to 62 the whole file is read as plain JSON.
				if (typeof(T) == typeof(PersistedData) && (_log.version ==0 || _log.version >= 63))
				{
					try
					{
						StreamReader reader = new StreamReader(path);
						char[] buffer = new char[ValidatingMessage.CONST_CHECKSUM_LENGTH];
						reader.ReadBlock(buffer,0,ValidatingMessage.CONST_CHECKSUM_LENGTH);
						checksum = new string(buffer);
						_json = reader.ReadToEnd();
						reader.Close();
						// With version 0 the format is unknown, so the prefix is kept only when
						// the remainder starts with the hash key; otherwise the file is reread
						// whole below.
						if (_log.version == 0 && !_json.StartsWith("{\"hash\":"))
						{
							// The json doesn't have a checksum! So stop reading
							ZENLANIX.Debug.Log("No checksum in json, log version 0");
							success = false;
						}
					}
					catch (Exception e)
					{
						if (_log.version == 0)
						{
							success = false;
						}
						else
						{
							ZENLANIX.Debug.LogError(string.Format("Could not read checksum+json from save file. {0} {1}", e.GetType(), e.Message));
						}
					}
				}
				else{
					success = false;
				}
				
				if (!success)
				{
					// Save without a checksum prefix, read the old version of json
					success = true;
					checksum = null;
					StreamReader reader = new StreamReader(path);
					_json = reader.ReadToEnd();
					reader.Close();
				}
			}
			else
			{
				success = false;
			}
		}
	
		if (success && _json.Length > 0)
		{
			try
			{
				data = JsonReader.Deserialize<T>(_json);
			}
			catch(Exception e)
			{
				success = false;
				ZENLANIX.Debug.Log(e.ToString());
				errMsg = "failed parsing json: JsonFx exception: " + e.Message + ", " + _json;
			}
			
			if (data == null)
			{
				success = false;
				errMsg = "failed parsing json: data is null: " + _json;
			}
			else if ( checksum.IsEmpty() && string.IsNullOrEmpty(data.hash) )
			{
				success = false;
				errMsg = "failed parsing json: data.hash is null or empty: " + _json;
			}
			else
			{
				success = true;
				ZENLANIX.Debug.Log(string.Format("loaded data successfully: ({0})",data.GetSaveInfo()));
			}
		}
		else
		{
			success = false;
			errMsg = "read data from data file but it was empty";
		}

		if (success)
		{
			if (runChecksum)
			{
				// A checksum prefix is validated against the body. Otherwise the embedded hash is
				// checked together with the expected random id.
				if ( checksum.IsNotEmpty() )
				{
					if ( !ValidatingMessage.ValidateMessage(_json, checksum) )
					{
						errMsg = "failed validation: json(" + _json + ") ### checksum(" + checksum + ")";
						success = false;
					}
				}
				else if( !data.ValidateMessage(expectedRandomId) )
				{
					errMsg = "failed validation: json(" + _json + ") ### hash(" + data.GetHashMessage()
								 + ") ### rid(" + expectedRandomId + ")";
					success = false;
				}
			}
			
			// Even valid data is rejected without a guid, because WriteData refuses to save data
			// with an empty guid.
			if (data.GetGuid() == null || data.GetGuid() == string.Empty)
			{
				errMsg = "loaded save succesfully but the guid was null so not going to use it.";
				success = false;
			}
		}
		
		return success;
	}

	/// <summary>
	/// Runs after every load or replacement. It normalizes _data, recomputes admin status,
	/// publishes the data to Brain and subscribers, enables saves, and only then sets _loadedData.
	/// </summary>
	public void OnDataLoaded(bool doSave)
	{
		_log._crashed = true; // we assume we're going to crash until we succesfully pause the app once
		// Reset on every load, so an override set for the previous data never carries into new
		// data.
		_clientGameVersionOverride = 0;

		if (_data.timedActivityCounts == null)
		{
			_data.timedActivityCounts = new Dictionary<string, int>();
		}

		// Admin status is recomputed from scratch, so it is granted by a listed device id or a
		// listed Facebook id and cleared otherwise.
		if ( _adminDeviceIds.Contains(HelperMethods.DeviceId) ||
		     (_FacebookUserId.IsNotEmpty()&&_adminSnIds.Contains(_FacebookUserId)))
		{
			_isAdmin = true;
		}
		else
		{
			_isAdmin = false;
		}

		// Brain gets the same instance that subscribers receive, so the null repairs below are
		// visible to it.
		Brain.instance._pd = _data;
		
		if (_data.guid == null)
		{
			_data.guid = string.Empty;
		}
		if (_data.unlockedMachines == null)
		{
			_data.unlockedMachines = new HashSet<string>();
		}
		if (_data.questProgress == null)
		{
			_data.questProgress = new Dictionary<string, ObscuredDouble> ();
		}
		if (_data.cardData == null)
		{
			_data.cardData = new List<int[]>();
		}
		if (_data._dailyChallengeCollected == null)
		{
			_data._dailyChallengeCollected = new List<string>();
		}
		if (_data._dailyChallengeProgress == null)
		{
			_data._dailyChallengeProgress = new Dictionary<string, double>();
		}
		if (string.IsNullOrEmpty(_data.lastPlayedQuestTheme))
		{
			_data.lastPlayedQuestTheme = "Sonic";
		}
		
		if (GameSettings.instance._allThemesUnlocked )
		{
			// Clearing unlockedMachines here empties the saved unlock list whenever all themes are
			// unlocked by settings.
			_data.unlockedMachines.Clear();
		}

		FixUser.RemovePurchasedSkuPrefixes(_data);
		FixUser.ResetFreeSpins(_data);
		
		if (_data.iapReceipts == null)
		{
			_data.iapReceipts = new List<string> (100);
		}
		
		// Strips the old store prefix from owed skus.
		if (_data.owedSkus != null && _data.owedSkus.Count > 0)
		{
			if (!string.IsNullOrEmpty("sga."))
			{
				HashSet<string> newList = new HashSet<string>();
				foreach (string sku in _data.owedSkus)
				{
					newList.Add(sku.Replace("sga.",string.Empty));
				}
				_data.owedSkus = newList;
			}
		}
		
		// This converts the old uaTheme data to the new startThemes list.
		if (_data.uaTheme.IsNotEmpty())
		{
			// The migration only runs when no start themes exist yet. It clears uaTheme, so it
			// happens once per save.
			if (_data.startThemes == null || _data.startThemes.Count == 0)
			{
				_data.startThemes = new List<string>{"Sonic",_data.uaTheme};
				_data.uaTheme = null;
				
				// Makes sure that the theme is unlocked.
				for (int i = 0; i < 2; i++)
				{
					if ( !_data.unlockedMachines.Contains(_data.startThemes[i]) )
					{
						ZENLANIX.Debug.Log("DataPersister.OnDataLoaded: unlocking theme " + _data.startThemes[i]);
						_data.unlockedMachines.Add(_data.startThemes[i]);
					}
				}
			}
		}
		
		PersistedDataChangeInfoSetAppVersion.Commit(_data);
		
		// The server type comes from the log, so a freshly created log resets it to its default
		// value.
		RemoteSaves.instance.SetServerType((RemoteSaves.ServerType)_log.serverTypeOverride);

		ZENLANIX.Debug.Log("OnDataLoaded: _onDataLoaded start");
		
		if (_onDataLoaded!= null)
			_onDataLoaded(_data);

		ZENLANIX.Debug.Log("OnDataLoaded: _onDataLoaded end");

		// Saves are enabled only after subscribers have run; WriteData and SaveData return early
		// until this is set.
		_allowSaves = true;

		if (doSave)
		{
			SaveToServer(true, false, false);
		}

		ZENLANIX.Debug.Log("OnDataLoaded done");
		_loadedData = true;
	}

	public static int GetPlatform()
	{
		// THIS HAS TO BE THE SAME NUMBER AS SERVER
		return 2;		// Android
	}
	
	public void SetupNewData()
	{
		ZENLANIX.Debug.Log("SetupNewData");
		// Creates both fresh data and a fresh log. Callers must still call OnDataLoaded before
		// saves are allowed.
		_data = PersistedData.SetupNewData();
		SetupNewDataLog();
	}
	
	public void SetupNewDataLog()
	{
		_log = new PersistedDataLog();
		_log.version = CURRENT_DATA_SAVE_VERSION;
		// A new log schedules the Facebook reconnect prompt from now, unlike the setter, which
		// clears it to MinValue.
		_log.fbConxNextTime = DateTime.UtcNow;
		_log.seenAgeGateScreen = false;
		
		// tooltips are only shown once
		ToolTipShowDataManager.SetupNewData(_log);
	}

	/// <summary>
	/// Ring slot path; valid ids are 0 to NUM_SAVE_FILES - 1.
	/// </summary>
	private string GetFilename(int id)
	{
		return string.Format("{0}/Save_{1}.exe", Application.persistentDataPath, id);
	}

	private string GetLogFilename()
	{
		return string.Format("{0}/Save_Log.exe", Application.persistentDataPath);
	}
	
	private string GetLastSaveResponseFilename()
	{
		return string.Format("{0}/Cache.exe", Application.persistentDataPath);
	}

	/// <summary>
	/// Writes the log on every call that passes the guards; data is only written, through
	/// SaveToServer, when writeData is true.
	/// </summary>
	public void WriteData(bool forceUploadSave=false, bool writeData=true, bool forceGetTuningData = false)
	{
		if (UiManager.instance == null)
			return;
		
		if (!_loadedData)
			return;
		
		if (_data == null || _data.guid == null || _data.guid == string.Empty)
			return;

		if (UiManager.instance._getNewestSave == true)
			return;

		if (!_allowSaves)
			return;

		// write log data
		int fileId = _data.numActions % NUM_SAVE_FILES;
		_log.fileId = fileId;
		_log.numActions = _data.numActions;
		
		string json = JsonWriter.Serialize(_log);
		WriteToDisk(GetLogFilename(),json);

		if (writeData)
		{
			_data.numActions++;

			// After the increment, every 33rd action, for example 33 or 66, triggers a connection
			// check.
			if (_data.numActions % 33 == 0)
			{
				RemoteSaves.instance.CheckConnection(null);
			}

			SaveToServer(forceUploadSave, true, forceGetTuningData);
		}
	}

	public void SaveToServer(bool forceUploadSave, bool writeToDisk, bool forceGetTuningData, KeyValuePair<string, string>[] kvps = null)
	{
		// A new random id and a cleared hash are set before serializing, so the JSON reflects this
		// save only. The hash is then computed over the exact JSON written and uploaded.
		_data.rid = UnityEngine.Random.Range(int.MinValue, int.MaxValue);
		_data.hash = null;
		if (kvps != null)
		{
			foreach (var kvp in kvps)
			{
				_data.genericKeyValueCollection.Set(kvp.Key, kvp.Value);
			}
		}
		CreateJsonData();
		string hash = _json.GetValidatingMessageHash();

		if (writeToDisk)
		{
			// Writes to the slot that WriteData just recorded in the log; callers that skip
			// WriteData overwrite whichever slot the log last named.
			WriteToDisk(GetFilename(_log.fileId), _json, hash);
		}

		// send the save to the server, throttled to SAVE_FREQUENCY unless forced
		if (forceUploadSave || Time.realtimeSinceStartup >= _nextServerSaveTime)
		{
			_nextServerSaveTime = Time.realtimeSinceStartup + SAVE_FREQUENCY;

			forceGetTuningData = TuningDataManager.ShouldDownloadTuningData(forceGetTuningData);
			RemoteSaves.instance.Save(_json,_data.rid,hash,forceGetTuningData);
		}
	}

	/// <summary>
	/// Copies the log, response cache and ring slots between a folder and the persistent data path.
	/// load = true imports and returns false, copying nothing, if the source lacks the log or
	/// cache.
	/// </summary>
	public bool CopySaves(string path, bool load)
	{
		string basePath = GetLogFilename();
		string localFilePath = System.IO.Path.Combine(path, "Save_Log.exe");

		string lastSavePath = GetLastSaveResponseFilename();
		string localLastSaveFilePath = System.IO.Path.Combine(path, "Cache.exe");
		
		if (load)
		{
			if (!File.Exists(localFilePath) || !File.Exists(localLastSaveFilePath))
			{
				return false;
			}
	
			File.Copy(localFilePath, basePath, true);
			File.Copy(localLastSaveFilePath, lastSavePath, true);
		}
		else
		{
			File.Copy(basePath, localFilePath, true);
			File.Copy(lastSavePath, localLastSaveFilePath, true);
		}

		for (int i = 0; i < NUM_SAVE_FILES; ++i)
		{
			string filepath = GetFilename(i);
			string localPath = System.IO.Path.Combine(path, string.Format("Save_{0}.exe", i));

			// Ring slots are optional in both directions; missing ones are skipped rather than
			// failing the copy.
			if (load)
			{
				if (File.Exists(localPath))
				{
					File.Copy(localPath, filepath, true);
				}
			}
			else
			{
				if (File.Exists(filepath))
				{
					File.Copy(filepath, localPath, true);
				}
			}
		}
		
		return true;
	}

	public void DeleteSaveFiles()
	{
		// File.Delete does not throw when the file is absent, so only the ring slots are checked
		// first.
		File.Delete(GetLogFilename());
		File.Delete(GetLastSaveResponseFilename());

		for (int i = 0; i < NUM_SAVE_FILES; ++i)
		{
			if (File.Exists(GetFilename(i)))
			{
				File.Delete(GetFilename(i));
			}
		}
	}

	// seconds until the next server save is due (negative once it is due)
	public float SecondsUntilNextServerSave()
	{
		return _nextServerSaveTime - Time.realtimeSinceStartup;
	}

	private float _nextServerSaveTime = 0;
	
	// hash is written in front of the contents when given
	public void WriteToDisk(string path, string contents, string hash = null)
	{

		FileInfo file = new FileInfo(path);
		if (file == null)
		{
			ZENLANIX.Debug.LogError("WriteData() get file info for writing failed: " + path);
			return;
		}
		try
		{
			if (file.Exists)
				file.Delete();
		}
		catch (Exception e)
		{
			string s = e.ToString();
			ZENLANIX.Debug.Log("Delete dir problems in save data " + s);
			RemoteSaves.instance.UploadUserError("deleting_data",s.Substring(0,Mathf.Min(s.Length,200)),false);
		}
		try
		{
			StreamWriter sw = File.CreateText(path);
			if (sw == null)
			{
				ZENLANIX.Debug.LogError("WriteData() opening file for writing failed: " + path);
			}
			if ( hash != null )
				sw.Write(hash);
			sw.Write(contents);
			sw.Close();
		}
		catch (Exception e)
		{
			if (e.Message.Contains("Disk full"))
			{
				// Every error path offers Retry through SaveData(), which goes through all of
				// SaveData's guards again. Messages are cut to 150 or 200 characters.
				Brain.instance.ShowGenericErrorMessage("Error: Your device is out of storage space. Free up some space to save your progress.",SaveData,"Retry");
				RemoteSaves.instance.UploadUserError("saving_data","device out of storage space",false);
			}
			else if (e is UnauthorizedAccessException)
			{
				Brain.instance.ShowGenericErrorMessage("Error: DORBETOR Slots couldn't save your progress to "+Application.persistentDataPath+".  Your progress will not be saved.",SaveData,"Retry");
				RemoteSaves.instance.UploadUserError("saving_data","write permission denied",false);
				ZENLANIX.Debug.Log(e.ToString());
			}
			else
			{
				Brain.instance.ShowGenericErrorMessage("Error: "+e.Message.Substring(0,Mathf.Min(e.Message.Length,150)),SaveData,"Retry");
				ZENLANIX.Debug.Log(e.ToString());
				RemoteSaves.instance.UploadUserError("saving_data",e.Message.Substring(0,Mathf.Min(e.Message.Length,200)),false);
			}
		}
	}

	public void SaveData()
	{
		SaveData(false);
	}
	
	/// <summary>
	/// Gatekeeper for gameplay saves. It does nothing before the first load, during the server's
	/// first save, before Brain is fully loaded, or while tournament rewards animate. It then
	/// reports a DAU, rounds the coin statistics and calls WriteData.
	/// </summary>
	public void SaveData(bool forceUploadSave,bool forceGetTuningData = false, bool createNotifs = true)
	{
		if (!_allowSaves || RemoteSaves._firstSave)
		{
			return;
		}

		if (!Brain._fullyLoaded)
		{
			ZENLANIX.Debug.Log("DataPersister.SaveData: not saving, because Brain._fullyLoaded == false");
			return;
		}
		
		if ( forceUploadSave && createNotifs )
			BrainForPausing.instance.CreateLocalNotifications();
		
		// do not save while the tournament results are still paying out
		if (TournamentResultsScreenFCE.instance != null)
		{
			if (TournamentResultsScreenFCE.instance._xpSpewing || TournamentResultsScreenFCE.instance._coinsSpewing)
			{
				return;
			}
		}

		// ALWAYS report a DAU if we are going to save (forces us to save and check for a new day)
		RemoteSaves.instance.ReportDau();

		_data.maxCoinsToday = Math.Round(_data.maxCoinsToday);
		_data.maxCoinsYesterday = Math.Round(_data.maxCoinsYesterday);
		// Uses today's rounded maximum, so maxCoinsEver never decreases.
		_data.maxCoinsEver = Math.Max(_data.maxCoinsEver, _data.maxCoinsToday);
		_data.totalCoinsBet = Math.Round(_data.totalCoinsBet);
		
		WriteData(forceUploadSave, true, forceGetTuningData);
	}

	public void CreateJsonData()
	{
		_json = JsonWriter.Serialize(_data);
	}

	public bool _allowSaves = false;
	/// <summary>
	/// Time.time of the last cloud replacement; _cloudSyncCount counts replacements since this
	/// instance was created.
	/// </summary>
	public float _cloudSyncLastTime = 0;
	public int _cloudSyncCount = 0;
}
