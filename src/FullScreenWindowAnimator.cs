using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// The custom show and hide animation of a full screen window: it slides in from below the screen
/// to its place, and out again the same way.
/// </summary>
public class FullScreenWindowAnimator : MonoBehaviour
{
	public float _showTime = 0.35f;
	public float _hideTime = 0.25f;
	/// <summary>
	/// How far below its place the window starts and ends, in screen heights.
	/// </summary>
	public float _offscreenScreens = 1f;

	private Vector3 _shownPosition;
	private bool _hasShownPosition;

	/// <summary>
	/// Runs on the window's object; onComplete (if any) is called when the window is in place.
	/// </summary>
	public Coroutine Show(MonoBehaviour window, Action onComplete)
	{
		return StartCoroutine(Slide(window.transform, true, onComplete));
	}

	public Coroutine Hide(MonoBehaviour window, Action onComplete)
	{
		return StartCoroutine(Slide(window.transform, false, onComplete));
	}

	IEnumerator Slide(Transform t, bool show, Action onComplete)
	{
		if (!_hasShownPosition)
		{
			_shownPosition = t.localPosition;
			_hasShownPosition = true;
		}

		Vector3 offscreen = _shownPosition - new Vector3(0f, Screen.height * _offscreenScreens, 0f);
		if (show)
		{
			t.localPosition = offscreen;
		}

		yield return t.DOLocalMove(show ? _shownPosition : offscreen, show ? _showTime : _hideTime)
			.SetEase(show ? Ease.OutCubic : Ease.InCubic).WaitForCompletion();

		if (onComplete != null)
		{
			onComplete();
		}
	}
}
