using System;
using UnityEngine;

/// <summary>
/// Plays a screen's Animator animation and passes its animation events on through OnEvent.
/// </summary>
public class GenericAnimation : MonoBehaviour
{
	public Animator _animator;

	public event Action<string> OnEvent;

	public void Play()
	{
		throw new NotImplementedException();
	}

	public void SkipToEnd()
	{
		throw new NotImplementedException();
	}
}
