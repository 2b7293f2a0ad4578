using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Queues the game's windows (WindowV2) and shows them one at a time.
/// </summary>
public class WindowManager : MonoBehaviour
{
	public static WindowManager instance;

	/// <summary>
	/// Raised when a window closes and no other is waiting.
	/// </summary>
	public event Action _onWindowCloseAndQueueEmpty;

	/// <summary>
	/// Why windows are held back now (a machine loading, ...).
	/// </summary>
	private readonly List<string> _blocks = new List<string>();

	void Awake()
	{
		instance = this;
	}

	public bool TryShowWindow(WindowRequest request, BusyBehaviour busyBehaviour)
	{
		throw new NotImplementedException();
	}

	public bool TryShowWindow(string prefabPath, Action<WindowV2> onShow = null, BusyBehaviour busyBehaviour = BusyBehaviour.Queue, int priority = 0)
	{
		throw new NotImplementedException();
	}

	/// <summary>
	/// Holds windows back until the block is removed for the same reason.
	/// </summary>
	public void AddWindowBlock(string reason)
	{
		_blocks.Add(reason);
	}

	public void RemoveWindowBlock(string reason)
	{
		_blocks.Remove(reason);
	}

	public bool IsBlocked()
	{
		return _blocks.Count > 0;
	}

	public bool IsLoadingState()
	{
		throw new NotImplementedException();
	}

	public bool IsShowingWindow()
	{
		throw new NotImplementedException();
	}

	public void RemovePromosFromQueue()
	{
		throw new NotImplementedException();
	}
}
