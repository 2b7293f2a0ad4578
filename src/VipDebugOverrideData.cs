/*
 * Copies VIP tuning arrays set in the inspector into a TuningData, one list per field. ReplaceData
 * overwrites a list only when its array is non-null and non-empty, so an array left empty keeps
 * the value TuningData already had.
 */
using System.Linq;
using UnityEngine;

public class VipDebugOverrideData : MonoBehaviour
{
	public string[] _vipNames;

	public int[] _pointsToNextLevel;

	public float[] _coinPackageMultiplier;

	public float[] _vipPointMultiplier;

	public float[] _xpMultiplier;

	public int[] _vipService;

	public int[] _bonusKeys;

	public float[] _dailyGiftMultiplier;

	/// <summary>
	/// Each check is independent: setting only _xpMultiplier, for example, replaces vipXpMultiplier
	/// and leaves the other seven lists untouched. ToList builds new lists, so later edits to these
	/// arrays don't reach data.
	/// </summary>
	public void ReplaceData(TuningData data)
	{
		if (this._vipNames != null && this._vipNames.Length > 0)
		{
			data.vipNames = this._vipNames.ToList<string>();
		}
		if (this._pointsToNextLevel != null && this._pointsToNextLevel.Length > 0)
		{
			data.vipPointsToNextLevel = this._pointsToNextLevel.ToList<int>();
		}
		if (this._coinPackageMultiplier != null && this._coinPackageMultiplier.Length > 0)
		{
			data.vipCoinPackageMult = this._coinPackageMultiplier.ToList<float>();
		}
		if (this._vipPointMultiplier != null && this._vipPointMultiplier.Length > 0)
		{
			data.vipPointMultiplier = this._vipPointMultiplier.ToList<float>();
		}
		if (this._xpMultiplier != null && this._xpMultiplier.Length > 0)
		{
			data.vipXpMultiplier = this._xpMultiplier.ToList<float>();
		}
		if (this._vipService != null && this._vipService.Length > 0)
		{
			data.vipService = this._vipService.ToList<int>();
		}
		if (this._bonusKeys != null && this._bonusKeys.Length > 0)
		{
			data.vipBonusKeysUnlocked = this._bonusKeys.ToList<int>();
		}
		if (this._dailyGiftMultiplier != null && this._dailyGiftMultiplier.Length > 0)
		{
			data.vipDailyGiftMultiplier = this._dailyGiftMultiplier.ToList<float>();
		}
	}
}
