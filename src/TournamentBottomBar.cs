/*
 * Shows a lobby bottom bar only when tuning data has arrived and at least one listed tournament's
 * theme starts with "Shinobi" or "GoldenAxe". Awake hides the bar and starts a coroutine that
 * waits for loading to finish, then subscribes to tournament list updates and lobby shows. Each
 * list update stores the array, refreshes the highest prize pool outside the slot machine, and
 * rechecks visibility. Update picks a page every few seconds: a locked page when the lowest lock
 * level is above the player's XP level, otherwise a message page. Each page fades in its title,
 * then its text. A click opens the tournament lobby, or on the locked page toggles a tooltip and
 * shakes the lock icon.
 */
using UnityEngine;
using System;
using DG.Tweening;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections;
using System.Collections.Generic;

public class TournamentBottomBar : MonoBehaviour
{
	public CanvasGroup _rootCg;
	[Header("Locked State")]
	public CanvasGroup _lockedCg;
	public TextBoxProxy _lockedText;
	public GameObject _lockedRoot;
	[SerializeField] private Transform _lockIcon;
	[SerializeField] private Transform _tooltip;
	[SerializeField] private TextBoxProxy _tooltipMessage;

	public CanvasGroup _messageCg;
	public TextBoxProxy _messageText;
	public GameObject _joinRoot;
	public Transform _lightsT;

	public RectTransform _lightsCanvas;
	/// <summary>
	/// UpdateShown divides the current canvas width by this to get the lights' X scale; e.g. a 1200
	/// wide canvas with 1000 here gives 1.2.
	/// </summary>
	public float _lightOriginalWidth;

	private CanvasGroup _currentCg;
	private PageType _currentPage = PageType.None;
	private TournamentDataManager _tdm;
	private Tournament[] _tournaments;
	private bool _inTournaments;
	private double _highestPrizePool;

	[Header("Active State")]
	public float _pageFageTime = 0.35f;
	public float _pageMinStaySeconds = 5f;
	/// <summary>
	/// MinValue lets the first Update that sees tournaments switch pages at once.
	/// </summary>
	private DateTime _lastPageSwitch = DateTime.MinValue;

	void Awake()
	{
		_tdm = TournamentDataManager.instance;

		_rootCg.alpha = 0f;
		_rootCg.gameObject.SetActive(false);

		// This callback is the only place _inTournaments is set, so the bar stays hidden until
		// tuning data arrives, even if tournaments came first.
		TuningDataManager.instance.AddOnGotTuningDataCallback(GotTuningData);

		// The wait runs on Brain's MonoBehaviour, so it is not stopped by this object's active
		// state.
		Brain.instance.StartCoroutine(WaitForLoaded());
	}

	private void GotTuningData(TuningData tuningData)
	{
		_inTournaments = true;

		UpdateShown();
	}

	void UpdateShown()
	{
		bool hasShinobi = false;
		if (_inTournaments && _tournaments != null)
		{
			for (int i = 0; i < _tournaments.Length; i++)
			{
				Tournament t = _tournaments[i];
				if (t.theme.StartsWith("Shinobi") || t.theme.StartsWith("GoldenAxe"))
				{
					hasShinobi = true;
					break;
				}
			}
		}
			
		_rootCg.gameObject.SetActive(hasShinobi);

		// The fade and lights rescale happen only while the bar is not fully opaque, so repeated
		// list updates don't restart them.
		if (hasShinobi && _rootCg.alpha < 1f)
		{
			_rootCg.DOFade(1f, _pageFageTime);

			float normal = (_lightsCanvas.sizeDelta.x / _lightOriginalWidth);
			if (_lightsT != null)
			{
				_lightsT.localScale = new Vector3(normal, 1f, 1f);
			}
		}
	}

	private IEnumerator WaitForLoaded()
	{
		while (!Brain.FullyLoaded)
		{
			yield return 1;
		}

		_tdm.TournamentListUpdated += OnTournamentListUpdated;
		UILobby.instance._onAfterShow += UpdatePrizePool;

		// Processes a list that was fetched before the subscription above existed.
		if (_tdm._tournaments != null && _tdm._tournaments.Length > 0)
		{
			OnTournamentListUpdated(_tdm._tournaments);
		}
	}

