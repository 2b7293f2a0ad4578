/*
 * Runs the options window: Awake publishes the instance, Start registers LoadFromSavedData with
 * the data persister and sets up buttons from game state, and OnBeforeHide removes that callback
 * again. When saved data arrives, the sound and music toggles take their stored state and then get
 * handlers that write changes back to the persisted data, switch audio groups and upload a
 * settings tracking event. The button methods route to the paytable, purchases, Facebook login,
 * invites and quit flows, and many of them hide the window first. For admins, a debug button set
 * is also instantiated under _debugButtons.
 */
using UnityEngine;

//--------------------------------------------------------------------------------------------

public class OptionsScreen : WindowV2
{
	public static bool				_allowAdmin = true;
	/// <summary>
	/// Set in Awake, so it points to the most recently awakened window.
	/// </summary>
	public static OptionsScreen		instance;
	public static bool				_nonAutoFreeSpin;
	public static bool				_sendingFeedback;

	public SlideToggleControl		_musicToggle;
	public SlideToggleControl		_soundEffectToggle;
	public ToggleButton				_notificationsToggle;
	public Transform				_feedbackButton;
	public GameObject				_closeGameButton;
	public GameObject				_restorePurchasesButton;
	public GameObject				_reviewGameButton;
	public GameObject				_contactUsButton;
	public GameObject				_paytableButton;
	public NotificationBadge		_supportBadge;
	public TextBoxProxy				_version;
	public TextBoxProxy				_fbConnectButtonText;
	public GameObject				_debugButtons;
	public GameObject				_debugButtonsPrefab;
	/// <summary>
	/// Counts taps on SuperSecretGuidButton and is never reset, so once it passes 30, every further
	/// tap opens the composer.
	/// </summary>
	private int						_superSecretGuidButtonCounter;

	//--------------------------------------------------------------------------
	void Awake							()
	{
		instance						= this;
	}

	//--------------------------------------------------------------------------
	void Start							()
	{
		// The toggle handlers are attached inside this callback rather than here, so the toggles
		// are only wired up once data has loaded.
		DataPersister.instance.AddOnDataLoadedCallback( LoadFromSavedData );

		// The paytable button shows only when the window was opened over the slot machine, and
		// contact us shows only for payers.
		FCUtils.SafeSetStatus			( _paytableButton, UiManager.instance._parentState == UiState.SlotMachine );
		
		FCUtils.SafeSetStatus			( _contactUsButton, Brain.instance.IsPayer() );
		
		string connectText				= SocialNetworkFacebook._loggedIn ? "Connected" : "Connect";
		TextBoxProxy.SafeSetText		( _fbConnectButtonText, connectText );
		
		TextBoxProxy.SafeSetText		( _version, AppVersion.fullVersionStr );

		// Badges
		LobbyTopBar.instance.UpdateCustomerSupportBadgeCount();
		
		// override logic for meta
		if( _debugButtons != null )
		{
			// The debug row follows the admin flag. The cheat prefab is parented with
			// worldPositionStays false so that it takes the layout of _debugButtons.
			_debugButtons.SetActive		( DataPersister.IsAdmin );

			if ( DataPersister.IsAdmin && _debugButtonsPrefab != null )
			{
				var cheatButtons		= Instantiate( _debugButtonsPrefab );
				cheatButtons.transform.SetParent( _debugButtons.transform, false );
			}
		}
	}

	//--------------------------------------------------------------------------
	protected override void OnBeforeShow	()
	{
	}

	//--------------------------------------------------------------------------
	protected override void OnBeforeHide	()
	{
		base.OnBeforeHide();
		// Undoes the data loaded registration made in Start.
		DataPersister.instance.RemoveOnDataLoadedCallback( LoadFromSavedData );
	}

	//--------------------------------------------------------------------------
	private void LoadFromSavedData		(PersistedData d)
	{
		// Soundfx
		if( _soundEffectToggle != null )
		{
			// The saved state is applied before the handler is attached, so loading does not run
			// SoundTogglePressed, persist the value again or upload tracking.
			_soundEffectToggle.SetState	( d.sounds, true, true );
			_soundEffectToggle._onToggle += SoundTogglePressed;
		}

		// Music
		if( _musicToggle != null )
		{
			_musicToggle.SetState		( d.music, true, true );
			_musicToggle._onToggle		+= MusicTogglePressed;
		}

		// notifications
		if( _notificationsToggle != null )
		{
			// The notifications toggle gets no saved state here; only its press handler is
			// attached.
			_notificationsToggle._onPressEvent	+= NotificationsTogglePressed;
		}
	}

