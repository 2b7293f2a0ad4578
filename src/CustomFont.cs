using System;
using UnityEngine;

/// <summary>
/// Text drawn with one of the game's bitmap fonts.
/// </summary>
public class CustomFont : MonoBehaviour
{
	public void SetActiveRoot(bool status)
	{
		throw new NotImplementedException();
	}

	public void SetPriceText(string price)
	{
		throw new NotImplementedException();
	}

	public void SetTextSpecial(double value)
	{
		throw new NotImplementedException();
	}
}
