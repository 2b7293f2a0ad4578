using System;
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

	public void AddWindowBlock(string reason)
	{
		throw new NotImplementedException();
	}

	public bool IsBlocked()
	{
		throw new NotImplementedException();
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
