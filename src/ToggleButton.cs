using System;
using UnityEngine;

/// <summary>
/// A button that toggles; _onPressEvent gets the new state.
/// </summary>
public class ToggleButton : MonoBehaviour
{
	public event Action<bool> _onPressEvent;
}
