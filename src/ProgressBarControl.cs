using System;
using UnityEngine;

/// <summary>
/// A progress bar over a value range; a new value eases in over _easeTime seconds.
/// </summary>
public class ProgressBarControl : MonoBehaviour
{
	public float _easeTime;

	public void SetValueRange(float min, float max)
	{
		throw new NotImplementedException();
	}

	public void SetValue(float value, bool immediate)
	{
		throw new NotImplementedException();
	}
}
