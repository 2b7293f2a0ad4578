using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Tracks session time across pause and resume, samples frame rate per machine feature, and
/// schedules local reminders from tuning data.
/// </summary>
public class BrainForPausing : MonoBehaviour
{
	public enum MachineFeature {
		None,
		Spin,
		FreeSpin,
		Bonus
	}

	/// <summary>
	/// Each frame-rate sample runs for 60 seconds of unscaled time, so time scaling and slow motion
	/// don't change it.
	/// </summary>
	private const float _fpsRecordingDuration = 60f;
	/// <summary>
	/// 1800 seconds (30 minutes) is the earliest a bonus-wheel reminder may be scheduled.
	/// </summary>
	private const int MINIMUM_DELAY_FOR_NOTIFICATION = 1800;
	private bool _loaded;
	public System.DateTime _backgroundedTime;
	public System.DateTime _sessionStartTime;
	public double _sessionTime;
	int _frames;
	float _fpsStopTime;
	float _fpsStartTime;
	bool _recording;
	string _currentFpsMachine;
	MachineFeature _currentFpsFeature;
	string _pausedFpsMachine;
	MachineFeature _pausedFpsFeature;
	public static bool _appIsQuitting;
	int _lastNotifFrame;
	URandom.ShuffleBagCollection<string> _playNotifs;
	URandom.ShuffleBagCollection<string> _chestNotifs;
	public static bool _testNotifs = false;		// for testing notifications make this true
	public static BrainForPausing instance = null;

	event System.Action _backFromPauseEvent;

	void Start()
	{
		// Record time stamp of session start
		_sessionStartTime = System.DateTime.UtcNow;
		_sessionTime = 0f;
		// We need to pause the game on device suspend.
		// On the device editor there is a "feature" which enables background playing (persists longer than play mode)
		// This "feature" needs to be disabled as it interferes with our game logic otherwise
		Application.runInBackground = false;
	}

	void Awake()
	{
		instance = this;
		DeviceNotifs.Init();
	}

	IEnumerator DelayedStart()
	{
		yield return new WaitForEndOfFrame();
		_loaded = true;
	}

	void SendFpsTracking()
	{
		// Samples shorter than 10 seconds are dropped so a short or cut-off window doesn't skew
		// the average; the counters are reset either way.
		if (_currentFpsMachine != null)
		{
			float duration = UnityEngine.Time.unscaledTime - _fpsStartTime;
			if (duration >= 10f)
			{
				// Example: 1500 frames over 60 seconds reports 25.00 fps.
				float fps = _frames / duration;
				FC.Debug.Log("SendFpsTracking: " + _currentFpsMachine + ", " + _currentFpsFeature + " = " + fps.ToString("N2") + " fps");
				TrackingEngine.UploadEvent(
					new TrackingEvent(TrackingEventCategory.debug, TrackingEventType.client_perf)
					{
						sub1 = TrackingEventSub1.frame_rate,
						sub3 = UiManager.instance._state.ToString(),
						sub4 = _currentFpsMachine,
						sub5 = _currentFpsFeature.ToString(),
						val = fps,
						cnt = 1d
					}
					, true);
			}
		}

		_recording = false;
		_frames = 0;
	}

	public void EndFpsTracking()
	{
		FC.Debug.Log("EndFpsTracking: " + _currentFpsMachine + ", " + _currentFpsFeature);

		SendFpsTracking();
		_currentFpsMachine = null;
	}

	/// <summary>
	/// Only one sample runs at a time; starting while one is open ends and reports the open one
	/// first.
	/// </summary>
	public void StartFpsTracking(string machine, MachineFeature feature, float startDelay = 0f)
	{
		if( _currentFpsMachine != null )
		{
			FC.Debug.LogWarning("StartFpsTracking: didn't end previous tracking! " + _currentFpsMachine + ", " + _currentFpsFeature);
			EndFpsTracking();
		}

		FC.Debug.Log("StartFpsTracking: " + machine + ", " + feature);
		_currentFpsMachine = machine;
		_currentFpsFeature = feature;

		// The 1 and 2 arguments are passed in, but StartFpsTimer only uses startDelay.
		StartCoroutine(StartFpsTimer(1f, 2f, startDelay));
	}

