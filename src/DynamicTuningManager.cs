using System.Collections.Generic;

/// <summary>
/// Brain's holder of the dynamic tuning rules the server's tuning data sends: before the board of
/// each paid spin is drawn, the first rule valid for the bet (its chance rolled) activates and
/// forces the odds of that spin.
/// </summary>
public class DynamicTuningManager
{
    SlotMachineModel _model;

    public DynamicTuningManager(SlotMachineModel model)
    {
        _model = model;
        _model.OnBeforeFinalBoardGeneration += OnBeforeFinalBoardGeneration;
    }

    void OnBeforeFinalBoardGeneration()
    {
        List<DynamicTuning> rules = TuningDataManager._data != null ? TuningDataManager._data.dynamicTuning : null;
        if (rules == null || _model._spinType != SlotMachineModel.SpinType.Paid)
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
}
