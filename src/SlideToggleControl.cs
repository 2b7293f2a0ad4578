using System;
using UnityEngine;

/// <summary>
/// An on/off slide switch; _onToggle gets the new state.
/// </summary>
public class SlideToggleControl : MonoBehaviour
{
	public event Action<bool> _onToggle;

	public void SetState(bool status, bool instant, bool silent)
	{
		throw new NotImplementedException();
	}
}
