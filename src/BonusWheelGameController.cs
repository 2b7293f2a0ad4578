using System.Collections;
using UnityEngine;

/// <summary>
/// The wheel bonus game's screen beside BonusWheelGame: it brings the wheel in once no start
/// screen holds the game, has a wheel that animates its prizes count them up to the bet's amounts,
/// counts each spin's prize into the win text and holds the game's end (_blockingEndOfBonusGame)
/// until the last one has counted; the wheel leaves with the game.
/// </summary>
public class BonusWheelGameController : MonoBehaviour
{
	public static bool _blockingEndOfBonusGame;

	public TextBoxProxy _winText;
	public float _countUpTime = 1f;
	public float _multiplyDelay = 0.1f;
	public float _multiplyTime = 0.5f;

	BonusWheel _wheel;
	double _won;
	float _spinStart;

	IEnumerator Start()
	{
		_winText.text = "0";
		while (BonusWheel.instance == null || MiniGameBase._blockMinigame)
		{
			yield return null;
		}

		_wheel = BonusWheel.instance;
		_wheel.OnShowComplete += OnShowComplete;
		_wheel.OnSpinStart += OnSpinStart;
		_wheel.OnSingleSpinComplete += OnSingleSpinComplete;
		_wheel.Show();
	}

	void OnShowComplete()
	{
		if (_wheel.WillAnimatePrizeAmounts())
		{
			_wheel.MultiplyPrizes(SlotMachine.instance._model._lastBetAmount, _multiplyDelay, _multiplyTime,
				_wheel._showSpinButtonImmediately ? null : (System.Action)_wheel.ShowSpinButton);
		}
	}

	void OnSpinStart()
	{
		_spinStart = Time.time;
		// The last spin's landing would end the game: the end waits for its prize to count up.
		if (_wheel._currentSpin == _wheel._numSpins - 1)
		{
			_blockingEndOfBonusGame = true;
		}
	}

	void OnSingleSpinComplete(double prize)
	{
		ZENLANIX.Debug.LogFormat("BonusWheelGameController: spin {0} of {1} landed after {2:0.0} s on slice {3} (rolled {4}): {5}", _wheel._currentSpin + 1, _wheel._numSpins,
			Time.time - _spinStart, _wheel._lastPass, _wheel._targetSlice[_wheel._currentSpin], prize);
		// The jackpot slice (prize -1) pays through the jackpot window, not into the win.
		prize = System.Math.Max(prize, 0d);
		StartCoroutine(CountUp(_won, _won + prize, _wheel._currentSpin == _wheel._numSpins - 1));
		_won += prize;
	}

	IEnumerator CountUp(double from, double to, bool last)
	{
		for (float t = 0f; t < _countUpTime; t += Time.deltaTime)
		{
			_winText.text = (from + (to - from) * t / _countUpTime).ToString("N0");
			yield return null;
		}
		_winText.text = to.ToString("N0");

		if (last)
		{
			_blockingEndOfBonusGame = false;
		}
	}

	void OnDestroy()
	{
		_blockingEndOfBonusGame = false;
		if (_wheel != null)
		{
			_wheel.Hide();
		}
	}
}
