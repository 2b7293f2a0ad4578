using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// An on/off slide switch: a tap flips it, the knob slides to the side of its state and the on or
/// off art shows; _onToggle gets the new state.
/// </summary>
public class SlideToggleControl : MonoBehaviour, IPointerClickHandler
{
	public event Action<bool> _onToggle;

	public Transform _knob;
	public float _onX = 30f;
	public float _offX = -30f;
	public float _slideTime = 0.15f;
	public GameObject _onArt;
	public GameObject _offArt;

	public bool _isOn
	{
		get;
		private set;
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		SetState(!_isOn, false, false);
	}

	/// <summary>
	/// instant: the knob jumps rather than slides; silent: _onToggle is not told.
	/// </summary>
	public void SetState(bool status, bool instant, bool silent)
	{
		_isOn = status;
		FCUtils.SafeSetStatus(_onArt, status);
		FCUtils.SafeSetStatus(_offArt, !status);

		if (_knob != null)
		{
			DOTween.Kill(_knob);
			float x = status ? _onX : _offX;
			if (instant)
			{
				Vector3 pos = _knob.localPosition;
				pos.x = x;
				_knob.localPosition = pos;
			}
			else
			{
				_knob.DOLocalMoveX(x, _slideTime);
			}
		}

		if (!silent && _onToggle != null)
		{
			_onToggle(status);
		}
	}
}
