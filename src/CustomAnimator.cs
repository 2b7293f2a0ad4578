using System;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Shows and hides the behaviour (an AnimatedBehaviour) on the same object: Show turns it on and scales it up from
/// nothing, Hide scales it down and turns it off; each calls back when done.
/// </summary>
public class CustomAnimator : MonoBehaviour
{
	public float _showTime = 0.25f;
	public float _hideTime = 0.2f;

	public void Show(MonoBehaviour target, Action cb, params object[] args)
	{
		Transform t = target.transform;
		DOTween.Kill(t);
		target.gameObject.SetActive(true);
		t.localScale = Vector3.zero;
		t.DOScale(Vector3.one, _showTime).SetEase(Ease.OutBack).OnComplete(() =>
		{
			if (cb != null) cb();
		});
	}

	public void Hide(MonoBehaviour target, Action cb, params object[] args)
	{
		Transform t = target.transform;
		DOTween.Kill(t);
		t.DOScale(Vector3.zero, _hideTime).SetEase(Ease.InBack).OnComplete(() =>
		{
			target.gameObject.SetActive(false);
			if (cb != null) cb();
		});
	}
}
