using DG.Tweening;
using UnityEngine;

/// <summary>
/// A progress bar over a value range; a new value eases in over _easeTime seconds. The fill's
/// width is the value's share of the range times the bar's full width.
/// </summary>
public class ProgressBarControl : MonoBehaviour
{
	public float _easeTime;

	public RectTransform _fill;

	public float _fullWidth;

	private float _min;
	private float _max = 1f;

	public void SetValueRange(float min, float max)
	{
		_min = min;
		_max = max;
	}

	public void SetValue(float value, bool immediate)
	{
		float share = _max > _min ? Mathf.Clamp01((value - _min) / (_max - _min)) : 1f;
		if (_fill == null)
		{
			return;
		}

		Vector2 size = new Vector2(share * _fullWidth, _fill.sizeDelta.y);
		DOTween.Kill(_fill);
		if (immediate || _easeTime <= 0f)
		{
			_fill.sizeDelta = size;
		}
		else
		{
			_fill.DOSizeDelta(size, _easeTime);
		}
	}
}
