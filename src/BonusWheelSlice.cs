using DG.Tweening;
using UnityEngine;

/// <summary>
/// One slice of the bonus wheel: its color, its prize shown in short notation ("JACKPOT" on the
/// jackpot slice), the prize counting up when the wheel multiplies it, and its landing effects.
/// </summary>
public class BonusWheelSlice : MonoBehaviour
{
	public SpriteRenderer _sprite;
	public TextBoxProxy _valueText;
	public GameObject _goldFrame;

	/// <summary>
	/// Plays while the slice's prize counts up.
	/// </summary>
	public ParticleSystem _vfx;
	public ParticleSystem _landVfx;
	public ParticleSystem _jackpotVfx;

	[HideInInspector]
	public bool _isJackpotSlice;

	int _index;
	double _value;
	Tween _valueTween;

	public void SetData(int index, Color color, double prize, bool gold)
	{
		_index = index;
		_sprite.color = color;
		if (_goldFrame != null)
		{
			_goldFrame.SetActive(gold);
		}
		SetValue(prize);
	}

	public void SetAsJackpotSlice()
	{
		_isJackpotSlice = true;
		_valueText.text = "JACKPOT";
	}

	public void SetValue(double value)
	{
		_value = value;
		if (!_isJackpotSlice)
		{
			_valueText.text = HelperMethods.ConvertToShortNumberNotation(value);
		}
	}

	/// <summary>
	/// The prize counts up to itself times the multiplier over animTime, after the delay.
	/// </summary>
	public void IncreaseValueAnimation(double multiplier, float animTime, float delay)
	{
		KillTweens(true);
		double from = _value;
		double to = _value * multiplier;
		float t = 0f;
		_valueTween = DOTween.To(() => t, x => { t = x; SetValue(from + (to - from) * t); }, 1f, animTime)
			.SetDelay(delay)
			.OnComplete(() => { _valueTween = null; SetValue(to); });
	}

	public void IncreaseValueNoAnimation(double multiplier)
	{
		KillTweens(true);
		SetValue(_value * multiplier);
	}

	public void KillTweens(bool complete)
	{
		if (_valueTween != null)
		{
			_valueTween.Kill(complete);
			_valueTween = null;
		}
	}

	public void PlayNormalLandVFX()
	{
		if (_landVfx != null)
		{
			_landVfx.Play();
		}
	}

	public void PlayJackpotVFX()
	{
		FC.Debug.Log("BonusWheelSlice: jackpot on slice " + _index);
		if (_jackpotVfx != null)
		{
			_jackpotVfx.Play();
		}
	}
}
