using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The bonus meter on the machine: a bar of one part per point up to the trigger. A spin's bonus
/// points fly from their symbols into it, points the party gives fly from the player's seat
/// (FakeSocialSlotsParty), a full meter says the bonus is ready; a bonus game started while idle
/// starts the meter again, and the bar shows the meter once the game has been played. The bonus
/// credits gathered show beside it.
/// </summary>
public class SuperMonkeyBonusTriggerView : MonoBehaviour
{
	public static SuperMonkeyBonusTriggerView instance;

	/// <summary>
	/// The window that says the bonus is ready.
	/// </summary>
	public const string BONUS_READY_TOOLTIP = "smb-bonus-ready-tooltip";

	public ProgressBarWithGameObjects _bonusProgressBar;
	public Projectiles _pointsSpew;
	public TextBoxProxy _boardText;
	public TextBoxProxy _creditsText;

	/// <summary>
	/// Seconds between the flights of a spin's points.
	/// </summary>
	public float _spewInterval = 0.2f;

	SuperMonkeyBonusTrigger _trigger;
	CustomBonusPoints _cbp;

	void Awake()
	{
		instance = this;
	}

	void Start()
	{
		SlotMachineModel model = SlotMachine.instance._model;
		_trigger = model.GetCustomMechanics<SuperMonkeyBonusTrigger>();
		_cbp = model.GetCustomMechanics<CustomBonusPoints>();
		_trigger._onGiveIdleSocialPoints += OnGiveIdleSocialPoints;
		MiniGameBase._OnMinigameDestroyed += OnMinigameDestroyed;
		FakeSocialSlotsParty._instance.OnStartBonusGameWhileIdle += OnStartBonusGameWhileIdle;
		_bonusProgressBar.UpdateViewInstant(SuperMonkeyBonusTrigger._currentPoints, false, true);
		ShowCredits();
	}

	void OnDestroy()
	{
		if (_trigger != null)
		{
			_trigger._onGiveIdleSocialPoints -= OnGiveIdleSocialPoints;
		}
		MiniGameBase._OnMinigameDestroyed -= OnMinigameDestroyed;
		if (FakeSocialSlotsParty._instance != null)
		{
			FakeSocialSlotsParty._instance.OnStartBonusGameWhileIdle -= OnStartBonusGameWhileIdle;
		}
		if (instance == this)
		{
			instance = null;
		}
	}

	void OnGiveIdleSocialPoints(int playerId, int points, bool startedMinigame, bool fromIdle)
	{
		FakeSocialSlotsParty._instance.OnBonusTrigger(this, playerId, startedMinigame, points, _boardText, fromIdle);
	}

	public void ShowBonusReadyToolTip()
	{
		WindowManager.instance.TryShowWindow(BONUS_READY_TOOLTIP);
	}

	/// <summary>
	/// The reels have landed: the credits the spin gathered show.
	/// </summary>
	public void OnReelsStopped()
	{
		ShowCredits();
	}

	/// <summary>
	/// The spin's points fly from their symbols into the bar, one part each; then the bar shows the
	/// meter, full when the spin won the bonus game.
	/// </summary>
	public IEnumerator OnReelsStopBlocking()
	{
		SpinResultSummary summary = SlotMachine.instance._model._currentSpinResultSummary;
		Dictionary<int, CustomBonusProgressSymbol> symbols;
		int points = 0;
		if (summary.TryGetMechanicData(CustomBonusPoints.POINTS_SYMBOLS, out symbols))
		{
			foreach (CustomBonusProgressSymbol symbol in symbols.Values)
			{
				if (symbol._type != CustomBonusProgressSymbolType.BonusPoints)
				{
					continue;
				}
				Vector3 from = ReelManagerView.instance.GetSymbols(symbol._position._reel)[symbol._position._position].transform.position;
				Vector3 to = _bonusProgressBar.GetNextObjectToFill(points).transform.position;
				_pointsSpew.Emit(from, to, new Projectiles.EmitParams().SetDelay(_spewInterval * points).OnHit(() => _bonusProgressBar.UpdateViewInstant(1, true)));
				points++;
			}
		}
		if (points > 0)
		{
			yield return new WaitForSeconds(_spewInterval * points + _pointsSpew._flightTime);
		}

		_bonusProgressBar.UpdateViewInstant(summary.WonBonusGame() ? _trigger._pointsForTrigger : SuperMonkeyBonusTrigger._currentPoints, false, true);
		ShowCredits();
	}

	/// <summary>
	/// The full meter started the bonus game while idle: it starts again (a spin's trigger has
	/// already started it again).
	/// </summary>
	void OnStartBonusGameWhileIdle()
	{
		_trigger.OnTriggeredBonusGame();
	}

	/// <summary>
	/// The bonus game is over: the bar shows the meter (and what the party gave meanwhile).
	/// </summary>
	void OnMinigameDestroyed()
	{
		_bonusProgressBar.UpdateViewInstant(SuperMonkeyBonusTrigger._currentPoints, false, true);
		ShowCredits();
	}

	void ShowCredits()
	{
		_creditsText.text = _cbp._credits.ToString("N0");
	}
}
