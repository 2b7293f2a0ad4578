using System;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A button that toggles: each press flips it, shows the on or off art and gives _onPressEvent the
/// new state.
/// </summary>
public class ToggleButton : MonoBehaviour, IPointerClickHandler
{
	public event Action<bool> _onPressEvent;

	public bool _isOn = true;
	public GameObject _onArt;
	public GameObject _offArt;

	void Awake()
	{
		ShowState();
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		_isOn = !_isOn;
		ShowState();
		if (_onPressEvent != null)
		{
			_onPressEvent(_isOn);
		}
	}

	void ShowState()
	{
		FCUtils.SafeSetStatus(_onArt, _isOn);
		FCUtils.SafeSetStatus(_offArt, !_isOn);
	}
}