	void Update()
	{
		if ( !Brain._fullyLoaded )
		{
			return;
		}

		if ( _recording )
		{
			_frames++;

			// None and Spin sample again continuously. Other features stop counting after one
			// window, but frames still build up until EndFpsTracking reports them.
			if ( UnityEngine.Time.unscaledTime >= _fpsStopTime )
			{
				if( _currentFpsFeature == MachineFeature.None || _currentFpsFeature == MachineFeature.Spin )
				{
					SendFpsTracking();
					StartCoroutine(StartFpsTimer(1f, 2f, 0f));
				}
			}
		}
	}

// Sundry methods

	/// <summary>
	/// Adds a back from pause callback.
	/// Only ONE callback will be allowed per unique callback (no multiple additions
	/// </summary>
	/// <param name="callback">Callback.</param>
	public void AddBackFromPauseCallback( System.Action callback )
	{
		// Removing the delegate before adding it keeps one subscription per callback, even when
		// this is called more than once.
		_backFromPauseEvent -= callback;
		_backFromPauseEvent += callback;
	}

	/// <summary>
	/// Removes an added callback
	/// </summary>
	/// <param name="callback">Callback.</param>
	public void RemoveBackFromPauseCallback( System.Action callback )
	{
		_backFromPauseEvent -= callback;
	}

	/// <summary>
	/// Waits for the Brain to finish loading, so frames counted during loading never end up in a
	/// sample.
	/// </summary>
	IEnumerator StartFpsTimer( float minWait, float maxWait, float startDelay)
	{
		while( !Brain._fullyLoaded )
		{
			yield return 1;
		}

		if (startDelay > 0f)
		{
			yield return new WaitForSeconds(startDelay);
		}

		_recording = true;
		_fpsStartTime = UnityEngine.Time.unscaledTime;
		_fpsStopTime = UnityEngine.Time.unscaledTime + _fpsRecordingDuration;
	}

// Pause logic
	void OnApplicationPause(bool paused)
	{
		FC.Debug.Log("Brain.OnApplicationPause: " + paused);

		// Don't flag a session as not crashed if it did crash / didn't complete startup
		if ( Brain._fullyLoaded || paused )
		{
			PersistedDataLog log = PersistedDataLog.GetLog();
			if (log != null)
				log._crashed = !paused;
		}
		IronSource.Agent.onApplicationPause(paused);

		if ( !Application.isPlaying || !Brain.FullyLoaded )
		{
			return;
		}

		//the loading process may be interrupted and then we get reports of crashes on exit because OnApplicationQuit may be called before OnApplicationPause
		if ( !_loaded || instance == null ) {

			return;

		}

		// Record the backgrounded time & total the session time
		if ( paused )
		{
			// If player is in a tournament then post current score when the app is background.  This
			// will preserve their wins in-case the app is killed by the player/system.
			if ( TournamentDataManager.instance.TournamentActive( true ) )
			{
				TournamentDataManager.instance.PostTournamentScore( false, false );
			}

			// CA-136 Back-up leagues info data during backgrounding
			DataPersister.instance.SaveData(true, false, true);

			// Time-out fps tracing.
			if (StringExtensions.IsNotEmpty(_currentFpsMachine))
			{
				// The machine and feature are remembered so sampling can restart on resume;
				// EndFpsTracking clears the current machine.
				_pausedFpsMachine = _currentFpsMachine;
				_pausedFpsFeature = _currentFpsFeature;
				instance.EndFpsTracking();
			}

			// If users app is being background then record the timestamp
			// of the start of the app's background state, and log the total session time
			// as of the moment they are sent in the background.
			_backgroundedTime = System.DateTime.UtcNow;
			// The session time builds up in minutes, and the start is moved to now so this stretch
			// isn't counted twice on quit.
			_sessionTime += _backgroundedTime.Subtract( _sessionStartTime ).TotalMinutes;
			_sessionStartTime = _backgroundedTime;

			if ( SlotMachine.instance != null )
			{
				SlotMachine.instance.OnPause();

				// On pause tracking
				if ( SlotMachine.instance._spinTracking != null )
				{
					SlotMachine.instance._spinTracking.OnPause();
				}
			}
			TrackingEventManager.SendNow();
		}
		else
		{
			// Start fps tracking
			IAPManager.instance.OnResumePause();
			if (StringExtensions.IsNotEmpty(_pausedFpsMachine))
			{
				// The 5-second delay keeps the resume hitches out of the new sample.
				instance.StartFpsTracking(_pausedFpsMachine, _pausedFpsFeature, 5f);
				_pausedFpsMachine = null;
			}

			DeviceNotifs.OnResumeFromPause();

			// Keep track of how much time the app spent in the background.
			// Scenario:  This event will trigger when the user brings the app back to the foreground.
			// If the application was backgrounded, determine the amount of time the app was running in the background.
			// If this elapsed time is above X minutes (e.g. 30 minutes), conclude the old session and start a new one.
			System.DateTime currentTime = System.DateTime.UtcNow;
			// Measured from the last pause; if the app never paused, _backgroundedTime is still
			// default(DateTime), so the gap is very large.
			double backgroundedTimeDelta = currentTime.Subtract( _backgroundedTime ).TotalMinutes;

			// If the current elapsed time since the app was backgrounded is greater than 30 minutes,
			// then conclude the old session, log its aggregate session time and start a new session.
			if ( backgroundedTimeDelta >= 30 )
			{
				PersistedDataChangeInfoSetAppVersion.Commit(DataPersister.instance._data);
				TrackingEngine.UploadEvent(new TrackingEvent(TrackingEventCategory.session) { sub1 = TrackingEventSub1.session_complete, val = (float)_sessionTime, cnt = 1d }, true);
				_sessionTime = 0f;
				PromoManager.ResetSaveTimer(); // if we timeout the session, save the game
			}

			SocialNetworkFacebook.OnResumeFromPause();

			// After 10 minutes or more away, the next gift check time is reset so the gift check
			// happens soon.
			if ( backgroundedTimeDelta >= 10.0 )
			{
				RemoteSaves.instance._nextGiftCheckTime = 0;
			}

			_sessionStartTime = currentTime;

			// CA-133 Restoring leagues info data on application wakeup
			RemoteSaves.instance.CheckConnection();

			// Stopping first means repeated resumes leave only one pending music restart.
			StopCoroutine("ResumeMusic");
			StartCoroutine("ResumeMusic");

			if( _backFromPauseEvent != null ) { _backFromPauseEvent(); }
			
			// CA-136 Back-up leagues info data during backgrounding
			DataPersister.instance.SaveData(true, false, true);
		}
	}

