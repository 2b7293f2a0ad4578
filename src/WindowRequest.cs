using System;
using UnityEngine;

/// <summary>
/// A window to show: its prefab, an id, its priority in the queue and what to do with the window
/// when it is created, and the Resources path it was loaded from (empty for a prefab given as is).
/// </summary>
public class WindowRequest
{
	public GameObject _prefab;
	public string _id;
	public int _priority;
	public Action<WindowV2> _onShow;
	public string _resourceName = string.Empty;

	public WindowRequest(GameObject prefab, string id, int priority, Action<WindowV2> onShow)
	{
		_prefab = prefab;
		_id = id;
		_priority = priority;
		_onShow = onShow;
	}
}
