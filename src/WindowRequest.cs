using System;
using UnityEngine;

/// <summary>
/// A window to show: its prefab, an id, its priority in the queue and what to do with the window
/// when it is created.
/// </summary>
public class WindowRequest
{
	public GameObject _prefab;
	public string _id;
	public int _priority;
	public Action<WindowV2> _onShow;

	public WindowRequest(GameObject prefab, string id, int priority, Action<WindowV2> onShow)
	{
		_prefab = prefab;
		_id = id;
		_priority = priority;
		_onShow = onShow;
	}
}
