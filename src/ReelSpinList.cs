/*
 * Unity component that holds a theme's spin setup: weighted sequence pools, fixed sequences for
 * free, special and quick-stop spins, suspense tuning numbers, effect and movement overrides, and
 * landing-sound settings. It also maps suspense symbols for the override search used by
 * ReelSpinInfo.PlaySFX.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ReelSpinList : MonoBehaviour
{
	[Serializable]
	public class CustomMovementConfig
	{
		public ReelSpinMovement _movement;

		public float _time;
	}

	[Serializable]
	public class CustomLandingSound
	{
		public SymbolValue _value;

		public FCSoundClip _sound;
	}

	[Serializable]
	public class VfxOverride
	{
		public ReelSpinVFXConfiguration _oldVfx;

		public ReelSpinVFXConfiguration _newVfx;
	}

	public List<ReelSpinSequenceWithProbability> _genericSequences;

	public List<ReelSpinSequenceWithProbability> _genericSequences2;

	public float _percentTryGenericSequences2 = 1f;

	public List<ReelSpinSequenceWithProbability> _scatterSequences;

	public List<ReelSpinSequenceWithProbability> _scatterMissSequences;

	public List<ReelSpinSequenceWithProbability> _normalMissSequences;

	public List<ReelSpinSequenceWithProbability> _backupMissSequences;

	public SpinDoctorSpinSequence[] _spinDoctorList;

	public SingleReelSequence _appendFiller;

	public SingleReelSequence _appendSequence;

	public ReelSpinSequence _normalSpinNoSuspense;

	public ReelSpinSequence _freeSpinSequence;

	public ReelSpinSequence _specialSpinSequence;

	public ReelSpinSequence _quickStop;

	public ReelSpinSequence _quickStopFreeSpins;

	public ReelSpinSequence _quickStopSpecialSpins;

	public GameObject _reelAnticipationEffect;

	public GameObject _reelAnticipationEffectSecondary;

	public ReelSpinConditionBlock[] _scatterAnticipateConditions;

	public bool _strictMidSpinOutcomes;

	public bool _powerfulSymbolOverride;

	public SymbolValue[] _powerfulSymbols;

	[Header("Suspense tuning numbers")]
	public float _suspenseWinLevel;

	public float _percentNoSuspenseWhenShouldBe;

	public float _percentSuspenseWhenShouldNotBe;

	public float _suspenseOnMissPercent;

	public float _suspenseOnBackupMissPercent;

	public float _suspenseOnScatterMissPercent;

	public float _suspenseOnScatterHitPercent;

	public bool _classicCutting;

	/// <summary>
	/// When set, PlaySFX treats symbols in _suspenseOverrideFind as scatters when counting.
	/// </summary>
	public bool _useOverride;

	public bool _useBoth;

	public SymbolValue _suspenseOverrideReplace = SymbolValue.Hi_Scatter;

	public List<SymbolValue> _suspenseOverrideFind;

	public ReelSpinList.VfxOverride[] _vfxOverrides;

	public ReelSpinList.CustomMovementConfig[] _customMovementConfigs;

	public ReelSpinMovementConfiguration[] _movementConfigOverrides;

	[Header("Win sequence numbers")]
	public float _bigWinAmount;

	public float _megaWinAmount;

	public float _epicWinAmount;

	public float _fiveOfAKindAudioAmount;

	public float _randomExclamationAmount;

	/// <summary>
	/// Voice cues for one or two more scatters play only on reels with an index below this value.
	/// </summary>
	public int _oneMoreSoundReelCutoff = 4;

	[Header("Sounds")]
	public ReelSpinList.CustomLandingSound[] _customLandingSounds;

	private bool CheckListForNamedSpin(List<ReelSpinSequenceWithProbability> list, string name)
	{
		if (list == null || list.Count == 0)
		{
			return false;
		}
		for (int i = 0; i < list.Count; i++)
		{
			if (list[i].sequence._statsName == name)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Searches the six probability pools by _statsName; a name that fails IsNotEmpty returns
	/// false.
	/// </summary>
	public bool HasSpinWithName(string name)
	{
		return name.IsNotEmpty() && (this.CheckListForNamedSpin(this._genericSequences, name) || this.CheckListForNamedSpin(this._genericSequences2, name) || this.CheckListForNamedSpin(this._scatterSequences, name) || this.CheckListForNamedSpin(this._scatterMissSequences, name) || this.CheckListForNamedSpin(this._normalMissSequences, name) || this.CheckListForNamedSpin(this._backupMissSequences, name));
	}

	/// <summary>
	/// Replaces only the first occurrence of _suspenseOverrideReplace with the first find value,
	/// then appends the other find values. For example, [A, Scatter, B] with find [X, Y] gives [A,
	/// X, B, Y]. An empty find list, or no match, returns the input array itself.
	/// </summary>
	public SymbolValue[] GetConvertedSymbolValues(SymbolValue[] values)
	{
		if (this._suspenseOverrideFind.Count == 0)
		{
			return values;
		}
		for (int i = 0; i < values.Length; i++)
		{
			if (values[i] == this._suspenseOverrideReplace)
			{
				List<SymbolValue> convertedValues = values.ToList<SymbolValue>();
				convertedValues[i] = this._suspenseOverrideFind[0];
				for (int j = 1; j < this._suspenseOverrideFind.Count; j++)
				{
					convertedValues.Add(this._suspenseOverrideFind[j]);
				}
				return convertedValues.ToArray();
			}
		}
		return values;
	}

	/// <summary>
	/// Linear membership test over the find list, which must not be null.
	/// </summary>
	public bool IsSearchedForSymbolValue(SymbolValue value)
	{
		for (int i = 0; i < this._suspenseOverrideFind.Count; i++)
		{
			if (this._suspenseOverrideFind[i] == value)
			{
				return true;
			}
		}
		return false;
	}
}