	private void OnTournamentListUpdated(Tournament[] tournaments)
	{
		_tournaments = tournaments;

		// Inside a slot machine the pool is left stale; the lobby's _onAfterShow refreshes it
		// later.
		if (!UiManager.instance.InSlotMachine)
		{
			UpdatePrizePool();
		}

		UpdateShown();
	}

	void Update()
	{
		if (_tournaments != null)
		{
			// With 5 seconds, a switch at 12:00:00 UTC allows the next at 12:00:05. A switch that
			// replaces a page takes 2.4 s of tweening (four 0.35 s fades plus 1 s), which fits
			// inside that gap.
			if (_lastPageSwitch.AddSeconds(_pageMinStaySeconds) < DateTime.UtcNow)
			{
				PageType page = PageType.Message;
				string messageTitle = "PRIZE POOL:";
				string messageText = _highestPrizePool.ToString("N0") + "!";
				// int.MaxValue marks "no lock found"; the loop keeps the lowest lock level of all
				// tournaments.
				int lockLevel = int.MaxValue;

				for (int i = 0; i < _tournaments.Length; i++)
				{
					Tournament t = _tournaments[i];
					lockLevel = Math.Min(t.GetLockLevel(), lockLevel);

					// Any tournament with more than 95% of its time left replaces the prize-pool
					// message.
					if (t.GetTimeLeftPercent() > 0.95f)
					{
						page = PageType.Message;
						messageTitle = "NEW TOURNAMENT";
						messageText = "STARTING NOW!";
					}
				}

				// check locked level
				if (lockLevel < int.MaxValue && lockLevel > (int)DataPersister.instance._data.xpLevel)
				{
					// The locked page overrides any message. E.g. lowest lock 10 and xpLevel 7
					// gives "Unlock at Level 10". With no tournaments lockLevel stays at MaxValue,
					// so the page is never locked.
					page = PageType.Locked;
					messageTitle = "Tournaments";
					messageText = string.Format("Unlock at Level {0:N0}", lockLevel);
					_lockedRoot.SetActive(true);
					_joinRoot.SetActive(false);
				}
				else
				{
					_lockedRoot.SetActive(false);
					_joinRoot.SetActive(true);
				}

				_lastPageSwitch = DateTime.UtcNow;
				ShowPage(page, messageTitle, messageText);
			}
		}
	}

	public enum PageType
	{
		None,
		Locked,
		Message,
	}

	/// <summary>
	/// None, and any other value, maps to null.
	/// </summary>
	private CanvasGroup GetCanvasGroupForPage(PageType page)
	{
		switch (page)
		{
		case PageType.Locked:
			return _lockedCg;
		case PageType.Message:
			return _messageCg;
		default:
			return null;
		}
	}

	private void ShowPage(PageType page, string messageTitle, string messageText)
	{
		_currentPage = page;
		CanvasGroup pageCg = GetCanvasGroupForPage(page);
		TextBoxProxy textbox = page == PageType.Locked ? _lockedText : _messageText;

		// When a page is showing, the old group fades out first. _currentCg is swapped inside the
		// callback, so it changes only once the old group is hidden. The same page is faded out
		// and back in too.
		if (_currentCg != null)
		{
			DOTween.Sequence()
				.Append(_currentCg.DOFade(0f, _pageFageTime))
				.AppendCallback(() =>
				{
					// switch
					_currentCg.gameObject.SetActive(false);

					_currentCg = pageCg;
					textbox.text = messageTitle;

					// Zero alpha before activation stops the new page from flashing at its old
					// opacity.
					pageCg.alpha = 0f;
					pageCg.gameObject.SetActive(true);

				})
				.Append(pageCg.DOFade(1f, _pageFageTime))
				.AppendInterval(1f)
				.Append(pageCg.DOFade(0f, _pageFageTime))
				.AppendCallback(() =>
					{
						textbox.text = messageText;
					}
				)
				.Append(pageCg.DOFade(1f, _pageFageTime));
		}
		else
		{
			// The first call has no previous page, so it skips the fade-out.
			_currentCg = pageCg;
			pageCg.alpha = 0f;
			textbox.text = messageTitle;
			pageCg.gameObject.SetActive(true);

			DOTween.Sequence()
				.Append(pageCg.DOFade(1f, _pageFageTime))
				.AppendInterval(1f)
				.Append(pageCg.DOFade(0f, _pageFageTime))
				.AppendCallback(() =>
					{
						textbox.text = messageText;
					}
				)
				.Append(pageCg.DOFade(1f, _pageFageTime));
		}
	}

