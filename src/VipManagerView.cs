using System;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// The VIP art and texts: level sprites, colored level names, the VIP points animation.
/// </summary>
public class VipManagerView : MonoBehaviour
{
	public static VipManagerView instance;

	/// <summary>
	/// The VIP badge and its points.
	/// </summary>
	public Transform _vipBadge;
	public TextBoxProxy _vipPointsText;

	void Awake()
	{
		instance = this;
	}

	/// <summary>
	/// The badge shows the player's points now, with a punch.
	/// </summary>
	public void AnimateVipPoints()
	{
		_vipPointsText.text = Brain.instance._vipManagerModel.GetTotalPoints().ToString("N0");
		_vipBadge.DOPunchScale(Vector3.one * 0.2f, 0.5f);
	}

	/// <summary>
	/// The level's text color as RRGGBB (white when the footprint has no VIP settings).
	/// </summary>
	public string GetTextColorHexForLevel(int level)
	{
		PrefabFootprintConfig.VipLevelSettings settings = Settings(level);
		Color c = settings != null ? settings._textColor : Color.white;
		return Hex(c.r) + Hex(c.g) + Hex(c.b);
	}

	public Sprite GetBigSpriteForVipLevel(int level)
	{
		PrefabFootprintConfig.VipLevelSettings settings = Settings(level);
		return settings != null ? settings._badge : null;
	}

	/// <summary>
	/// The level's name in its text color, as rich text.
	/// </summary>
	public string GetColoredNameForVipLevel(int level)
	{
		return "<color=#" + GetTextColorHexForLevel(level) + ">" + Brain.instance._vipManagerModel.GetVipLevelName(level) + "</color>";
	}

	/// <summary>
	/// The footprint's settings of the level, levels past the last using the last.
	/// </summary>
	static PrefabFootprintConfig.VipLevelSettings Settings(int level)
	{
		PrefabFootprintConfig.VipLevelSettings[] all = GameSettings.instance._footprint._vipLevelSettings;
		if (all == null || all.Length == 0)
		{
			return null;
		}

		return all[Mathf.Clamp(level, 0, all.Length - 1)];
	}

	static string Hex(float channel)
	{
		return Mathf.RoundToInt(Mathf.Clamp01(channel) * 255f).ToString("X2");
	}
}
