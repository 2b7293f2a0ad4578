using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// "Click" means a spin, we don't want to implicate mouse clicks here.
/// </summary>
public class BonusWheelGame : MiniGameBase
{
    public GameObject _bonusWheelPrefab;

    public TextAsset _configWeights;
    URandom.ShuffleBagCollection<int> _prizeWeights;
    List<double> _prizes;

    double _jackpotAmount;
    bool _jackpotMode;

    iWheel _wheel;

    /// <summary>
    /// Outcomes are rolled here from the weighted bag, and credits are added at once, before the
    /// wheel spins. The wheel only plays back what was chosen.
    /// </summary>
    protected override void Start()
    {
        base.Start();
        TournamentDataManager tournamentData = TournamentDataManager.instance;
        // Jackpot mode needs the theme to allow overriding the jackpot, and the player must be
        // able to win the progressive.
        _jackpotMode = SlotMachine.instance                                         && 
                       SlotMachine.instance._themeConfig                            &&
                       SlotMachine.instance._themeConfig._canOverrideJackpot        &&
                       tournamentData != null                                       && 
                       tournamentData.CanWinProgressive();

        ParseWeightsFile(_configWeights.text);
        
        var betAmount = SlotMachine.instance._model._lastBetAmount;
        int minigamePlays = SlotMachine.instance._lastSpinResultSummary._minigamePlays;

        List<int> winLocations = new List<int>();
        _totalWinnings = 0.0;               //if we don't care about the credits, we can validate them on the server
        for (int i = 0; i < minigamePlays; i++)
        {
            int prizeLocation = _prizeWeights.Next();
            winLocations.Add(prizeLocation);
            _totalWinnings += (_prizes[prizeLocation] * betAmount);
        }

        _wheel = Instantiate(_bonusWheelPrefab).GetComponent<iWheel>();
        // A wheel that animates prize amounts starts from the raw multipliers, and the bet is
        // applied later as its multiplier. Otherwise the values are scaled by the bet here.
        if (_wheel.WillAnimatePrizeAmounts())
        {
            _wheel.Init(_prizes.Select(x => x).ToArray(), false);
        }
        else
        {
            _wheel.Init(_prizes.Select(x => x * betAmount).ToArray(), false);
        }

        // With no play there is no win for a jackpot to replace, and it is not claimed.
        if (_jackpotMode && winLocations.Count > 0)
        {
            _jackpotAmount = TournamentDataManager.instance.TryClaimProgressiveGift();

            // A positive jackpot replaces the last rolled win. Its credits are removed and the
            // spin is pointed at slice 0, the jackpot slice.
            if (_jackpotAmount > 0d)
            {
                //Turn off ticking up, but only if the value only exists for the jackpot
                JackpotCounterManager.instance._blockUpdateKeys.Add(TournamentDataManager._data.key, _jackpotAmount);

                //Cancel the last win because we've maybe stolen the jackpot
                int lastWin = winLocations.Count - 1;
                _totalWinnings -= _prizes[winLocations[lastWin]] * betAmount;
                winLocations[lastWin] = 0;
            }
        }

        _wheel.SetWinningSlice(winLocations.ToArray());
        _wheel.OnAllSpinsComplete += WheelOnOnSpinComplete;

        Brain.instance._credits.AddCredits(_totalWinnings, false, CreditBalanceModel.Giver.SlotMachineWin);

        _trackingName = "WheelBonusGame";
        _trackingVal1 = _totalWinnings;
        _trackingVal2 = minigamePlays;
    }

    /// <summary>
    /// This rolls again from a newly built bag and overwrites _totalWinnings, but shows no wheel.
    /// </summary>
    public double GetWinnings(int minigamePlays)
    {
        ParseWeightsFile(_configWeights.text);
        var betAmount = SlotMachine.instance._model._lastBetAmount;

        List<int> winLocations = new List<int>();
        _totalWinnings = 0.0;               //if we don't care about the credits, we can validate them on the server
        for (int i = 0; i < minigamePlays; i++)
        {
            int prizeLocation = _prizeWeights.Next();
            winLocations.Add(prizeLocation);
            _totalWinnings += (_prizes[prizeLocation] * betAmount);
        }
        return _totalWinnings;
    }
    
    void WheelOnOnSpinComplete(double winAmount)
    {
        StartCoroutine(EndBonusGame());
    }

    IEnumerator EndBonusGame()
    {
        // Ending waits while the controller holds the bonus open.
        while (BonusWheelGameController._blockingEndOfBonusGame)
        {
            yield return 1;
        }

        if (_jackpotMode && _jackpotAmount > 0d)
        {
            JackpotCounterManager.instance._blockUpdateKeys.Remove(TournamentDataManager._data.key);

            UiManager.instance.ShowJackpotWinnerWindow(_jackpotAmount);
            _showCongratsDialog = false;
            _genericCoinPrize.SetQuantity(_totalWinnings, true);
            HandlePrizes(SyncType.View);
        }
        else
        {
            _showCongratsDialog = true;
        }

        StartCoroutine(EndGame(0.5f, _showCongratsDialog));
    }

    void ParseWeightsFile(string data)
    {
        if (string.IsNullOrEmpty(data))
        {
            return;
        }

        _prizes = new List<double>();
        // The file has three comma lines: the prize values, the weights for those prizes, then the
        // wheel layout as indexes into the first two lines.
        string[] lines = data.Split(HelperMethods.SPLIT_NEWLINES, System.StringSplitOptions.RemoveEmptyEntries);

        string[] prizes = lines[0].Split(new char[] { ',' });
        string[] weights = lines[1].Split(new char[] { ',' });

        string[] wheelArr = lines[2].Split(new char[] { ',' });
        int[] wheelIndexArr = new int[wheelArr.Length];
        for (int k = 0; k < wheelArr.Length; k++)
        {
            wheelIndexArr[k] = int.Parse(wheelArr[k]);
        }

        //Don't overwrite the config value
        if (_jackpotMode)
        {
            // In jackpot mode slice 0 is forced to -1 whatever the config says, which leaves it
            // out of the weighted bag so it is never rolled.
            wheelIndexArr[0] = -1;
        }

        _prizeWeights = new URandom.ShuffleBagCollection<int>(0, Brain.instance._rnd._rand); //Prints deprecated warning

        _prizes.Clear();
        foreach (int prizeIndex in wheelIndexArr)
        {
            if (prizeIndex == -1)
            {
                // This is the PROGRESSIVE!!!!! option -- it is a special index code that will be replaced later
                _prizes.Add(-1);
            }
            else
            {
                double value = double.Parse(prizes[prizeIndex], System.Globalization.CultureInfo.InvariantCulture);
                _prizes.Add(value);
                // The bag stores slice positions, not config indexes, so the same prize can sit on
                // several slices with separate weights.
                _prizeWeights.Add(_prizes.Count - 1, int.Parse(weights[prizeIndex]));
            }
        }
    }
}
