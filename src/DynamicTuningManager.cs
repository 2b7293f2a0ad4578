using System.Collections.Generic;
using JsonFx.Json;

/// <summary>
/// Brain's holder of the dynamic tuning rules the server's tuning data sends: before the board of
/// each paid spin is drawn, the first rule valid for the bet (its chance rolled) activates and
/// forces the odds of that spin. It also keeps the theme's forced win of the tuning (fw): its
/// paid spins since the last big win counted (in the save, so a restart keeps them) while the
/// player has done fewer quest objectives than its count, the next board forced a win of its type
/// once they reach its limit.
/// </summary>
public class DynamicTuningManager
{
    const string FORCED_WIN_KEY = "fw_";

    SlotMachineModel _model;
    ForcedWin _forcedWin;
    string _forcedWinTheme;

    public DynamicTuningManager(SlotMachineModel model)
    {
        _model = model;
        _model.OnBeforeFinalBoardGeneration += OnBeforeFinalBoardGeneration;
        _model.OnPostProcessSpinResults += OnPostProcessSpinResults;
    }

    void OnBeforeFinalBoardGeneration()
    {
        if (_model._spinType != SlotMachineModel.SpinType.Paid)
        {
            return;
        }
        ForcedWin forcedWin = GetForcedWin();
        Quest quest = QuestManager.instance != null ? QuestManager.instance.GetCurrentQuest() : null;
        if (forcedWin != null && forcedWin.IsActiveForObjectiveCount(quest != null ? quest._starIndex : 0) &&
            forcedWin.AddSpin(_model._spinType) == ForcedWin.ForcedWinResult.Trigger)
        {
            _model._symbolCollectionManagerModel.ForceWin(forcedWin._type, false);
        }

        List<DynamicTuning> rules = TuningDataManager._data != null ? TuningDataManager._data.dynamicTuning : null;
        if (rules == null)
        {
            return;
        }
        foreach (DynamicTuning rule in rules)
        {
            if (rule.IsValid(_model._currentBetAmount))
            {
                FC.Debug.Log("DynamicTuningManager: activating " + rule);
                rule.Activate();
                return;
            }
        }
    }

    /// <summary>
    /// The loaded theme's forced win, made from the tuning's when the theme changes; null when the
    /// tuning has none for it.
    /// </summary>
    ForcedWin GetForcedWin()
    {
        string theme = _model._themeConfig._id;
        if (theme != _forcedWinTheme)
        {
            _forcedWinTheme = theme;
            _forcedWin = null;
            int[] fw;
            if (TuningDataManager._data != null && TuningDataManager._data.fw != null && TuningDataManager._data.fw.TryGetValue(theme, out fw))
            {
                string saved;
                Brain.instance.GetGenericKeyValueCollection()._values.TryGetValue(FORCED_WIN_KEY + theme, out saved);
                _forcedWin = new ForcedWin(fw[0], fw[1], fw[2], saved != null ? JsonReader.Deserialize<ForcedWin>(saved)._spinsSinceWin : 0);
            }
        }
        return _forcedWin;
    }

    void OnPostProcessSpinResults(List<PaylineResult> results, SpinResultSummary summary, SymbolSpriteData[][] board)
    {
        if (_forcedWin == null || _forcedWinTheme != _model._themeConfig._id)
        {
            return;
        }
        if (_model._gotBigWin)
        {
            _forcedWin._spinsSinceWin = 0;
        }
        Brain.instance.GetGenericKeyValueCollection().Set(FORCED_WIN_KEY + _forcedWinTheme, _forcedWin.ToString());
    }
}