	IEnumerator ResumeMusic()
	{
		// Waits three frames and then one second before playing audio, to avoid the FMOD reverb
		// handle error described below.
		yield return 1;
		yield return 1;
		yield return 1;

		// HACK - for some reason if we play the audio too early it generates the error:
		// FMOD failed to set reverb properties on channel : Invalid handle
		// not sure why - I think maybe there might be a race condition where the channel object is sent to the
		// 3d and possibly deleted when it returns after being played?
		yield return new WaitForSeconds(1.0f);

		// play background audio
		MusicController.instance.ResumeMusic();
	}

	void OnApplicationQuit()
	{	
		_appIsQuitting = true;
		// If loading never finished, nothing is saved or reported, because the singletons this
		// code uses may not exist yet.
		if (!_loaded)
		{
			return;
		}

		if (TournamentDataManager.instance != null && TournamentDataManager.instance.TournamentActive(true))
		{
			TournamentDataManager.instance.PostTournamentScore(false, false);
		}

		if (SlotMachine.instance != null)
		{
			SlotMachine.instance.SaveData();
		}

		// Mark that the app has shutdown properly as no ASSUMED black screen crash
		PersistedDataLog.GetLog()._crashed = false;

		// CA-136 Back-up leagues info data during backgrounding
		DataPersister.instance.SaveData(true, false, true);

		// Calculate total session time
		_sessionTime += System.DateTime.UtcNow.Subtract( _sessionStartTime ).TotalMinutes;

		// Log Session time
		TrackingEngine.UploadEvent(
			new TrackingEvent(TrackingEventCategory.session)
			{
				sub1 = TrackingEventSub1.session_complete,
				val = (float)_sessionTime,
				cnt = 1d
			}
			, true);

		// send all pending events
		TrackingEventManager.SendNow();
	}

