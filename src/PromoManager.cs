/*
 * Keeps the game's promotion list and decides when promos are shown. A batch passed to GotPromos
 * waits for loading and store prices, is validated, and is split into three groups: coin store
 * promos, promos grouped by trigger type, and promos already in their active time. The first
 * non-empty batch also runs Init, which hooks lobby and slot machine events and starts a
 * once-a-second pruning loop. TriggerPromo gathers matching promos into a shared queue, and
 * ShowNextPromoInQueue downloads the best one. Its loaded bundle goes to TryShowPromo, whose
 * window hide callback removes it and shows the next. A small state machine gates these steps, and
 * all of this state is static and shared by every caller.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;

public static class PromoManager 
{
	/// <summary>
	/// Starts in WaitingForData, where ChangeState ignores every request until the first non-empty
	/// batch moves the state to Transition in GotPromosCor.
	/// </summary>
	static PromoManager()
	{
		_state = State.WaitingForData;
	}

	/// <summary>
	/// Off and WaitingForData block ChangeState; leaving Transition resets the queue and the
	/// consecutive-show count.
	/// </summary>
	private enum State
	{
		Off = 0,
		WaitingForData = 1,
		Lobby = 2,
		SlotMachine = 3,
		WaitingToShow = 4,
		Transition = 5,
	}

	public static bool _testMode;
	/// <summary>
	/// Raised when the pruning loop shrinks the active list, when AddActivePromo grows it, and
	/// after a non-empty batch is installed.
	/// </summary>
	public static event Action _onCheckedForActivePromos;
	const int MAX_CONSEC_SHOWS = 2; // we never really show more than 2 promos, even if more are queued up

	static State _state;
	/// <summary>
	/// Game time after which ShouldGetPromosWithSave asks for a new batch; set 300 seconds ahead on
	/// each handled batch and zeroed by ResetSaveTimer.
	/// </summary>
	static float _nextCheckTime;
	/// <summary>
	/// Promos shown since the queue last emptied or was capped; raised in the window callback of
	/// TryShowPromo.
	/// </summary>
	static int _consecPromoShows;
	/// <summary>
	/// Null until the first batch is handled; holds every validated promo, coin store ones
	/// included, for lookups by id.
	/// </summary>
	static PromoInfo[] _allPromos;
	/// <summary>
	/// Non-store promos keyed by trigger type; coin store promos never appear here or in
	/// _activePromos.
	/// </summary>
	static Dictionary<PromoInfo.TriggerType, List<PromoInfo>> _sortedPromos = new Dictionary<PromoInfo.TriggerType, List<PromoInfo>>();
	static List<PromoInfo> _activePromos = new List<PromoInfo>();
	static List<PromoInfo> _coinStores = new List<PromoInfo>();
	/// <summary>
	/// Promos waiting to be shown; the head stays queued while its window is up and is removed by
	/// RemoveFromQueue when it hides.
	/// </summary>
	static List<PromoInfo> _validPromoQueue = new List<PromoInfo>();
	/// <summary>
	/// Non-null while GotPromosCor runs, so a GotPromos call during that time drops its batch.
	/// </summary>
	static Coroutine _gotPromosCor = null;

	/// <summary>
	/// Runs only from the first non-empty batch, with the state at Transition, so SetReadyState
	/// here does move to Lobby or SlotMachine.
	/// </summary>
	static void Init()
	{
		UILobby.instance._onAfterShow += OnLobbyShow;
		SlotMachine.instance.OnIntroComplete += OnSlotMachineLoad;
		// Must come before OnLobbyShow, which only triggers promos when the state is already
		// Lobby.
		SetReadyState();
		OnLobbyShow(); // in case we're already in the lobby

		Brain.instance.StartCoroutine(CheckForActive());
	}

	public static bool IsEnabled()
	{
		return _state != PromoManager.State.Off;
	}

	/// <summary>
	/// Once a second, drops promos whose active time has ended and notifies listeners if any went;
	/// it keeps looping because nothing in this class sets WaitingForData again after Init.
	/// </summary>
	static IEnumerator CheckForActive()
	{
		while (_state != State.WaitingForData)
		{
			bool removedPromo = false;

			for (int i = 0; i < _activePromos.Count; ++i)
			{
				PromoInfo promoInfo = _activePromos[i];

				// there aren't that many active promos, so just do these checks in the main thread
				if (!promoInfo.InActiveTime())
				{
					// Decrementing i keeps the index on the element that slid into the removed
					// slot.
					_activePromos.RemoveAt(i);
					--i;
					removedPromo = true;
					FC.Debug.Log("PromoManager.CheckForActiv: promo " + promoInfo._id + " is no longer active");
				}
			}

			if (removedPromo && _onCheckedForActivePromos != null)
			{
				_onCheckedForActivePromos();
			}

			yield return new WaitForSeconds(1.0f);
		}
	}


	/// <summary>
	/// Only one batch is processed at a time; this one is ignored if another is still pending.
	/// </summary>
	public static void GotPromos(PromoInfo[] promoInfos)
	{
		if (_gotPromosCor == null)
		{
			_gotPromosCor = Brain.instance.StartCoroutine(GotPromosCor(promoInfos));
		}
	}

	/// <summary>
	/// Builds every collection locally and swaps them in together after the loop, so readers never
	/// see a half-built set.
	/// </summary>
	static IEnumerator GotPromosCor(PromoInfo[] promoInfos)
	{
		// Checks once per frame until the game is fully loaded and store prices exist.
		while (!Brain.FullyLoaded || IAPManager.instance._skuPrices.Count == 0) // wait for iap init
		{
			yield return null;
		}

		yield return null;

		_nextCheckTime = Time.time + 300.0f;
		if (promoInfos == null|| promoInfos.Length == 0)
		{
			// With an empty or null list, the early exit leaves _coinStores and the state
			// unchanged; the batch is done, so later GotPromos calls are taken.
			_allPromos = new PromoInfo[0];
			_sortedPromos = new Dictionary<PromoInfo.TriggerType, List<PromoInfo>>();
			_activePromos = new List<PromoInfo>();
			_gotPromosCor = null;
			yield break;
		}

		FC.Debug.Log(string.Format("got new promos count: {0}", promoInfos.Length));

		List<PromoInfo> allPromos = new List<PromoInfo>();
		List<PromoInfo> activePromos = new List<PromoInfo>();
		List<PromoInfo> coinStorePromos = new List<PromoInfo>();
		Dictionary<PromoInfo.TriggerType, List<PromoInfo>> sortedPromos = new Dictionary<PromoInfo.TriggerType, List<PromoInfo>>();

		foreach (PromoInfo promoInfo in promoInfos)
		{
			// Promos failing InitAndValidate are left out of every list, including _allPromos.
			if (promoInfo.InitAndValidate())
			{	
				// Coin store promos serve only the store getters and id lookups, never triggers.
				if (promoInfo.IsCoinStorePromo())
				{
					FC.Debug.Log(string.Format("Adding coin store promo: {0}", promoInfo._id));
					coinStorePromos.Add(promoInfo);
					allPromos.Add(promoInfo);
				}
				else
				{
					allPromos.Add(promoInfo);
					PromoInfo.TriggerType trigger = promoInfo._triggerType;

					if (!sortedPromos.ContainsKey(trigger))
					{
						FC.Debug.Log(string.Format("Adding sorted promo: {0}", promoInfo._id));
						sortedPromos.Add(trigger, new List<PromoInfo>());
					}

					sortedPromos[trigger].Add(promoInfo);

					// Only promos already inside their active time start in the active list;
					// others can join later through TryShowPromo.
					if (promoInfo.InActiveTime())
					{
						FC.Debug.Log(string.Format("Adding active promo: {0}", promoInfo._id));
						activePromos.Add(promoInfo);
					}
				}
			}
		}
	
		_allPromos = allPromos.ToArray();
		_activePromos = activePromos;
		_sortedPromos = sortedPromos;
		_coinStores = coinStorePromos;

		// Each of these three store types should be covered by at least one coin store promo;
		// whatever remains after the removals below is reported.
		List<PromoInfo.PromoType> checkTypes = new List<PromoInfo.PromoType>()
		{
			PromoInfo.PromoType.CoinStore,
			PromoInfo.PromoType.GemStore,
			PromoInfo.PromoType.VipData,
		};

		foreach (PromoInfo info in _coinStores)
		{
			if (checkTypes.Contains(info._promoType))
			{
				checkTypes.Remove(info._promoType);
			}
		}

		// Example: if only CoinStore and VipData promos arrive, GemStore remains, so the error is
		// logged and a log dump is sent.
		if (checkTypes.Count > 0)
		{
			FC.Debug.LogError("PromoManager: missing important promo data for types: " + string.Join(", ", checkTypes.Select(ct => ct.ToString()).ToArray()));
			ConsoleLog.instance.SendLogDump(false);
		}

		// Only the first non-empty batch finds WaitingForData here; later batches skip Init, so
		// there are no repeat subscriptions or a second pruning loop.
		if (_state == State.WaitingForData)
		{
			_state = State.Transition;
			Init();
		}

		if (_onCheckedForActivePromos != null)
		{
			_onCheckedForActivePromos();
		}

		// Cleared last, so a GotPromos call made from an event handler above is still dropped.
		_gotPromosCor = null;
	}

	/// <summary>
	/// Puts the manager into Transition so the next lobby show or slot machine intro sets the ready
	/// state; ignored before data arrives.
	/// </summary>
	public static void SetTransitionState()
	{
		ChangeState(State.Transition);
	}

	/// <summary>
	/// Same-state requests return early and keep the queue. Example: WaitingToShow to Lobby keeps
	/// queued promos, while Transition to Lobby clears them and the counter.
	/// </summary>
	static void ChangeState(State newState)
	{
		if (_state == State.Off || _state == State.WaitingForData || newState == _state)
		{
			return;
		}
		FC.Debug.Log(string.Format("PromoManager.ChangeState: old state: {0}, new state: {1}", _state, newState));

		if (_state == State.Transition)
		{
			_consecPromoShows = 0;
			_validPromoQueue.Clear();
		}

		_state = newState;
	}

	/// <summary>
	/// Chooses SlotMachine or Lobby from the UI; used after an aborted show to leave WaitingToShow.
	/// </summary>
	static void SetReadyState()
	{
		ChangeState(UiManager.instance.InSlotMachine ? PromoManager.State.SlotMachine : PromoManager.State.Lobby);
	}

	/// <summary>
	/// Returns the head of the sorted list, so the lowest _priority value wins; null when none
	/// match.
	/// </summary>
	public static PromoInfo GetActivePromoOfType(PromoInfo.TriggerType triggerType, PromoInfo.PromoType promoType = PromoInfo.PromoType.None)
	{
		List<PromoInfo> list = GetActivePromosOfType(triggerType, promoType);

		if (list.Count > 0)
		{
			return list[0];
		}

		return null;
	}

	/// <summary>
	/// Active reads the pruned active list and other triggers read their own group; an unknown
	/// trigger gives an empty list. Matches are filtered by type, IsActive and cooldown, then
	/// sorted, always into a new list.
	/// </summary>
	public static List<PromoInfo> GetActivePromosOfType(PromoInfo.TriggerType triggerType, PromoInfo.PromoType promoType = PromoInfo.PromoType.None)
	{
		List<PromoInfo> list;

		if (triggerType == PromoInfo.TriggerType.Active)
		{
			list = _activePromos;
		}
		else
		{
			if (!_sortedPromos.ContainsKey(triggerType))
			{
				return new List<PromoInfo>();
			}

			list = _sortedPromos[triggerType];
		}

		List<PromoInfo> retVal = new List<PromoInfo>();

		foreach (PromoInfo promoInfo in list)
		{
			if (promoInfo.CheckType(promoType) &&
				promoInfo.IsActive() &&
				!promoInfo.OnCooldown(triggerType))
			{
				retVal.Add(promoInfo);
			}
		}

		if (retVal.Count > 1)
		{
			retVal.Sort(SortPromoInfos);
		}
		
		return retVal;
	}

	/// <summary>
	/// Returns true when at least one promo was queued, even if the consecutive-show cap then
	/// clears the queue without showing it.
	/// </summary>
	public static bool TriggerPromo(PromoInfo.TriggerType triggerType, PromoInfo.PromoType promoType = PromoInfo.PromoType.None, bool checkInactive = true)
	{
		FC.Debug.Log(string.Format("PromoManager.TriggerPromo: trigger {0}, promoType {1}, checkInactive {2}", 
			triggerType, promoType, checkInactive));
		List<PromoInfo> promos = GetActivePromosOfType(triggerType, promoType);

		// Also adds promos of the trigger that are not active yet but are in their active time or
		// ready to activate; for Active, this search uses the Auto group.
		if (checkInactive)
		{
			if (triggerType == PromoInfo.TriggerType.Active)// "activeon" checks for active OR inactive
			{
				triggerType = PromoInfo.TriggerType.Auto;
			}

			// The 40-spin minimum applies only on this path. With 39 spins an Auto trigger returns
			// false even if the first lookup found promos, while with checkInactive false they are
			// queued anyway.
			if (triggerType == PromoInfo.TriggerType.Auto && DataPersister.instance._data.numSpins < 40)
			{
				FC.Debug.Log("PromoManager.TriggerPromo: not showing. less than 40 spins.");
				return false;
			}

			if (_sortedPromos.ContainsKey(triggerType))
			{
				foreach (PromoInfo promoInfo in _sortedPromos[triggerType])
				{
					if (promos.Any(pi => pi._url == promoInfo._url)) // this promoInfo is already in the list from GetActivePromosOfType
					{
						continue;
					}

					// Same type and cooldown filter as GetActivePromosOfType, but checked against
					// the remapped trigger.
					if (!promoInfo.CheckType(promoType) || promoInfo.OnCooldown(triggerType))
					{
						continue;
					}

					if (promoInfo.InActiveTime() || promoInfo.ReadyToActivate()) 
					{
						FC.Debug.Log("PromoManager.TriggerPromo: found valid promo " + promoInfo._id);
						promos.Add(promoInfo);
					}
				}
			}	
		}

		if (promos.Count > 0)
		{
			_validPromoQueue.AddRange(promos);
			ShowNextPromoInQueue();
			return true;
		}

		return false;
	}

	/// <summary>
	/// Removes every entry with the same _url, so duplicates queued by repeated triggers leave
	/// together.
	/// </summary>
	static void RemoveFromQueue(PromoInfo promoInfo)
	{
		if (promoInfo != null && _validPromoQueue != null && _validPromoQueue.Count > 0)
		{
			for (int i = 0; i < _validPromoQueue.Count; ++i)
			{
				if (_validPromoQueue[i]._url == promoInfo._url)
				{
					_validPromoQueue.RemoveAt(i);
					--i;
				}
			}
		}
	}
		
	/// <summary>
	/// Shows at most one promo per call; the next call comes from the hide callback set in
	/// TryShowPromo. Worked count: the first show sets the counter to 1 and its hide shows a
	/// second, raising it to 2. The second hide finds 2 &gt;= MAX_CONSEC_SHOWS, clears the rest and
	/// resets the counter to 0.
	/// </summary>
	static void ShowNextPromoInQueue()
	{
		if (_validPromoQueue != null && _validPromoQueue.Count > 0)
		{
			if (_consecPromoShows >= MAX_CONSEC_SHOWS)
			{
				FC.Debug.Log(string.Format("PromoManager: {0} promos shown in a row. {1} more in queue but we'll show them later", _consecPromoShows, _validPromoQueue.Count));
				_validPromoQueue.Clear();
				_consecPromoShows = 0;
				return;
			}

			// Sorting on each call puts newly appended promos into priority order before one is
			// picked.
			_validPromoQueue.Sort(SortPromoInfos);

			for (int i = 0; i < _validPromoQueue.Count; ++i)
			{
				PromoInfo pi = _validPromoQueue[i];

				if (pi.IsCurrentlyValidPromo())
				{
					DownloadAndShowPromo(pi);
					break;
				}

				FC.Debug.Log(string.Format("PromoManager: {0} no longer valid, removing from queue", pi._id));
				// Every earlier entry has already been removed, so i is 0 here and RemoveAt(0)
				// drops this same entry; --i then re-reads index 0.
				_validPromoQueue.RemoveAt(0);
				--i;
			}
		}
		else
		{
			// An empty queue also ends the run of consecutive shows.
			_consecPromoShows = 0;
		}
	}

	/// <summary>
	/// Sorts ascending on _priority, then _priority2, then GetLastSeenTime. Example: priorities 1
	/// and 2 put 1 first; at equal priorities the earlier last-seen value comes first.
	/// </summary>
	static int SortPromoInfos(PromoInfo a, PromoInfo b)
	{
		int sortOrder = a._priority.CompareTo(b._priority);

		if (sortOrder == 0)
		{
			sortOrder = a._priority2.CompareTo(b._priority2);
		}
			
		if (sortOrder == 0)
		{
			sortOrder = a.GetLastSeenTime().CompareTo(b.GetLastSeenTime());
		}

		return sortOrder;
	}

	/// <summary>
	/// True when an active event promo has a TryEnterMachine action naming the theme; only the
	/// active list is searched.
	/// </summary>
	public static bool IsThemeUnlocked(string themeId)
	{
		foreach (PromoInfo promoInfo in _activePromos)
		{
			if (promoInfo._promoType == PromoInfo.PromoType.Event && promoInfo.IsActive())
			{
				foreach (PromoAction a in promoInfo.GetActionsOfType(PromoAction.ActionType.TryEnterMachine))
				{
					if (a.ContainsTheme(themeId))
					{
						return true;
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Clears four lists of the persisted log and the queue; _activePromos and the promo groups
	/// stay unchanged.
	/// </summary>
	public static void ClearPromoActiveTimes()
	{
		PersistedDataLog log = PersistedDataLog.GetLog();

		log.promoActivateTimes.Clear();
		log.promoDisplayGroupActivateTimes.Clear();
		log.promoSeenTimes.Clear();
		log.shownPromoLog.Clear();
		_validPromoQueue.Clear();
	}

	public static void ResetSaveTimer()
	{
		_nextCheckTime = 0.0f;
	}

	/// <summary>
	/// True before the first batch, and again once 300 seconds have passed since the last batch was
	/// handled.
	/// </summary>
	public static bool ShouldGetPromosWithSave()
	{
		return _state == State.WaitingForData || Time.time >= _nextCheckTime;
	}

	/// <summary>
	/// Returns the stored array itself, not a copy.
	/// </summary>
	public static PromoInfo[] GetAllPromos()
	{
		return _allPromos;
	}

	/// <summary>
	/// Returns the first match in batch order, or null when none passes IsCurrentlyValidPromo.
	/// </summary>
	static PromoInfo GetStorePromo(PromoInfo.PromoType promoType)
	{
		foreach (PromoInfo info in _coinStores)
		{
			if (info._promoType == promoType && info.IsCurrentlyValidPromo()) // active and not on cooldown
			{
				return info;
			}
		}
		return null;
	}

	public static PromoInfo GetCoinStorePromo()
	{
		return GetStorePromo(PromoInfo.PromoType.CoinStore);
	}

	public static PromoInfo GetGemStorePromo()
	{
		return GetStorePromo(PromoInfo.PromoType.GemStore);
	}

	public static PromoInfo GetVipDataPromo()
	{
		return GetStorePromo(PromoInfo.PromoType.VipData);
	}

	/// <summary>
	/// True when an active promo lists the SKU in a combo; null combo arrays and null entries are
	/// skipped.
	/// </summary>
	public static bool IsActivePromoSku(string sku)
	{
		for (int i = 0; i < _activePromos.Count; ++i)
		{
			PromoInfo pi = _activePromos[i];
			if (pi.IsActive())
			{
				PromoInfo.ComboInfo[] comboInfo = pi._comboInfo;
				if (comboInfo != null)
				{
					for (int j = 0; j < comboInfo.Length; ++j)
					{
						PromoInfo.ComboInfo combo = comboInfo[j];
						if (combo != null && combo._sku == sku)
						{
							return true;
						}
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Sends the prefab to WindowManager with a callback that sets up the created window and wires
	/// its hide to RemoveFromQueue and ShowNextPromoInQueue.
	/// </summary>
	public static void TryShowPromo(PromoV2 promo, PromoInfo info, DownloadRequest request = null, string refer = "")
	{
		// Nothing is shown while the end of a spin is being handled: the bundle is released and
		// the state returns to ready. The queue entry stays in place, and no callback re-triggers it.
		if (SlotMachine.instance._isHandlingEndOfSpin)
		{
			request.DoneWithAssetBundle(DownloadRequestSource.PromoShow, true);
			SetReadyState();
			return;
		}

		FC.Debug.Log("PromoManager.TryShowPromo: showing promo " + info._id);
		WindowManager.instance.TryShowWindow(new WindowRequest(promo.gameObject, info._id, 0, 
			(WindowV2 window) => {
				PromoV2 shownPromo = window.GetComponent<PromoV2>();
				shownPromo.Init(info, request, refer);

				// This hide callback is what advances the queue after each shown promo.
				shownPromo.AddOnHideCallback((WindowV2 promoWindow) => {
					RemoveFromQueue(((PromoV2)promoWindow)._info);
					ShowNextPromoInQueue();
				});

				// Promos found by the inactive search join the active list once shown, if IsActive
				// now reports true.
				if (shownPromo._info.IsActive() && !_activePromos.Contains(shownPromo._info))
				{
					AddActivePromo(shownPromo._info);
				}

				if (!UiManager.instance.InSlotMachine && UILobby.instance != null)
				{
					UILobby.instance.ResetTags(false);
				}

				// Counted here when the window is set up, not when ShowNextPromoInQueue picks the
				// promo.
				++_consecPromoShows;
			}
		), BusyBehaviour.Queue);
	}

	/// <summary>
	/// Promos with a DontActivate action can be shown but are never kept as active; sorting keeps
	/// this list in SortPromoInfos order.
	/// </summary>
	static void AddActivePromo(PromoInfo promoInfo)
	{
		if (promoInfo.HasActionType(PromoAction.ActionType.DontActivate))
		{
			return;
		}

		_activePromos.Add(promoInfo);

		if (_activePromos.Count > 1)
		{
			_activePromos.Sort(SortPromoInfos);
		}

		if (_onCheckedForActivePromos != null)
		{
			_onCheckedForActivePromos();
		}
	}

	/// <summary>
	/// Moves from Transition to Lobby. In Lobby it triggers auto promos and then tries the other
	/// lobby popups, whether or not a promo was queued.
	/// </summary>
	static void OnLobbyShow()
	{
		if (_state == State.Transition)
		{
			ChangeState(State.Lobby);
		}

		if (_state == State.Lobby)
		{
			TriggerPromo(PromoInfo.TriggerType.Auto);

			OtherLobbyPopups();
		}
	}

	/// <summary>
	/// Shows at most one popup, with the VIP reward checked before the gift box, and returns
	/// whether one was shown.
	/// </summary>
	static bool OtherLobbyPopups()
	{
		// the lobby VipWindow also does this check
		VipManagerModel vipModel = Brain.instance._vipManagerModel;
		if (vipModel._promoActive && vipModel.PromoCanClaimReward() && GetVipDataPromo() != null)
		{
			UiManager.instance.ShowVipPromoReward();
			return true;
		}

		if (FreeGiftManager.instance._freeGifts.Any(gift => !gift.Value.claimed))
		{
			UiManager.instance.ShowGiftBoxWindow();
			return true;
		}

		return false;
	}

	/// <summary>
	/// Only ends a transition; unlike the lobby, no promo is triggered here.
	/// </summary>
	static void OnSlotMachineLoad()
	{
		if (_state == State.Transition)
		{
			ChangeState(State.SlotMachine);
		}
	}

	/// <summary>
	/// Uses the first promo with that id in _allPromos; an unknown id does nothing.
	/// </summary>
	public static void DownloadAndShowPromo(string id)
	{
		foreach (PromoInfo promoInfo in _allPromos)
		{
			if (promoInfo._id == id)
			{
				DownloadAndShowPromo(promoInfo);
				return;
			}
		}
	}

	/// <summary>
	/// Refuses promos whose URL contains _noart_. The id travels as user data so the loaded bundle
	/// can find its promo again.
	/// </summary>
	public static void DownloadAndShowPromo(PromoInfo info)
	{
		if (info._url.Contains("_noart_"))
		{
			FC.Debug.LogError("PromoManager.DownloadAndShowPromo: tried to download promo with no art");
			return;
		}

		FC.Debug.Log(string.Format("PromoManager.DownloadAndShowPromo: start. promo id: {0}", info._id));
		// OnPromoDownloaded and OnPromoBundleLoadedCor check for WaitingToShow, so a state change
		// in between cancels the show. A successful show leaves the state here until
		// SetTransitionState or SetReadyState moves it.
		ChangeState(State.WaitingToShow);

		DownloadRequestCallbackGroup callbacks = new DownloadRequestCallbackGroup();
		callbacks._successCb = OnPromoDownloaded;
		callbacks._assetBundleLoadedCb = OnPromoBundleLoaded;
		callbacks._errorCb = OnPromoDownloadError;

		DownloadManager.instance.DownloadPromo(info._url, DownloadRequestSource.PromoShow, callbacks, 0, info._id);
	}
		
	/// <summary>
	/// Returns to the ready state; the failed promo is not removed from the queue.
	/// </summary>
	static void OnPromoDownloadError(DownloadRequest request)
	{
		FC.Debug.Log(string.Format("PromoManager.OnPromoDownloadError: promo {0}", request._userData));
		SetReadyState();
	}

	/// <summary>
	/// Loads the bundle only if the state is still WaitingToShow; otherwise it releases the bundle.
	/// </summary>
	public static bool OnPromoDownloaded(DownloadRequest request)
	{
		FC.Debug.Log(string.Format("PromoManager.OnPromoDownloaded: success! promo {0}, path {1}", request._userData, request._path));

		if (_state == State.WaitingToShow)
		{
			request.LoadAssetBundle(DownloadRequestSource.PromoShow);
		}
		else
		{
			request.DoneWithAssetBundle(DownloadRequestSource.PromoShow, true);
		}

		return true;
	}

	static void OnPromoBundleLoaded(DownloadRequest request)
	{
		Brain.instance.StartCoroutine(OnPromoBundleLoadedCor(request));
	}

	/// <summary>
	/// Finds the promo by id and loads the asset named by its URL. It then waits for WindowManager
	/// to unblock and checks the state and validity once more before showing.
	/// </summary>
	static IEnumerator OnPromoBundleLoadedCor(DownloadRequest request)
	{
		PromoInfo info = null;

		foreach (PromoInfo promoInfo in _allPromos)
		{
			if (promoInfo._id == (string)request._userData)
			{
				info = promoInfo;
				break;
			}
		}

		if (info == null)
		{
			FC.Debug.Log("PromoManager.OnPromoBundleLoaded: couldn't find promoInfo for " + (string)request._userData);
			yield break;
		}
			
		AssetBundleRequest load = request._assetBundle.LoadAssetAsync(info._url);
		yield return load;

		if (load.asset == null) 
		{
			string msg = "PromoManager.OnPromoBundleLoaded: COULD NOT LOAD PROMO: " + request._userData + ", " + request._path;
			FC.Debug.LogError(msg);
			ConsoleLog.instance.SendLogDump(false);
			// Deletes the downloaded file after a failed load.
			DownloadManager.instance.DeleteFile(request._filename);
			yield break;
		}

		GameObject prefab = load.asset as GameObject;
		PromoV2 promo = prefab.GetComponent<PromoV2>();

		while (WindowManager.instance.IsBlocked()) // this shoudln't really happen anymore since we queue promos that come in when others are showing. but ok to leave
		{
			yield return null;
		}

		if (_state == State.WaitingToShow && info.IsCurrentlyValidPromo()) // check if the state changed while we were downloading asset bundle
		{
			TryShowPromo(promo, info, request, "PromoManager");
		}
		else
		{
			FC.Debug.Log("PromoManager.OnPromoBundleLoaded: state changed or no longer valid, not showing promo " + info._id);
			// Releases the bundle when the promo is not shown.
			request.DoneWithAssetBundle(DownloadRequestSource.PromoShow, true);
		}
	}
		
}
