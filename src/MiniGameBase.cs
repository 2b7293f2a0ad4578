using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// A bonus game started from the slot machine: MiniGameFlow instantiates the theme's prefab and
/// waits until its object is gone. The game rolls its outcome in Start and credits the model at
/// once; EndGame shows the win for the player to collect, gives the coins to the view, tells the
/// machine and destroys the game.
/// </summary>
public class MiniGameBase : MonoBehaviour
{
	/// <summary>
	/// Set while the theme's start screen still holds the game back.
	/// </summary>
	public static bool _blockMinigame;

	/// <summary>
	/// Raised when a bonus game's object is destroyed, its end.
	/// </summary>
	public static event Action _OnMinigameDestroyed;

	protected double _totalWinnings;
	protected bool _showCongratsDialog;

	/// <summary>
	/// The game's coin prize, given to the view when the win is collected.
	/// </summary>
	protected TreasurePrize _genericCoinPrize;

	// what the game's tracking event reports
	protected string _trackingName;
	protected double _trackingVal1;
	protected double _trackingVal2;

	protected virtual void Start()
	{
		SlotMachine.instance._inBonusGame = true;
		_genericCoinPrize = this.GetOrAddComponent<TreasurePrize>();
		_genericCoinPrize._type = TreasurePrizeType.CoinVariableAmount;
	}

	/// <summary>
	/// How the prefab's game settles a number of plays with no visuals (the gameplay simulator):
	/// their credits at the last bet; null when the prefab's game cannot.
	/// </summary>
	public static Func<int, double> GetCalculator(GameObject prefab)
	{
		BonusWheelGame wheelGame = prefab != null ? prefab.GetComponent<BonusWheelGame>() : null;
		if (wheelGame == null)
		{
			return null;
		}
		return wheelGame.GetWinnings;
	}

	/// <summary>
	/// Gives the game's coin prize to the model, the view or both.
	/// </summary>
	protected void HandlePrizes(SyncType syncType)
	{
		_genericCoinPrize.GivePrize(null, syncType, CreditBalanceModel.Giver.SlotMachineWin);
	}

	/// <summary>
	/// Ends the game after the delay: with showCongrats the win is shown until the player collects
	/// it, and its coins then go to the view; the machine is told and the game destroyed.
	/// </summary>
	protected IEnumerator EndGame(float delay, bool showCongrats)
	{
		yield return new WaitForSeconds(delay);

		if (showCongrats)
		{
			bool collected = false;
			Brain.instance.ShowGenericInfoMessage("You won " + _totalWinnings.ToString("N0") + " coins!", () => { collected = true; }, "COLLECT", "Congratulations!");
			// A dialog the game does not show now cannot be collected; the win goes on without it.
			collected |= DownloadingAndErrorDialog.GetInstance(DownloadingAndErrorDialog.DialogState.Info) == null;
			while (!collected)
			{
				yield return null;
			}

			_genericCoinPrize.SetQuantity(_totalWinnings, true);
			HandlePrizes(SyncType.View);
		}

		ZENLANIX.Debug.LogFormat("{0}: ended, won {1}", _trackingName, _totalWinnings);
		TrackingEngine.UploadEvent(new TrackingEvent(TrackingEventCategory.collect)
		{
			sub3 = _trackingName,
			machine = SlotMachine.instance._themeId,
			val = _trackingVal1,
			val2 = _trackingVal2,
		});

		SlotMachine.instance.RunOnEndMinigame(this, _genericCoinPrize, showCongrats);
		Destroy(gameObject);
	}

	void OnDestroy()
	{
		if (_OnMinigameDestroyed != null)
		{
			_OnMinigameDestroyed();
		}
	}
}