	private bool IsDaytimeHours( int seconds )
	{
		System.DateTime newDate = System.DateTime.Now.AddSeconds( seconds );
		// Night is midnight to 8am (local time), when reminders move to the morning.
		return newDate.Hour >= 8;
	}

	public void ToggleNotifications(bool status)
	{
		// no-op
	}

	/// <summary>
	/// Creates local notifications for over the next 5 days, uses the cached tuning data to populate its strings
	/// </summary>
	public void CreateLocalNotifications()
	{
		// Don't recreate notifs if nothing in game time
		if (UnityEngine.Time.frameCount == _lastNotifFrame)
		{
			return;
		}

		// Existing notifications are cleared, even when one of the early returns below
		// schedules nothing new; a second call in the same frame keeps those just scheduled.
		DeviceNotifs.ClearNotifs();
		if (TuningDataManager.instance == null ||
			TuningDataManager._data == null ||
			TuningDataManager.instance._tuningDataDownloaded == false)
		{
			return;
		}

		// Skip notifications if they are toggled off in the settings
		PersistedDataLog log = PersistedDataLog.GetLog();
		if (log != null && log.notifications == false)
		{
			// already turned off
			return;
		}

		if (_chestNotifs == null || _chestNotifs.Size == 0 || Bonus.instance == null)
		{
			return;
		}

		_lastNotifFrame = UnityEngine.Time.frameCount;

		SchedulePotentialTournamentNotif();

		int secondsUntilNextBonus = Bonus.instance.SecondsUntilNextBonus();

		// update for jira 2222 the earliest wheel spin notif shouldn't fire before 30 mins CRR EOD (before MINIMUM_DELAY_FOR_NOTIFICATION of 30 minutes)
		// reason is that crr + lastchancedelta (3 hrs) could be < than 30 mins and should not be allowed.
		int secs = System.Math.Max( MINIMUM_DELAY_FOR_NOTIFICATION, secondsUntilNextBonus );

		FC.Debug.Log( string.Format( "seconds until bonus: absolute({0:N0}) withMinDelay({1:N0})", secondsUntilNextBonus, secs ) );
		CreateMediumNotifs( secs );
	}

	private void CreateMediumNotifs( int secondsUntilBonus )
	{
		FC.Debug.Log( "Creating medium notifs!" );

		// Seconds until the next local midnight; adding 8 or 15 hours to this gives 8am or 3pm
		// tomorrow.
		System.TimeSpan delta = System.DateTime.Now.Date.AddDays( 1 ).Subtract( System.DateTime.Now );
		int secondsUntilTomorrow = (int)delta.TotalSeconds;

		// First Chest notification
		if ( IsDaytimeHours( secondsUntilBonus ) ) // If it's not already in the middle of the night, add this notif
		{
			ScheduleLocalNotification( _chestNotifs.Next(), secondsUntilBonus );

			// If the 2nd chest notification would be in the middle of the night - push it to tomorrow morning 8am
			if ( IsDaytimeHours( secondsUntilBonus + (4 * (60 * 60)) ) )
			{
				ScheduleLocalNotification( _chestNotifs.Next(), secondsUntilBonus + (4 * (60 * 60)) );
			}
			else
			{
				ScheduleLocalNotification( _chestNotifs.Next(), secondsUntilTomorrow + (8 * (60 * 60)) );
			}
		}
		else // Don't send a chest notif that's going to wake them up! Send the 1st chest notif tomorrow morning 
		{
			ScheduleLocalNotification( _chestNotifs.Next(), secondsUntilTomorrow + (8 * (60 * 60)) );
			ScheduleLocalNotification( _chestNotifs.Next(), secondsUntilTomorrow + (15 * (60 * 60)) );
		}

		// check to see if midnight is coming up
		bool needsTopOfNextDay = false;

		int secondsUntilFirstPlay = (int)delta.TotalSeconds;
		if ( needsTopOfNextDay )
		{
			secondsUntilFirstPlay += (60 * 60 * 24);
		}

		// Create notifs based off day
		for ( int i = 0; i < 5; i++ )
		{
			// Even-numbered days get 12pm and odd-numbered days get 6pm, counted from tomorrow's
			// midnight, over 5 days.
			int hour = ((i % 2) == 0 ? 12 : 18); // Every other day, at 12 PM and 6 PM
			int secondsUntilThisNotif = (secondsUntilFirstPlay + (i * (60 * 60 * 24)) + (hour * (60 * 60)));

			// This only logs an empty bag; Next() is still called right after.
			if ( (_playNotifs == null) || (_playNotifs.Size == 0) ) { FC.Debug.Log( "BrainForPausing.CreateMediumNotifs: _playNotifs is null or empty!" ); }
			ScheduleLocalNotification( _playNotifs.Next(), secondsUntilThisNotif );

		}
	}

