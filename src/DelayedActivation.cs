using System;
using UnityEngine;

/// <summary>
/// Turns its object's content on after a delay.
/// </summary>
public class DelayedActivation : MonoBehaviour
{
	public void Activate()
	{
		throw new NotImplementedException();
	}
}
