/*
 * Runs the bonus mini game after a spin that awarded minigame plays in a theme that has a bonus
 * game. Under the gameplay simulator, ShouldRun settles the bonus at once: it calls the prefab's
 * calculator, credits the result and then declines to run. Otherwise ReelsHaveStopped locks the UI
 * and shows the trigger paylines and sound. It then waits, either through a short delay the player
 * can skip or through the theme's start screen. Finally it instantiates the bonus game and waits
 * for that object to be destroyed before it restores the buttons and the results state.
 */
using System.Collections;
using UnityEngine;

public class MiniGameFlow : FlowMechanics, IRequireSlotMachine, IRequireUiManager
{
	[System.Serializable]
	public class Settings
	{
		public bool _showPaylines = true;
		public float _startDelay = 1.5f;
		public float _startScreenDelay = 1;
	}
	
	[SerializeField] private Settings _settings = new Settings();
	
	public override bool _runDuringBankroll { get { return true; } }
	
	public GameSettings _gameSettings { get; set; }
	public SlotMachine _slotMachine { get; set; }
	public UiManager _uiManager { get; set; }
	public SlotMachineModel _model { get; set; }
	public AudioPlayer _audio { get; set; }
	public PaylineController _paylines { get; set; }
	
	/// <summary>
	/// Caches the dependencies from the owning flow and the singletons; ShouldRun and
	/// ReelsHaveStopped read these, so Init must run first.
	/// </summary>
	public override void Init(SlotMachineFlow flow)
	{
		base.Init(flow);
		_gameSettings = Core.Get<GameSettings>();
		_slotMachine = _flow._slotMachine;
		_model = _slotMachine._model;
		_uiManager = UiManager.instance;
		_audio = AudioPlayer.instance;
		_paylines = PaylineController.instance;
	}

	public override bool ShouldRun()
	{
		SpinResultSummary summary = _model._currentSpinResultSummary;

		if (summary._minigamePlays == 0 ||
		    !_model._themeConfig.HasBonusGame())
		{
			return false;
		}
			
		// Listeners can block the mini game even when plays were won.
		if (!_slotMachine.EmitShouldStartMinigame())
		{
			return false;
		}
		
		if (SlotMachine.instance._gameplaySimulator)
		{
			var calculator = MiniGameBase.GetCalculator(_model._themeConfig.GetBonusGamePrefab());
			if (calculator != null)
			{
				double credits = calculator(summary._minigamePlays);

				// With _bonus100 set, the calculator runs 100 times in total and the sum is
				// divided by 100, so the mean is credited once; for example, results that average
				// 2500 credit 2500.
				if (DebugGameplayTracker.instance._bonus100)
				{
					for (int i = 0; i < 99; i++)
					{
						credits += calculator(summary._minigamePlays);
					}

					credits /= 100;
				}
				
				Brain.instance._credits.AddCredits(credits);
				CreditBalance.instanceTotalCredits.AddCredits(credits);
				DebugGameplayTracker.instance.AddBonusGameWin(credits);
				
				// One TreasurePrize component on this object is reused and overwritten by each
				// simulated bonus.
				TreasurePrize prize = this.transform.GetOrAddComponent<TreasurePrize>();
				prize._quantity = credits;
				prize._type = TreasurePrizeType.CoinVariableAmount;
				SlotMachine.instance.RunOnEndMinigame(null, prize);
			}

			// In simulator mode ReelsHaveStopped never runs, whether or not a calculator was
			// found.
			return false;
		}

        return true;
	}
	
	public override IEnumerator ReelsHaveStopped()
	{
		BrainForPausing.instance.EndFpsTracking();

		_slotMachine.ChangeState(SlotMachine.State.MinigGame);
		
		// disable ui game buttons
		_uiManager.SetUiButtonStatus(false);
		_uiManager.SetSlotMachineButtonStatus(false);

		//Wait a moment for the player to see the results before the transition
		if (_settings._showPaylines)
		{
			_paylines.ShowPaylineResults(_model._currentSpinResultSummary._minigamePaylines, false, false, false);
		}

		if (_slotMachine.EmitShouldPlayBonusGameWinAccent())
		{
			FCSoundClip toBonusSound = _audio._globalAudio._defaultToBonusSound;
			if (FCSoundClip.IsValid(toBonusSound))
			{
				_audio.PlaySoundEffect(toBonusSound);
			}
		}

		// minigame not have own bonus game start screen - wait for user to see results or click to start
		if (_model._themeConfig._bonusStartScreenPrefab == null)
		{
			float waitStart = Time.unscaledTime;
			// Waits up to _startDelay seconds of unscaled time; touches in the first 0.3 seconds
			// are ignored, and a later touch ends the wait early.
			while (Time.unscaledTime - waitStart < _settings._startDelay)
			{
				yield return null;
				if (Time.unscaledTime - waitStart >= 0.3f && UserClicked())
				{
					break;
				}
			}
		}

		// instantiate bonus game start screen if there is one
		if (_model._themeConfig._bonusStartScreenPrefab != null)
		{
			ZENLANIX.Debug.Log("MiniGameFlow: show start screen");
			_audio.PlaySoundEffect(_audio._globalAudio._bonusEntranceBgm);

			yield return new WaitForSeconds(_settings._startScreenDelay);

			// blockBonusGame holds this coroutine until the screen raises OnShowDescriptionPage.
			// The static MiniGameBase._blockMinigame is a separate flag that only OnShowStartPage
			// clears, so the bonus game below can be instantiated while it is still set.
			bool blockBonusGame = true;
			MiniGameBase._blockMinigame = true;

			var staticScreen = GameObject.Instantiate(_model._themeConfig._bonusStartScreenPrefab);

			staticScreen.OnShowDescriptionPage += () => 
			{ 
				blockBonusGame = false;
			};

			staticScreen.OnShowStartPage += () => 
			{ 
				MiniGameBase._blockMinigame = false;
			};

			staticScreen.Show();

			// The loop continues until the start screen raises OnShowDescriptionPage.
			while (blockBonusGame)
			{
				yield return null;
			}
		}
		
		ZENLANIX.Debug.LogFormat("MiniGameFlow: trying to start {0}", _model._themeConfig._bonusGameType);
		GameObject gameGO = _model._themeConfig.InstantiateBonusGame();
		if (gameGO != null)
		{
			MiniGameBase miniGame = gameGO.GetComponent<MiniGameBase>();
			if (miniGame != null)
			{
				ZENLANIX.Debug.Log("MiniGameFlow: starting ");
				// The mini game controls its own lifetime; this flow resumes only after the
				// instantiated object is destroyed.
				while (gameGO != null)
				{
					yield return null;
				}
			}
			else
			{
				ZENLANIX.Debug.LogError("MiniGameFlow: MiniGameBase component not found");
			}
		}
		else
		{
			ZENLANIX.Debug.LogError("MiniGameFlow: not instantiated");
		}

		// This is reached after success and after both error paths, so the buttons come back even
		// when the bonus game did not start.
		_uiManager.SetUiButtonStatus(true);
		_uiManager.SetSlotMachineButtonStatus(true);
		_slotMachine.ChangeState(SlotMachine.State.HandlingResults);

		ZENLANIX.Debug.Log("MiniGameFlow: showing done");
	}
	
	private bool UserClicked()
	{
		// Only touches count; mouse clicks are not checked.
		if (Input.touchCount > 0)
		{
			return true;
		}

		return false;
	}
}
