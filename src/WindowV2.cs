/*
 * Runs a window's lifecycle: Init starts the TransitionIn coroutine, which ends in ShowComplete,
 * firing OnAfterShow and the show callbacks. TryHide starts the Hide coroutine, which runs
 * OnBeforeHide, the optional custom animation, OnAfterHide and the hide callbacks, then destroys
 * or deactivates the object. The button block is a counter: Init adds one that ShowComplete
 * removes, so TryHide fails until the show transition ends unless it is told to ignore blocks.
 * Subclasses hook in through the virtual methods and can veto closing with CanHide.
 */
using DG.Tweening;
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Base for pop-up windows: Init fades the window in, Hide closes it (only a custom transition
/// animates out), and a counted button block stops closing while a transition runs.
/// </summary>
public class WindowV2 : MonoBehaviour
{
	public enum TransitionType
	{
		none,
		clash,
		custom
	}

	public Transform _root;

	public CanvasGroup _rootCg;

	public bool _hideLobbyOnShow;

	public bool _dontDestroyOnHide;

	public FCSoundClip _showSound;

	public FCSoundClip _hideSound;

	private int _buttonBlock;

	/// <summary>
	/// Found by TransitionIn on a custom in-transition and reused by Hide; it stays null otherwise,
	/// so a custom out-transition on its own has nothing to play.
	/// </summary>
	private FullScreenWindowAnimator _customAnimator;

	public WindowV2.TransitionType _transitionIn = WindowV2.TransitionType.clash;

	public WindowV2.TransitionType _transitionOut = WindowV2.TransitionType.clash;

	public UiManager.BlackLayer.Style _blackLayerStyle = UiManager.BlackLayer.Style.Textured;

	public float _blackAlpha = 0.88f;

	public bool _blockBackClicks = true;

	public bool _tryCloseFromBackClick = true;

	/// <summary>
	/// Multiplies the final x and y scale when the screen is not widescreen; 0.9, for example,
	/// gives a final scale of (0.9, 0.9, 1).
	/// </summary>
	public float _tabletSizeAdjustment = 1f;

	public WindowRequest _request
	{
		get;
		private set;
	}

	public bool _isShown
	{
		get;
		private set;
	}

	public float _windowOpenTime
	{
		get;
		protected set;
	}

	public bool _debugLogs
	{
		get
		{
			return false;
		}
	}

	private event Action<WindowV2> _onShow;

	private event Action<WindowV2> _onHide;

	public void Init(WindowRequest request, Action<WindowV2> onHide)
	{
		this._request = request;
		this.AddOnHideCallback(onHide);
		if (this._root == null)
		{
			this._root = base.transform;
		}
		if (this._rootCg == null)
		{
			this._rootCg = this._root.GetOrAddComponent<CanvasGroup>();
		}
		// The window starts hidden and non-interactive; TransitionIn makes it interactive and
		// fades it in.
		this._rootCg.alpha = 0f;
		this._rootCg.interactable = false;
		this.OnBeforeShow();
		// Includes inactive children, so buttons that are enabled later are bound to this window
		// too.
		WindowButton[] windowButtons = this._root.GetComponentsInChildren<WindowButton>(true);
		for (int i = 0; i < windowButtons.Length; i++)
		{
			WindowButton windowButton = windowButtons[i];
			windowButton.Init(this);
		}
		// Removed in ShowComplete, so TryHide(false) can't close the window during the
		// in-transition.
		this.AddButtonBlock("Setup");
		if (FCSoundClip.IsValid(this._showSound))
		{
			AudioPlayer.instance.PlaySoundEffect(this._showSound, 0f, 1f, null, null, 0f, 1f, 0f, null, AudioPlayer.SoundGroup.Important, 0f);
		}
		base.StartCoroutine(this.TransitionIn());
	}

	private IEnumerator TransitionIn()
	{
		Vector3 finalSize = Vector3.one;
		if (!Brain._widescreen)
		{
			finalSize.x *= this._tabletSizeAdjustment;
			finalSize.y *= this._tabletSizeAdjustment;
		}
		this._rootCg.interactable = true;
		switch (this._transitionIn)
		{
		// Fades in over 0.1 s while the scale overshoots to 1.02, dips to 0.99, then settles on
		// finalSize, taking about 0.25 s in all.
		case WindowV2.TransitionType.clash:
			this._rootCg.DOFade(1f, 0.1f);
			Vector3 upSize = new Vector3(1.02f, 1.02f, 1f);
			Vector3 downSize = new Vector3(0.99f, 0.99f, 1f);
			yield return DOTween.Sequence().Append(this._root.DOScale(upSize, 0.06667f).SetEase(Ease.Linear)).Append(this._root.DOScale(downSize, 0.1f).SetEase(Ease.Linear)).Append(this._root.DOScale(finalSize, 0.0833f).SetEase(Ease.Linear)).WaitForCompletion();
			break;
		case WindowV2.TransitionType.custom:
			this._rootCg.DOFade(1f, 0.1f);
			this._customAnimator = base.GetComponent<FullScreenWindowAnimator>();
			yield return this._customAnimator.Show(this, null);
			break;
		case WindowV2.TransitionType.none:
			this._rootCg.alpha = 1f;
			this._root.localScale = finalSize;
			break;
		}
		this.ShowComplete();
		yield break;
	}

	private void ShowComplete()
	{
		this._windowOpenTime = Time.time;
		this._isShown = true;
		this.RemoveButtonBlock("Setup Complete");
		this.OnAfterShow();
		if (this._onShow != null)
		{
			this._onShow(this);
		}
	}

	/// <summary>
	/// Clears _isShown first and re-enables the lobby that OnAfterShow hid; overrides should call
	/// the base.
	/// </summary>
	protected virtual void OnBeforeHide()
	{
		this._isShown = false;
		if (this._hideLobbyOnShow)
		{
			UILobby.instance.gameObject.SetActive(true);
			if (UILobbyMap.instance != null)
			{
				UILobbyMap.instance.gameObject.SetActive(true);
			}
		}
	}

	protected virtual void OnAfterHide()
	{
	}

	protected virtual void OnBeforeShow()
	{
	}

	/// <summary>
	/// Hides the lobby once the window is fully shown; subclasses such as the promo reward dialog
	/// call the base to keep this behaviour.
	/// </summary>
	protected virtual void OnAfterShow()
	{
		if (this._hideLobbyOnShow)
		{
			UILobby.instance.gameObject.SetActive(false);
			if (UILobbyMap.instance != null)
			{
				UILobbyMap.instance.gameObject.SetActive(false);
			}
		}
	}

	protected virtual bool CanHide()
	{
		return true;
	}

	public void CloseButton()
	{
		this.TryHide(false);
	}

	public bool TryHide(bool ignoreButtonBlock = false)
	{
		// ignoreButtonBlock bypasses only the counter, while CanHide is always checked. When
		// refused, the method returns false without starting the hide.
		if (!this.CanHide() || (!ignoreButtonBlock && this.IsBlocked()))
		{
			this.LogMessage(string.Format("Hide failed - CanHide: {0} IsBlocked: {1}", this.CanHide(), this.IsBlocked()), false);
			return false;
		}
		base.StartCoroutine(this.Hide());
		return true;
	}

	private IEnumerator Hide()
	{
		this.LogMessage("Hiding window", false);
		this.OnBeforeHide();
		if (FCSoundClip.IsValid(this._hideSound))
		{
			AudioPlayer.instance.PlaySoundEffect(this._hideSound, 0f, 1f, null, null, 0f, 1f, 0f, null, AudioPlayer.SoundGroup.Important, 0f);
		}
		// none and clash close at once; only custom waits for the animator, and only if one was
		// found at show time.
		switch (this._transitionOut)
		{
		case WindowV2.TransitionType.none:
		case WindowV2.TransitionType.clash:
			break;
		case WindowV2.TransitionType.custom:
			this.AddButtonBlock("Hide animation start");
			if (this._customAnimator != null)
			{
				yield return this._customAnimator.Hide(this, null);
			}
			break;
		}
		this.OnAfterHide();
		// Hide callbacks run before the object is destroyed or deactivated, so they can still read
		// the window.
		if (this._onHide != null)
		{
			this._onHide(this);
		}
		if (!this._dontDestroyOnHide)
		{
			UnityEngine.Object.Destroy(base.gameObject);
			UiManager.instance.UnloadAssets(0f, true);
		}
		else
		{
			base.gameObject.SetActive(false);
		}
		yield break;
	}

	public void AddButtonBlock(string reason)
	{
		this._buttonBlock++;
		this.LogMessage(string.Format("Added button block - reason: {0}, new total: {1}", reason, this._buttonBlock), false);
	}

	public void RemoveButtonBlock(string reason)
	{
		this._buttonBlock--;
		this.LogMessage(string.Format("Removed button block - reason: {0}, new total: {1}", reason, this._buttonBlock), false);
		// A negative count means more removes than adds, and IsBlocked treats it as unblocked.
		// Add, add, remove, for example, leaves 1, which still blocks.
		if (this._buttonBlock < 0)
		{
			this.LogMessage("Button add/remove block mismatch", true);
		}
	}

	public void ResetButtonBlock(string reason)
	{
		this._buttonBlock = 0;
		this.LogMessage(string.Format("Reset button block - reason: {0}", reason), false);
	}

	public bool IsBlocked()
	{
		return this._buttonBlock > 0;
	}

	/// <summary>
	/// With callIfShown, a window that is already shown calls cb at once and also keeps it
	/// registered.
	/// </summary>
	public void AddOnShowCallback(Action<WindowV2> cb, bool callIfShown = false)
	{
		this._onShow = (Action<WindowV2>)Delegate.Combine(this._onShow, cb);
		if (callIfShown && this._isShown)
		{
			cb(this);
		}
	}

	public void RemoveOnShowCallback(Action<WindowV2> cb)
	{
		this._onShow = (Action<WindowV2>)Delegate.Remove(this._onShow, cb);
	}

	public void AddOnHideCallback(Action<WindowV2> cb)
	{
		this._onHide = (Action<WindowV2>)Delegate.Combine(this._onHide, cb);
	}

	public void RemoveOnHideCallback(Action<WindowV2> cb)
	{
		this._onHide = (Action<WindowV2>)Delegate.Remove(this._onHide, cb);
	}

	public string GetName()
	{
		// Unity appends "(Clone)" to instantiated objects; "Shop(Clone)", for example, becomes
		// "Shop".
		return base.gameObject.name.Replace("(Clone)", string.Empty);
	}

	protected void LogMessage(string message, bool error = false)
	{
		message = "WindowV2 ( " + this.GetName() + " ): " + message;
		// _debugLogs is always false, so only error messages go to LogError.
		if (error || this._debugLogs)
		{
			ZENLANIX.Debug.LogError(message);
		}
		else
		{
			ZENLANIX.Debug.Log(message);
		}
	}
}
