/*
 * Sets a fill's width from a 0..1 progress value, either instantly or tweened, and hides the fill
 * when progress is zero.
 */
using DG.Tweening;
using UnityEngine;

public class ProgressBarSimple : MonoBehaviour
{
	public RectTransform _fill;
	public FloatRange _fillBounds;

	public void SetProgress(float progress, float animTime = 0)
	{
		Vector2 newSizeDelta = _fill.sizeDelta;
		// For example, with _min 10 and a length of 100, progress 0.5 gives a width of 60.
		newSizeDelta.x = _fillBounds._min + (_fillBounds.GetLength() * progress);

		// Any earlier tween with id _fill jumps to its end first, so its hide callback runs now
		// rather than after the new value is set.
		DOTween.Complete(_fill);

		if (Mathf.Approximately(animTime, 0f))
		{
			_fill.sizeDelta = newSizeDelta;
			if (Mathf.Approximately(progress, 0f))
			{
				_fill.gameObject.SetActive(false);
			}
			else
			{
				_fill.gameObject.SetActive(true);
			}
		}
		else
		{
			// When animating down to zero, the fill stays visible while it shrinks and is hidden
			// only when the tween completes.
			if (!Mathf.Approximately(progress, 0f))
			{
				_fill.gameObject.SetActive(true);
			}

			_fill.DOSizeDelta(newSizeDelta, animTime).SetId(_fill).OnComplete(() =>
			{
				if (Mathf.Approximately(progress, 0f))
				{
					_fill.gameObject.SetActive(false);
				}
			});
		}
	}
}