	void CreateNotifShuffleBags( TuningData data )
	{
		// Both bags are sized to their tuning arrays and share the Brain's random source.
		_chestNotifs = new URandom.ShuffleBagCollection<string>( data.localBonusChestNotifs.Length, Brain.instance._rnd._rand );
		for ( int i = 0; i < data.localBonusChestNotifs.Length; i++ )
		{
			_chestNotifs.Add( data.localBonusChestNotifs[i] );
		}

		_playNotifs = new URandom.ShuffleBagCollection<string>( data.localNotifs.Length, Brain.instance._rnd._rand );
		for ( int i = 0; i < data.localNotifs.Length; i++ )
		{
			_playNotifs.Add( data.localNotifs[i] );
		}
	}

	string AddFirstNameToMsg( string msg )
	{
		if ( !string.IsNullOrEmpty( DataPersister.instance._FirstName ) )
		{
			// Example: "Spin now!" becomes "Sam, spin now!"; the first letter is lowercased after
			// the name.
			msg = string.Format( "{0}, {1}{2}", DataPersister.instance._FirstName, msg.Substring( 0, 1 ).ToLower(), msg.Substring( 1 ) );
		}
		return msg;
	}

	void ScheduleBonusWheelNotifForTime( int hour, string notif )
	{
		// A time earlier than now gives a negative value, which is then raised to the 30-minute
		// minimum.
		int time = Mathf.Max( MINIMUM_DELAY_FOR_NOTIFICATION, (int)(System.DateTime.Now.Date.AddHours( hour ).Subtract( System.DateTime.Now ).TotalSeconds) );
		ScheduleLocalNotification( notif, time );
	}

	private void SchedulePotentialTournamentNotif()
	{
		if ( TournamentDataManager.instance == null )
		{
			return;
		}

		// Only players with winnings in an active tournament get a notice scheduled for when it
		// ends.
		if ( TournamentDataManager.instance.TournamentActive( false ) && TournamentDataManager.instance.GetCurrentWinnings() > 0 )
		{
			if ( TournamentDataManager._data != null )
			{
				System.TimeSpan delta = TournamentDataManager._data.endTime.Subtract( System.DateTime.Now );
				string msg = "Tournament \"" + TournamentDataManager._data.displayName + "\" has ended.";

				ScheduleLocalNotification( msg, (int)delta.TotalSeconds );
			}
		}
	}

	string NotifTimeString( int secondsUntilNotif )
	{
		System.DateTime now = System.DateTime.Now;
		System.DateTime newDate = now.AddSeconds( secondsUntilNotif );
		System.TimeSpan timeDiff = newDate.Subtract(System.DateTime.Now);

		int days = timeDiff.Days; 
		int Hours = timeDiff.Hours;
		int mins = timeDiff.Minutes;
		int secs = timeDiff. Seconds;

		string strRet = string.Empty;

		if (days >= 1) {
			Hours = timeDiff.Hours;
			strRet += days.ToString () + ":";
		}

		if (Hours >= 1) { 
			strRet += Hours.ToString () + ":";
		}

		strRet += mins.ToString () + ":";
		strRet += secs.ToString ();

		// continue with date
		now = System.DateTime.Now;
		newDate = now.AddSeconds( secondsUntilNotif );
		strRet = strRet + "     " + newDate.ToShortDateString() + " " + newDate.ToShortTimeString();

		return strRet;
	}

