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

	public string GetTextColorHexForLevel(int level)
	{
		throw new NotImplementedException();
	}

	public Sprite GetBigSpriteForVipLevel(int level)
	{
		throw new NotImplementedException();
	}

	public string GetColoredNameForVipLevel(int level)
	{
		throw new NotImplementedException();
	}
}
