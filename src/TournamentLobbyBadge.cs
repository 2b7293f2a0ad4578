/*
 * Shows an animated prize-pool badge in the lobby top bar. It waits for loading plus 4 seconds,
 * moves under LobbyTopBar, then subscribes to tournament list updates, lobby shows, and
 * slot-machine loads, which hide it. UpdatePrizePool finds the highest pool. The first time, it
 * resets the CreditBalance to that amount and pops the badge in. After that, it adds only the
 * difference to the balance.
 */
using UnityEngine;
using DG.Tweening;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections;
using System.Collections.Generic;

public class TournamentLobbyBadge : MonoBehaviour
{
	public CanvasGroup _rootCg;
	public Vector2 _anchorPos;
	public CreditBalance _prizePool;
	public RectTransform _slider;
	public CanvasGroup _sliderCg;

	private TournamentDataManager _tdm;
	private bool _shown = false;
	private Tournament[] _tournaments;

	void Awake()
	{
		Hide();
		_tdm = TournamentDataManager.instance;

		StartCoroutine(WaitForLoaded());
	}

	private IEnumerator WaitForLoaded()
	{
		while (!Brain.FullyLoaded)
		{
			yield return 1;
		}
			
		yield return new WaitForSeconds(4f);

		// The world position is kept during reparenting, then overwritten by _anchorPos in the new
		// parent.
		transform.SetParent(LobbyTopBar.instance.transform, true);
		GetComponent<RectTransform>().anchoredPosition = _anchorPos;

		_tdm.TournamentListUpdated += OnTournamentListUpdated;
		UILobby.instance._onAfterShow += UpdatePrizePool;

		// Hiding clears _shown, so the next pool update after a lobby show resets the balance and
		// plays the pop-in again.
		SlotMachine.instance.OnLoad += (SlotMachineThemeConfig config) =>
		{
			Hide();
		};

		if (_tdm._tournaments != null && _tdm._tournaments.Length > 0)
		{
			OnTournamentListUpdated(_tdm._tournaments);
		}
	}

	private void OnTournamentListUpdated(Tournament[] tournaments)
	{
		_tournaments = tournaments;

		if (!UiManager.instance.InSlotMachine)
		{
			UpdatePrizePool();
		}
	}
		
	private void UpdatePrizePool()
	{
		if (_tournaments == null || _tournaments.Length == 0)
		{
			return;
		}
			
		// Pools are compared as double, as the bottom bar does, so large values keep their precision.
		double highestPrizePool = 0d;
		foreach (Tournament t in _tournaments)
		{
			if (t.prizePool > highestPrizePool)
			{
				highestPrizePool = t.prizePool;
			}
		}
			
		if (highestPrizePool > 0d)
		{
			ObscuredDouble existingCredits = _prizePool._actualCredits;
			if (_shown)
			{
				// Adds the difference from the displayed amount; e.g. 1,000,000 shown and
				// 1,200,000 new adds 200,000. The second argument says whether the pool shrank.
				_prizePool.AddCredits(highestPrizePool - (double)existingCredits, 
					(highestPrizePool < (double)existingCredits), false, CreditBalanceModel.Giver.SlotMachineWin, string.Empty, 0d, 0f, false, false);
			}
			else
			{
				// Clears the old balance first, so the start value and the added credits both
				// equal the new pool.
				_prizePool.Reset();
				_prizePool.AddStartCredits(highestPrizePool);
				_prizePool.AddCredits(highestPrizePool, true, false, CreditBalanceModel.Giver.SlotMachineWin, string.Empty, 0d, 0f, false, false);
				Show();
			}
		}
	}

	private void Hide()
	{
		_rootCg.gameObject.SetActive(false);
		_shown = false;
	}

	private void Show()
	{
		_shown = true;
		Transform t = _rootCg.transform;
		t.localScale = Vector3.one * 0.5f;

		// The slider shrinks to 110 wide, then grows back after the scale-in. The pop-in takes 1.2
		// s (0.5 + 0.35 + 0.35).
		Vector2 originalSliderSize = _slider.sizeDelta;
		_slider.sizeDelta = new Vector2(110f, originalSliderSize.y);

		_sliderCg.alpha = 0;
		_rootCg.alpha = 0;
		_rootCg.gameObject.SetActive(true);
		_rootCg.DOFade(1f, 0.35f);
		DOTween.Sequence()
			.Append(t.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack))
			.Append(_slider.DOSizeDelta(originalSliderSize, 0.35f))
			.Append(_sliderCg.DOFade(1f, 0.35f));
	}

	public void OnClick()
	{
		UiManager.instance.ShowTournamentLobbyWindow();
	}
}
