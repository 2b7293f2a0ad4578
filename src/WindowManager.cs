using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Queues the game's windows (WindowV2) and shows them one at a time: a request made while a window
/// is up, or while windows are blocked, waits in the queue (higher priority first, then in the order
/// asked) and is shown when the window before it closes or the last block goes.
/// </summary>
public class WindowManager : MonoBehaviour
{
	public static WindowManager instance;

	/// <summary>
	/// Where windows are created; the manager's own object when unset.
	/// </summary>
	public Transform _windowRoot;

	/// <summary>
	/// Raised when a window closes and no other is waiting.
	/// </summary>
	public event Action _onWindowCloseAndQueueEmpty;

	/// <summary>
	/// Raised with each window that closes, before the next one in the queue shows.
	/// </summary>
	public event Action<WindowV2> _onWindowClose;

	/// <summary>
	/// Told whether windows are still blocked each time a block is added or removed.
	/// </summary>
	private event Action<bool> _onWindowBlockChanged;

	/// <summary>
	/// How many blocks hold windows back now (a machine loading, ...).
	/// </summary>
	private int _windowBlock;

	private readonly List<WindowRequest> _queue = new List<WindowRequest>();

	private WindowV2 _currentWindow;

	private const float BLACK_LAYER_FADE_TIME = 0.2f;

	void Awake()
	{
		instance = this;
		if (_windowRoot == null)
		{
			_windowRoot = transform;
		}
	}

	void Update()
	{
		// A window destroyed without hiding (its scene unloaded, ...) frees the screen all the same.
		if (!ReferenceEquals(_currentWindow, null) && _currentWindow == null)
		{
			FC.Debug.LogWarning("WindowManager: the current window was destroyed without hiding");
			OnWindowHidden(null);
		}
	}

	/// <summary>
	/// Shows the request's window now when the screen is free; else busyBehaviour says what to do.
	/// True when the window was shown now.
	/// </summary>
	public bool TryShowWindow(WindowRequest request, BusyBehaviour busyBehaviour)
	{
		if (request == null || request._prefab == null)
		{
			FC.Debug.LogError("WindowManager.TryShowWindow: no window to show" + (request != null ? " for " + request._id : string.Empty));
			return false;
		}

		if (IsShowingWindow() || IsBlocked() || _queue.Count > 0)
		{
			switch (busyBehaviour)
			{
			case BusyBehaviour.Queue:
				Enqueue(request);
				break;
			}
			return false;
		}

		Show(request);
		return true;
	}

	/// <summary>
	/// Loads the window's prefab from Resources and shows or queues it as a request named after the path.
	/// </summary>
	public bool TryShowWindow(string prefabPath, Action<WindowV2> onShow = null, BusyBehaviour busyBehaviour = BusyBehaviour.Queue, int priority = 0)
	{
		if (string.IsNullOrEmpty(prefabPath))
		{
			FC.Debug.LogError("WindowManager.TryShowWindow: no prefab path");
			return false;
		}

		GameObject prefab = Resources.Load<GameObject>(prefabPath);
		if (prefab == null)
		{
			FC.Debug.LogError("WindowManager.TryShowWindow: no window prefab at Resources/" + prefabPath);
			return false;
		}

		WindowRequest request = new WindowRequest(prefab, prefabPath, priority, onShow);
		request._resourceName = prefabPath;
		return TryShowWindow(request, busyBehaviour);
	}

	/// <summary>
	/// After every request of the same or higher priority already waiting.
	/// </summary>
	void Enqueue(WindowRequest request)
	{
		int index = _queue.FindIndex(r => r._priority < request._priority);
		if (index < 0)
		{
			index = _queue.Count;
		}
		_queue.Insert(index, request);
		FC.Debug.Log("WindowManager: queued " + request._id + " (" + _queue.Count + " waiting)");
	}