	private void UpdatePrizePool()
	{
		// An empty or missing list keeps the last known highest pool.
		if (_tournaments == null || _tournaments.Length == 0)
		{
			return;
		}

		double highestPrizePool = 0;
		foreach (Tournament t in _tournaments)
		{
			if (t.prizePool > highestPrizePool)
			{
				highestPrizePool = t.prizePool;
			}
		}

		// A zero maximum keeps the previous value, so the message never drops to "0!".
		if (highestPrizePool > 0)
		{
			_highestPrizePool = highestPrizePool;
		}
	}
		
	public void OnClick()
	{
		// _currentPage holds the last page shown, even while its fade-in is still running.
		if (_currentPage != PageType.Locked)
		{
			UiManager.instance.ShowTournamentLobbyWindow();
		}
		else
		{
			ToggleTooltip();
			AnimateLock();
		}
	}

	private void ToggleTooltip()
	{
		if (_tooltip != null)
		{
			// The tooltip's active state decides whether this click hides it or shows it.
			if (_tooltip.gameObject.activeSelf)
			{
				Tooltip_OnClick();
			}
			else
			{
				ShowTooltip();
			}
		}
	}

	private void ShowTooltip()
	{
		if (_tooltip != null)
		{
			int lockLevel = int.MaxValue;
			if (_tournaments != null)
			{
				for (int i = 0; i < _tournaments.Length; i++)
				{
					Tournament t = _tournaments[i];
					lockLevel = Math.Min(t.GetLockLevel(), lockLevel);
				}
			}

			// Without any tournament there is no level to show, so the tooltip stays closed.
			if (lockLevel == int.MaxValue)
				return;
			
			_tooltipMessage.text = string.Format("UNLOCKS AT\nLEVEL {0}", lockLevel);

			// The scale tween and the delayed auto-hide share this id. Killing by id stops both a
			// pending show and a pending hide.
			DOTween.Kill(_tooltip.GetInstanceID());
			_tooltip.gameObject.SetActive(true);
			_tooltip.localScale = Vector3.zero;
			_tooltip.DOScale(1f, 0.3f).SetId(_tooltip.GetInstanceID())
				.OnComplete(() =>
				{
					// Closes itself 2 s after it is fully shown; true makes the delay ignore
					// Time.timeScale.
					DOVirtual.DelayedCall(2f, () =>
					{
						Tooltip_OnClick();

					}, true).SetId(_tooltip.GetInstanceID());
				});
		}
	}

	public void Tooltip_OnClick()
	{
		if (_tooltip != null)
		{
			DOTween.Kill(_tooltip.GetInstanceID());
			// Starting from full scale and active means the hide always plays in full, even if the
			// show tween was cut short.
			_tooltip.gameObject.SetActive(true);
			_tooltip.localScale = Vector3.one;
			_tooltip.DOScale(0f, 0.3f).SetId(_tooltip.GetInstanceID())
				.OnComplete(() =>
				{
					_tooltip.gameObject.SetActive(false);
				});
		}
	}

	private void AnimateLock()
	{
		if (_lockIcon != null)
		{
			float dur = 0.1f;
			// Swings to 20°, then runs 5 yoyo loops toward -20° at 0.1 s each, then returns to 0°,
			// for 0.7 s in total. The kill stops any shake still running.
			DOTween.Kill(_lockIcon.GetInstanceID());
			DOTween.Sequence()
				.Append(_lockIcon.DORotate(new Vector3(0f, 0f, 20f), dur))
				.Append(_lockIcon.DORotate(new Vector3(0f, 0f, -20f), dur).SetLoops(5, LoopType.Yoyo))
				.Append(_lockIcon.DORotate(new Vector3(0f, 0f, 0f), dur))
				.SetId(_lockIcon.GetInstanceID());
		}
	}
}
