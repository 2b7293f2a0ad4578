using System;
using UnityEngine;

/// <summary>
/// The custom show and hide animation of a window whose transition is custom.
/// </summary>
public class FullScreenWindowAnimator : MonoBehaviour
{
	public Coroutine Show(WindowV2 window, Action onComplete)
	{
		throw new NotImplementedException();
	}

	public Coroutine Hide(WindowV2 window, Action onComplete)
	{
		throw new NotImplementedException();
	}
}
