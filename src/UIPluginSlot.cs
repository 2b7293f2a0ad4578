using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A place on a screen that UIPlugins plug into, by the slot's object name: the piece there now
/// (_active) and the one it holds when nothing else is plugged (_default).
/// </summary>
public class UIPluginSlot : MonoBehaviour
{
	private static readonly Dictionary<string, UIPluginSlot> _slots = new Dictionary<string, UIPluginSlot>();

	public UIPlugin _default;
	[HideInInspector]
	public UIPlugin _active;

	void Awake()
	{
		_slots[name] = this;
		_active = _default;
	}

	void OnDestroy()
	{
		UIPluginSlot slot;
		if (_slots.TryGetValue(name, out slot) && slot == this)
		{
			_slots.Remove(name);
		}
	}

	public static UIPluginSlot Find(string slotName)
	{
		UIPluginSlot slot;
		return slotName != null && _slots.TryGetValue(slotName, out slot) ? slot : null;
	}
}
