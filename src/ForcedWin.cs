/*
 * ForcedWinOverride holds a remap from one forced win type to another, plus optional symbol, int,
 * string, type and custom-check arguments, and formats them for logging. ForcedWin counts paid
 * spins since the last win and reports Trigger once that count reaches its maximum. Turning off
 * the static _enabled switch, or passing a spin that is not paid, leaves the counter unchanged.
 */
using System;
using JsonFx.Json;
using UnityEngine;

[Serializable]
public class ForcedWinOverride
{
	public ForcedWinType _fromWin;
	public ForcedWinType _toWin;
	public SymbolValue _argSymbolValue;
	public int _argInt;
	public string _argString;
	public Type _argType;

	public Func<bool> _forcedWinOverrideCheck;

	public bool _isDebug;

	public ForcedWinOverride()
	{
	}

	/// <summary>
	/// Sets both ends of the remap to the same type, so the override maps a win type onto itself
	/// until _toWin is changed.
	/// </summary>
	public ForcedWinOverride(ForcedWinType winType)
	{
		_fromWin = winType;
		_toWin = winType;
	}

	public override string ToString()
	{
		// The custom part shows only whether a check delegate is set, never its result.
		return string.Format("type({0} => {1}) symbol({2}) int({3}) custom({4})", _fromWin, _toWin, _argSymbolValue, _argInt, _forcedWinOverrideCheck != null);
	}
}


public class ForcedWin
{
	public enum ForcedWinResult
	{
		None = 0,
		Trigger,
		Expired
	}

	public static bool _enabled = true;
	
	public ForcedWinType _type;
	public int _objectiveCount;
	public int _maxSpins;
	public int _spinsSinceWin;

	public ForcedWin()
	{
		
	}
	
	public ForcedWin(int type, int objectiveCount, int maxSpins, int spinsSinceWin)
	{
		if (type > 0)
		{
			// A positive type is read as a 1-based bit position and turned into a flag value: 1
			// gives 1, 2 gives 2, 3 gives 4, 4 gives 8. Zero or negative values pass through
			// unchanged.
			type = Mathf.RoundToInt(Mathf.Pow(2.0f, (float)(type - 1)));
		}

		_type = (ForcedWinType)type;
		_objectiveCount = objectiveCount;
		_maxSpins = maxSpins;
		_spinsSinceWin = spinsSinceWin;
	}

	public void RemoveSpin()
	{
		_spinsSinceWin--;
	}
	
	public ForcedWinResult AddSpin(SlotMachineModel.SpinType spinType)
	{
		if (!_enabled ||
		    spinType != SlotMachineModel.SpinType.Paid)
		{
			return ForcedWinResult.None;
		}

		_spinsSinceWin++;
		if (!SlotMachine.instance._simulatorSkipLogs)
		{
			ZENLANIX.Debug.Log(string.Format("ForcedWin: {0} spins={1} max={2}", _type, _spinsSinceWin, _maxSpins));
		}

		// Because the test is >=, every later paid spin also returns Trigger until the counter is
		// lowered, for example by RemoveSpin.
		return _spinsSinceWin >= _maxSpins ? ForcedWinResult.Trigger : ForcedWinResult.None;
	}
	
	public bool IsActiveForObjectiveCount(int objectiveCount)
	{
		// With _objectiveCount 3, counts 0 to 2 are active and 3 or more are not.
		return objectiveCount < _objectiveCount;
	}
	
	public override string ToString()
	{
		return JsonWriter.Serialize(this);
	}
}
