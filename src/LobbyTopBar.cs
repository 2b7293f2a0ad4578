using System;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// The bar over the lobby. Its prefab is loaded by GameLoadingManager, which hides it when loading
/// is done; UiManager slides it back in with the lobby once the loading screen has faded.
/// </summary>
public class LobbyTopBar : MonoBehaviour
{
	public static LobbyTopBar instance;

	/// <summary>
	/// Where the bar goes when hidden, from where it is shown.
	/// </summary>
	public Vector3 _hideOffset = Vector3.zero;
	public float _hideDuration = 0.25f;

	private bool _isHidden;
	private Vector3 _shownPos;
	private Tweener _tweener;

	void Awake()
	{
		instance = this;
	}

	/// <summary>
	/// Moves the bar out by _hideOffset, at once when immediate, else over _hideDuration.
	/// </summary>
	public void Hide(bool immediate)
	{
		if (_isHidden)
		{
			return;
		}

		_isHidden = true;
		// Read here, not in Awake: the bar is reparented after it loads.
		_shownPos = transform.localPosition;
		KillTween();

		if (immediate)
		{
			transform.localPosition = _shownPos + _hideOffset;
		}
		else
		{
			_tweener = transform.DOLocalMove(_shownPos + _hideOffset, _hideDuration);
		}
	}

	public void Show()
	{
		if (!_isHidden)
		{
			return;
		}

		_isHidden = false;
		KillTween();
		_tweener = transform.DOLocalMove(_shownPos, _hideDuration);
	}

	void KillTween()
	{
		if (_tweener != null)
		{
			_tweener.Kill();
			_tweener = null;
		}
	}

	/// <summary>
	/// The age gate through the window queue; show: with its close button (asked again from the
	/// options, rather than on a first start).
	/// </summary>
	public void ShowAgeScreen(bool show)
	{
		WindowManager.instance.TryShowWindow(GameSettings.instance._footprint.ageGate, (window) =>
		{
			((AgeGateScreen)window).Fill(show);
		});
	}

	/// <summary>
	/// The options button: the options screen opens through the window queue.
	/// </summary>
	public void OptionsButtonPressed()
	{
		WindowManager.instance.TryShowWindow(GameSettings.instance._footprint.options);
	}

	/// <summary>
	/// Support replies the player has not read; set by the support service when one is set up
	/// (OptionsScreen.ShowFaq: none is in this build).
	/// </summary>
	public static int _unreadSupportReplies;

	public NotificationBadge _supportBadge;

	/// <summary>
	/// The bar's support badge and the open options screen's show the unread support replies.
	/// </summary>
	public void UpdateCustomerSupportBadgeCount()
	{
		if (_supportBadge != null)
		{
			_supportBadge.SetBadgeNumber(_unreadSupportReplies);
		}

		if (OptionsScreen.instance != null && OptionsScreen.instance._supportBadge != null)
		{
			OptionsScreen.instance._supportBadge.SetBadgeNumber(_unreadSupportReplies);
		}
	}
}