	void Show(WindowRequest request)
	{
		GameObject go = Instantiate(request._prefab);
		go.transform.SetParent(_windowRoot, false);
		WindowV2 window = go.GetComponent<WindowV2>();
		if (window == null)
		{
			FC.Debug.LogError("WindowManager: " + request._id + " is not a window");
			Destroy(go);
			ShowNext();
			return;
		}

		FC.Debug.Log("WindowManager: showing " + request._id);
		_currentWindow = window;
		UiManager.instance.AddBlackLayer(window._blackLayerStyle, BLACK_LAYER_FADE_TIME, 0f, window._blackAlpha);
		window.Init(request, OnWindowHidden);
		if (request._onShow != null)
		{
			request._onShow(window);
		}
	}

	void OnWindowHidden(WindowV2 window)
	{
		FC.Debug.Log("WindowManager: closed " + (window != null ? window._request._id : "a destroyed window"));
		_currentWindow = null;
		UiManager.instance.RemoveBlackLayer(BLACK_LAYER_FADE_TIME);

		if (_onWindowClose != null)
		{
			_onWindowClose(window);
		}

		// A close handler may already have shown another window.
		if (IsShowingWindow())
		{
			return;
		}

		if (_queue.Count > 0)
		{
			if (!IsBlocked())
			{
				ShowNext();
			}
		}
		else if (_onWindowCloseAndQueueEmpty != null)
		{
			_onWindowCloseAndQueueEmpty();
		}
	}

	void ShowNext()
	{
		if (_queue.Count == 0 || IsShowingWindow() || IsBlocked())
		{
			return;
		}

		WindowRequest next = _queue[0];
		_queue.RemoveAt(0);
		Show(next);
	}

	/// <summary>
	/// Holds windows back until each block added is removed (counted as a window's button blocks are).
	/// </summary>
	public void AddWindowBlock(string reason)
	{
		_windowBlock++;
		FC.Debug.Log("WindowManager.AddWindowBlock: " + reason + ", new total: " + _windowBlock);
		if (_onWindowBlockChanged != null)
		{
			_onWindowBlockChanged(true);
		}
	}

	/// <summary>
	/// When the last block goes, the first window waiting shows.
	/// </summary>
	public void RemoveWindowBlock(string reason)
	{
		_windowBlock--;
		FC.Debug.Log("WindowManager.RemoveWindowBlock: " + reason + ", new total: " + _windowBlock);
		if (_windowBlock < 0)
		{
			FC.Debug.LogError("WindowManager: window block add/remove mismatch");
		}
		bool blocked = IsBlocked();
		if (_onWindowBlockChanged != null)
		{
			_onWindowBlockChanged(blocked);
		}

		if (!blocked)
		{
			ShowNext();
		}
	}

	public void AddWindowBlockChangedCallback(Action<bool> cb)
	{
		_onWindowBlockChanged += cb;
	}

	public void RemoveWindowBlockChangedCallback(Action<bool> cb)
	{
		_onWindowBlockChanged -= cb;
	}

	public bool IsBlocked()
	{
		return _windowBlock > 0;
	}

	/// <summary>
	/// A window is opening or closing.
	/// </summary>
	public bool IsLoadingState()
	{
		return IsShowingWindow() && !_currentWindow._isShown;
	}

	public bool IsShowingWindow()
	{
		return _currentWindow != null;
	}

	public WindowV2 GetCurrentWindow()
	{
		return _currentWindow;
	}

	/// <summary>
	/// Drops the waiting requests for the prefab at the path.
	/// </summary>
	public void RemoveFromQueue(string prefabPath)
	{
		_queue.RemoveAll(r => r._resourceName == prefabPath);
	}

	/// <summary>
	/// Drops the waiting promos (requests whose window is a PromoV2).
	/// </summary>
	public void RemovePromosFromQueue()
	{
		int removed = _queue.RemoveAll(r => r._prefab.GetComponent<PromoV2>() != null);
		if (removed > 0)
		{
			FC.Debug.Log("WindowManager.RemovePromosFromQueue: " + removed + " promos");
		}
	}
}
