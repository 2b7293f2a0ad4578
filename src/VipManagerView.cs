using System;
using UnityEngine;

/// <summary>
/// The VIP art and texts: level sprites, colored level names, the VIP points animation.
/// </summary>
public class VipManagerView : MonoBehaviour
{
	public static VipManagerView instance;

	void Awake()
	{
		instance = this;
	}

	public void AnimateVipPoints()
	{
		throw new NotImplementedException();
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