	private void ScheduleLocalNotification( string msg, int secondsUntilNotif, string extraData = null, bool throwAwayIfNight = false )
	{
		if ( _testNotifs )
		{
			// Test mode reschedules every notification to 15 to 59 seconds from now.
			secondsUntilNotif = UnityEngine.Random.Range( 15, 60 );
		}
		FC.Debug.LogFormat("ScheduleLocalNotification: secs({0}): {1}", secondsUntilNotif,msg);
		msg = AddFirstNameToMsg( msg );

		// Night times are only dropped when throwAwayIfNight is set; by default they are scheduled
		// anyway.
		if ( !IsDaytimeHours( secondsUntilNotif ) ) // If currently in the middle of the night
		{
			if ( throwAwayIfNight ) // and don't send if middle of the night
			{
				return;
			}
		}

		DeviceNotifs.ScheduleLocalNotification( msg, secondsUntilNotif );
	}

	internal void AfterLoaded()
	{
		StartCoroutine( DelayedStart() );

		//tuning data might get downloaded before we login your account (most likely as tuning is not linked to accounts)
		TuningDataManager.instance.AddOnGotTuningDataCallback( GotTuningData );
	}

	void GotTuningData( TuningData tuningData )
	{
		if ( TuningDataManager.instance._tuningDataDownloaded )
		{
			CreateNotifShuffleBags( tuningData );
			CreateLocalNotifications();
		}
	}
}

public class BrainPrefab : MonoBehaviour
{
	public PlatformResolutionPlatform _platformResolution;
}

public static class DeviceNotifs
{
	static bool _registeredForPushResponse;
	static bool _sentSuccessTrackingEvent;
	static bool _sentFailTrackingEvent;
	public static string _pushToken;

	static bool _init = false;

	public static void Init()
	{
		_init = true;
		Pushwoosh.ApplicationCode = "YOUR_PUSHWOOSH_APP_CODE";
		Pushwoosh.GcmProjectNumber = "YOUR_GCM_PROJECT_NUMBER";
		Pushwoosh.Instance.OnRegisteredForPushNotifications += RegisteredForPushSuccess;
		Pushwoosh.Instance.OnFailedToRegisteredForPushNotifications += RegisteredForPushFail;

		OnResumeFromPause();
	}

	public static void RegisterForPushNotifications()
	{
		// Underage accounts are never registered for push.
		if (DataPersister.instance._data.IsUnderAge())
		{
			FC.Debug.Log("RegisterForPush: no. underage");
			return;
		}//some kids may still have those anonymous accounts as their first accounts


		// If Pushwoosh gives no answer within 60 seconds, a "timeout" failure is reported.
		UiManager.instance.StartCoroutine(RegisteredForPushTimeout());
		Pushwoosh.Instance.RegisterForPushNotifications();
	}

	static void RegisteredForPushSuccess(string token)
	{
		_pushToken = token;
		_registeredForPushResponse = true;
		
		// Only the first success in a process run is tracked, though the token is always updated.
		if( _sentSuccessTrackingEvent ) { return; }

		_sentSuccessTrackingEvent = true;

		FC.Debug.LogFormat( "DeviceNotifs: RegisteredForPushSuccess! token({0}) HWID({1})", token, Pushwoosh.Instance.HWID );

		TrackingEngine.UploadEvent(new TrackingEvent(TrackingEventCategory.channel){sub1 = TrackingEventSub1.notification_register,
			sub6 = TrackingEventSub6.success.ToString(), txt_val = string.Format("{0},{1}", token, Pushwoosh.Instance.HWID)}, true);
		RemoteSaves.instance.UploadUserTrackingData();

		Brain.instance.StartCoroutine(WaitForLoaded());
	}

