using UnityEngine;

/// <summary>
/// A bar filled by a 0..1 fraction, the spot things fly to on it, and the effect shown while it is
/// full (a bar set below full puts it out).
/// </summary>
public class FillBar : MonoBehaviour
{
	public ProgressBarControl _progress;

	/// <summary>
	/// Where symbols flying to the bar land.
	/// </summary>
	public Transform _targetPos;

	/// <summary>
	/// The bar is an effect bar, which takes the fraction as it is; a plain one is given a 0..1 range.
	/// </summary>
	public bool _useFxProgressBar;

	/// <summary>
	/// The effect bar shown over the plain fill when _useFxProgressBar is set.
	/// </summary>
	public FxProgressBar _fxProgressBar;

	public GameObject _fillFx;

	public void SetValue(float value, bool immediate = true)
	{
		_progress.SetValue(value, immediate);
		if (_useFxProgressBar && _fxProgressBar != null)
		{
			_fxProgressBar.SetValue(value, immediate);
		}
		if (value < 1f)
		{
			ShowBarFillFX(false);
		}
	}

	public void ShowBarFillFX(bool show = true)
	{
		FCUtils.SafeSetStatus(_fillFx, show);
	}
}