	//--------------------------------------------------------------------------
	private void MusicTogglePressed		( bool status )
	{
		// The persisted flag is set first; the rest of the method only changes playback and
		// tracking.
		DataPersister.instance._data.music	= status;

		// fade out music
		MusicController.instance.FadeMusic	( 0.0f, false, 0.0f, 0 );

		// update the music group
		AudioPlayer.instance.SetGroupEnabled( AudioPlayer.SoundGroup.Music, status );
	
		// play the first music when music toggle is pressed
		if ( status ) 
		{
			// play music correctly
			if ( GameSettings.instance._isClassic && !GameSettings.instance._isLights || UiManager.instance._parentState == UiState.FrontScreen )
			{
				UiManager.instance.PlayFirstMusic();
			}
			else if ( SlotMachine.instance._themeConfig != null && SlotMachine.instance._themeConfig._music != null )
			{
				MusicController.instance.PlayMusic	( 0, false );
			}
			else if ( GameSettings.instance._isLights )
			{
				MusicController.instance.Play		( AudioPlayer.instance._globalAudio._inGameAmbience, false, 0, 100, 0.25f );
			}
		}

		// return max volume for the need of fade in
		MusicController.instance.FadeMusic( 0.0f, true, 0, 0 );

		// tracking
		TrackingEngine.UploadEvent( new TrackingEvent( TrackingEventCategory.settings ){ sub2 = TrackingEventSub2.music, sub6 = status?TrackingEventSub6.on.ToString():TrackingEventSub6.off.ToString(), cnt = 1 } );
	}

	//--------------------------------------------------------------------------
	private void SoundTogglePressed		( bool status )
	{
		DataPersister.instance._data.sounds = status;
		
		// update the sound group
		AudioPlayer.instance.SetGroupEnabled( AudioPlayer.SoundGroup.Important, status );
		
		// check for when looning on, playing sound again
		if ( status )
		{
			// The click plays only when sounds are turned on, after the Important group has been
			// enabled, so it can be heard.
			AudioPlayer.instance.PlaySoundEffect( AudioPlayer.instance._globalAudio._uiButtonClick );
		}

		// tracking
		TrackingEngine.UploadEvent( new TrackingEvent( TrackingEventCategory.settings ){ sub2 = TrackingEventSub2.sound, sub6 = status?TrackingEventSub6.on.ToString():TrackingEventSub6.off.ToString(), cnt = 1 } );
	}

	//--------------------------------------------------------------------------
	private void NotificationsTogglePressed( bool status )
	{
		BrainForPausing.instance.ToggleNotifications( status );
	}
	
 	//--------------------------------------------------------------------------
	public void ShowPaytable				()
	{
		// go to paytable page depending on tournament situations.
		PaytablePage.Layout defaultPage		= PaytablePage.Layout.Paytable;
		// Tournament pages are chosen only when the player can play in a tournament and the game
		// is not classic; for example, a classic game with an active tournament still opens
		// Layout.Paytable.
		if ( TournamentDataManager.instance.CanPlayInTournament() && 
			 !GameSettings.instance._isClassic )
		{
			defaultPage						= TournamentDataManager.instance.ProgressiveTournamentActive() ? PaytablePage.Layout.Tournament_Progressive : PaytablePage.Layout.Tournament;
		}

		UiManager.instance.ShowPaytable		( defaultPage, 0 );
		
		TryHide								();
	}
	
	//--------------------------------------------------------------------------
	public void RestorePurchasesButtonPressed()
	{
		IAPManager.instance.RestorePurchases ();
	}

 	//--------------------------------------------------------------------------
	public void QuitButtonPressed			()
	{
		// Tracking is uploaded before the window hides and before the quit flow runs.
		TrackingEngine.UploadEvent			( new TrackingEvent( TrackingEventCategory.dialog ){ sub2 = TrackingEventSub2.options, sub5 = TrackingEventSub5.close.ToString(), cnt = 1 } );
		TryHide								();

		UiManager.instance.QuitButtonPressed();
	}
	
	//--------------------------------------------------------------------------
	public void FeedbackButtonPressed		()
	{
		FeedbackButtonPressed       ( null, "Options Screen" );
    }

	//--------------------------------------------------------------------------
	public void FaqButtonPressed			()
	{
		ShowFaq						        ( "OptionsScreen", "Button" );
	}

	//--------------------------------------------------------------------------
	public void Clicked_Age					()
	{
		TryHide								();
		LobbyTopBar.instance.ShowAgeScreen	( true );
	}
	
	//--------------------------------------------------------------------------
	public void Clicked_RateUs				()
	{
		// Adds 100000000 credits through the credit balance, tagged with Giver.SlotMachineWin; no
		// rating page is opened here.
		Brain.instance._credits.AddCredits	( 100000000, true, CreditBalanceModel.Giver.SlotMachineWin, 0, true );
	}
	
	//--------------------------------------------------------------------------
	public void Clicked_GetHelp				()
	{
		// Writes VIP points and XP level straight into _pd, with no other call made.
		Brain.instance._pd.vipPoints		= 100000000;
		Brain.instance._pd.xpLevel			= 101;
	}

	//--------------------------------------------------------------------------
	public void FanPageButtonPressed		()
	{
		// Adds 100000 to the gem balance with Giver.Other; no fan page is opened here.
		Brain.instance._gems.AddCredits		( 100000, true, CreditBalanceModel.Giver.Other, 0, true);
	}

