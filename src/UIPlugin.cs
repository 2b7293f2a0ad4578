using System;
using UnityEngine;

/// <summary>
/// A piece of UI that plugs into a slot of a screen (UIPluginSlot, found by its name): plugged, it
/// sits in the slot as the slot's active piece; unplugged, it leaves the slot empty.
/// </summary>
public class UIPlugin : MonoBehaviour
{
	/// <summary>
	/// The name of the slot it plugs into.
	/// </summary>
	public string _slotName;

	/// <summary>
	/// Told the slot just before the piece takes it, while the slot still holds what it had.
	/// </summary>
	public event Action<UIPluginSlot> OnBeforePlugTrigger;

	public UIPluginSlot _slot
	{
		get { return UIPluginSlot.Find(_slotName); }
	}

	public void Plug()
	{
		UIPluginSlot slot = _slot;
		if (slot == null)
		{
			FC.Debug.LogWarning("UIPlugin.Plug: no slot " + _slotName + " for " + name);
			return;
		}

		if (OnBeforePlugTrigger != null)
		{
			OnBeforePlugTrigger(slot);
		}

		transform.SetParent(slot.transform, false);
		slot._active = this;
		FC.Debug.Log("UIPlugin.Plug: " + name + " into " + _slotName);
	}

	public void UnPlug()
	{
		UIPluginSlot slot = _slot;
		if (slot != null && slot._active == this)
		{
			slot._active = null;
		}
	}
}
