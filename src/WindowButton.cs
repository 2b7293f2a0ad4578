using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A button inside a window, tied to its window by WindowV2.Init: a click calls the method named
/// _method on _target (as the button's persistent click event would, with _argument when set, or
/// _intArgument when the method takes an int, or whether it is non-zero when it takes a bool), unless the window is blocked (opening, closing, ...).
/// </summary>
public class WindowButton : MonoBehaviour, IPointerClickHandler
{
	public MonoBehaviour _target;
	public string _method;
	public int _intArgument;
	/// <summary>
	/// The click event's object argument, when the method takes one (a chest's own button, ...).
	/// </summary>
	public UnityEngine.Object _argument;

	private WindowV2 _window;

	public void Init(WindowV2 window)
	{
		_window = window;
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		if (_window != null && _window.IsBlocked())
		{
			FC.Debug.Log("WindowButton " + name + ": window blocked, click ignored");
			return;
		}

		if (_target == null || string.IsNullOrEmpty(_method))
		{
			return;
		}

		const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		MethodInfo method = _target.GetType().GetMethod(_method, flags, null, _argument != null ? new[] { _argument.GetType() } : Type.EmptyTypes, null);
		if (method != null)
		{
			method.Invoke(_target, _argument != null ? new object[] { _argument } : null);
			return;
		}

		method = _target.GetType().GetMethod(_method, flags, null, new[] { typeof(bool) }, null);
		if (method != null)
		{
			method.Invoke(_target, new object[] { _intArgument != 0 });
			return;
		}

		method = _target.GetType().GetMethod(_method, flags, null, new[] { typeof(int) }, null);
		if (method == null)
		{
			FC.Debug.LogError("WindowButton " + name + ": " + _target.GetType().Name + " has no " + _method);
			return;
		}
		method.Invoke(_target, new object[] { _intArgument });
	}
}
