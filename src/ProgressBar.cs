/*
 * Sizes a bar between _minSize and _maxSize from a percent, by changing either a sliced sprite's
 * width or a transform's x scale.
 */
using UnityEngine;

public class ProgressBar : ProgressBarControlBase
{
	public Transform _barT;
	public tk2dSlicedSprite _bar;

	public float _minSize;
	public float _maxSize;
	private float _barSize;

	public void Init()
	{
		if (_bar != null)
		{
			// If both targets are set, _barT's x scale overwrites the sprite width as the recorded
			// size. Whatever size the bar has at Init becomes _maxSize.
			_barSize = _bar.dimensions.x;
		}
		if (_barT != null)
		{
			_barSize = _barT.localScale.x;
		}
		_maxSize = _barSize;
	}

	public override void SetValueRange(float minVal, float maxVal)
	{

	}

	public override void SetValue(float percent, bool immediate = false, float overrideDelay = 0f)
	{
		// Init runs lazily while _maxSize is 0. Mathf.Lerp clamps percent to 0..1, so 1.5 gives
		// _maxSize.
		if (_maxSize == 0f)
		{
			Init();
		}

		float newScale = Mathf.Lerp(_minSize, _maxSize, percent);

		if (_bar != null)
		{
			_bar.dimensions = new Vector2(newScale, _bar.dimensions.y);
			_bar.transform.localScale = new Vector3(1f, 1f, 1f);
		}
		if (_barT != null)
		{
			Vector3 newVec3 = new Vector3(newScale, _barT.localScale.y, _barT.localScale.z);
			_barT.localScale = newVec3;
		}


	}
}