	//--------------------------------------------------------------------------
	public void ReviewButtonPressed			()
	{
		TrackingEngine.UploadEvent			( new TrackingEvent( TrackingEventCategory.dialog ){ sub2 = TrackingEventSub2.options, sub5 = TrackingEventSub5.rate.ToString(), cnt = 1 } );
		
		bool maybeLater = false;
		// Opens the Play Store review page with maybeLater set to false.
		EtceteraAndroid.openReviewPageInPlayStore(maybeLater);
	}

	//--------------------------------------------------------------------------
	public void FacebookButtonPressed		()
	{
        // _isDorbetor games log in directly through SocialNetworkFacebook once tuning data is
        // present. Other games track the click and hand off to the lobby bottom bar, or show a
        // dialog when the player is already logged in.
        if ( GameSettings.instance._isDorbetor )
        {
            if ( !TuningDataManager.instance._tuningDataDownloaded )
            {
                // Returns without feedback while tuning data is missing, so the button does
                // nothing until the data arrives.
                return;
            }

            SocialNetworkFacebook.FacebookLogin( delegate( string firstName, string id ) 
                {
                    FC.Debug.Log( "Sidebar: FB connect success! firstName=" + firstName + ", id=" + id );
					// The label changes only on success and only if it is assigned; failures are
					// just logged.
					if ( _fbConnectButtonText != null )
					{
						_fbConnectButtonText.text = "Connected";
					}
                },
                delegate( string s ) { FC.Debug.LogError( "Sidebar: FB connect error! " + s ); }, 
                false );
        }
        else
        {
            if ( !SocialNetworkFacebook._loggedIn )
            {
                TrackingEngine.UploadEvent( new TrackingEvent( TrackingEventCategory.dialog ) { sub2 = TrackingEventSub2.options, sub5 = TrackingEventSub5.facebook.ToString(), sub6 = TrackingEventSub6.click.ToString(), cnt = 1 } );
                LobbyBottomBar.instance.ConnectToFB( "options" );
                TryHide( true );
            }
            else
            {
                // The dialog's button text depends on a game settings flag.
                string button = GameSettings.instance._isSlotsVacation ? "OK" : "Okay!";
                UiManager.instance.ShowGenericDialog( "Facebook", "You are already connected to Facebook", null, button, string.Empty, true );
            }
        }
	}

	//--------------------------------------------------------------------------
	public void EmailFriendButtonPressed	()
	{
		// The window is hidden first, then the event is tracked, then the email invite is started.
		TryHide								(true);
		TrackingEngine.UploadEvent			( new TrackingEvent( TrackingEventCategory.dialog ){ sub2 = TrackingEventSub2.options, sub5 = TrackingEventSub5.email.ToString(), cnt = 1 } );
		InviteFriends.EmailFriendButtonPressed	();
	}

	//--------------------------------------------------------------------------
	public void TextFriendButtonPressed		()
	{
		// Same order as the email invite, with an sms tracking value.
		TryHide								(true);
		TrackingEngine.UploadEvent			( new TrackingEvent( TrackingEventCategory.dialog ){ sub2 = TrackingEventSub2.options, sub5 = TrackingEventSub5.sms.ToString(), cnt = 1 } );
		InviteFriends.TextFriendButtonPressed	();
	}

	//--------------------------------------------------------------------------
	public static void FeedbackButtonPressed( string context1, string context2 )
	{
		ShowFaq( context1, context2 );
	}

	//--------------------------------------------------------------------------
	public static void ShowFaq( string context1, string context2 )
	{
		FC.Debug.Log( "OptionsScreen.ShowFaq" );

        FC.Debug.LogError("ShowFaq: NO HELP IS SETUP!! this needs to be fixed!");
	}

	//--------------------------------------------------------------------------
	static void ShowAlert					(string title, string message)
	{
		// Shows a native Android alert with a single OK button.
		EtceteraAndroid.showAlert( title, message, "OK" );
	}

	//--------------------------------------------------------------------------
	public static void SendFeedback			( string errorText = null, string extraText = null )
	{
		FC.Debug.Log( "OptionsScreen.SendFeedback (ask for help)" );
	}
	
	//--------------------------------------------------------------------------
	private void SuperSecretGuidButton		()
	{
		_superSecretGuidButtonCounter++;
		// The counter must exceed 30, so the first tap that opens the composer is the 31st.
		if ( _superSecretGuidButtonCounter > (30) )
		{
			string to					= "feedback@studio.example";
			// The subject carries the persisted guid of this install.
			string subject				= "guid: " + DataPersister.instance._data.guid;
			string body					= "9876554321.  ALL HAIL MAGIC BONUS CASINO!  EVEN MORE SLOTTIER THAN SLOTS VACATION!";

			// Portrait is enabled before the native email composer opens.
			SocialNetworkFacebook.SetPortraitEnabled();

			EtceteraAndroid.showEmailComposer( to, subject, body, false );
		}
	}
}