	static IEnumerator WaitForLoaded()
	{
		while (UiManager.instance == null || UiManager.instance._fullyLoaded == false)
		{
			yield return null;
		}
	}

	public static void RegisteredForPushFail(string error)
	{
		FC.Debug.Log("RegisterForPushFail: " + error);

		_registeredForPushResponse = true;

		if ( _sentFailTrackingEvent ) { return; }

		_sentFailTrackingEvent = true;

		TrackingEngine.UploadEvent(new TrackingEvent(TrackingEventCategory.channel){sub1 = TrackingEventSub1.notification_register,
			sub6 = TrackingEventSub6.fail.ToString()}, true);
	}

	public static void ClearNotificationsAndBadge()
	{
		if (!_init)
		{
			return;
		}
		Pushwoosh.Instance.ClearNotificationCenter();
		Pushwoosh.Instance.ClearLocalNotifications();
		Pushwoosh.Instance.SetBadgeNumber(0);
	}

	private static int GetBadgeCount() {
		int badgeCount = 0;

		// We don't care about badges

		return badgeCount;
	}

	public static void ScheduleLocalNotification( string msg, int secondsUntilNotif )
	{
		// Before Init has run, Pushwoosh isn't configured, so scheduling does nothing.
		if ( !_init ) return;
		Pushwoosh.Instance.ScheduleLocalNotification(msg, secondsUntilNotif);
	}

	static IEnumerator RegisteredForPushTimeout()
	{
		yield return new WaitForSeconds(60);
		if (!_registeredForPushResponse)
		{
			RegisteredForPushFail("timeout");
		}
	}

	static IEnumerator OnGotLaunchOptionsCor( string payload )
	{
		yield return new WaitForSeconds(5f);

		// Checks every 5 seconds until the game is fully loaded, then handles the payload.
		while( !Brain.FullyLoaded ) { yield return new WaitForSeconds( 5f ); }

		OnGotLaunchOptions(payload);
	}

	public static void OnGotLaunchOptions(string payload)
	{
		if ( string.IsNullOrEmpty( payload ) ) { return; }
		
		FC.Debug.Log( "OnGotLaunchOptions: " + payload );

		// Data isn't ready yet, so the payload is retried later from a coroutine on the Brain.
		if ( DataPersister.instance == null )
		{
			if ( Brain.instance == null )
			{
				FC.Debug.LogError( "OnGotLaunchOptions: Brain.instance was null!" );
				return;
			}
			Brain.instance.StartCoroutine( OnGotLaunchOptionsCor( payload ) );
			return;
		}

		string msg = null;
		var payloadDict = Facebook.MiniJSON.Json.Deserialize(payload) as Dictionary<string, object>;
		if (payloadDict != null)
		{
			object title = null;
			if (payloadDict.TryGetValue("title", out title) && title != null && title is string)
			{
				msg = title as string;
				FC.Debug.Log("OnGotLaunchOptions: parsed msg from payload: " + msg);
			}
		}
			
		//censoring first name
		if (string.IsNullOrEmpty(DataPersister.instance._FirstName) == false)
		{
			payload = payload.Replace(DataPersister.instance._FirstName, "FirstName");
			if(StringExtensions.IsNotEmpty(msg))
			{
				msg = msg.Replace(DataPersister.instance._FirstName, "FirstName");
			}
		}

		//pushwoosh
		TrackingEngine.UploadEvent(new TrackingEvent(TrackingEventCategory.channel){sub1 = TrackingEventSub1.notification, txt_val = payload,
			sub5 = msg, sub6 = TrackingEventSub6.click.ToString(), cnt = 1}, true);

		// Clearing the launch notification stops it from being reported again on the next resume.
		Pushwoosh.Instance.ClearLaunchNotification();
	}

	internal static void OnResumeFromPause()
	{
		if (!_init)
		{
			return;
		}
		OnGotLaunchOptions(Pushwoosh.Instance.GetLaunchNotification());
	}

	internal static void ClearNotifs()
	{
		ClearNotificationsAndBadge();
	}

	internal static void Unregister()
	{
		Pushwoosh.Instance.UnregisterForPushNotifications();
	}
}
