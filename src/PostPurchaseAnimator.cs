/*
 * Animates the rewards of a post-purchase dialog that must sit on the same GameObject. Awake hooks
 * the dialog's create event and hide callback and blocks its buttons. On create, the positive
 * amounts become a prize list and an intro animation plays; its "ShowPrize" event starts a
 * coroutine that opens the chest, jumps each prize label into its own generated slot, then lifts
 * the button block and shows tap to continue. When the dialog hides, AnimatePrizes flies
 * projectiles from each label toward its balance counter with staggered delays, and it adds coins
 * and gems to their balances. The _state field tracks these phases.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

[RequireComponent(typeof(PostPurchaseDialog))]
public class PostPurchaseAnimator : MonoBehaviour
{
	private class InputData
	{
		public double _coins { get; set; }
		public double _gems { get; set; }
		public double _vipPoints { get; set; }
		public double _pinata { get; set; }
	}

	/// <summary>
	/// Only when this is set does the intro play and send the events that start the prize reveal
	/// and the sounds.
	/// </summary>
	[SerializeField] private GenericAnimation _animator;

	[Header("Prizes")]
	[SerializeField] private Transform _prizeRoot;
	/// <summary>
	/// Every prize label is moved here before it jumps to its slot.
	/// </summary>
	[SerializeField] private Transform _prizeStart;
	[SerializeField] private ImageAndTextBox _prizeCoin;
	[SerializeField] private ImageAndTextBox _prizeVIP;
	[SerializeField] private ImageAndTextBox _prizeGem;
	[SerializeField] private ImageAndTextBox _prizePinata;
	[SerializeField] private ImageAndTextBox _prizeStars;
	[SerializeField] private ImageAndTextBox _prizeCards;
	/// <summary>
	/// Emitters used by AnimatePrizes, which detaches each one and destroys it after its last hit,
	/// so each emitter serves one flight.
	/// </summary>
	[SerializeField] private Projectiles _coins;
	[SerializeField] private Transform _coinDiePrefab;
	[SerializeField] private Transform _vipDiePrefab;
	[SerializeField] private Transform _starDiePrefab;
	[SerializeField] private Transform _pinataDiePrefab;
	[SerializeField] private Transform _cardsDiePrefab;
	[SerializeField] private Projectiles _gems;
	[SerializeField] private Projectiles _vip;
	[SerializeField] private Projectiles _pinata;
	[SerializeField] private Projectiles _stars;
	[SerializeField] private Projectiles _cards;

	[Header("Chest Setup")]
	[SerializeField] private ChestView _chestView;
	[SerializeField] private GameObject _chestGlow;

	[Header("Sounds")]
	[SerializeField] private FCSoundClip _meterMoveDownSound;
	[SerializeField] private FCSoundClip _questCompleteSound;
	[SerializeField] private FCSoundClip _chestOpenSound;
	[SerializeField] private FCSoundClip _prizePopSound;

	[Header("UI Elements")]
	[SerializeField] private GameObject _tapToContinue;

	[Serializable]
	public class ChestView
	{
		public GameObject _opened;
		public GameObject _closed;
	}

	/// <summary>
	/// One reward amount and its type, kept in _prizes and passed to the public static
	/// AnimatePrizes.
	/// </summary>
	public class PrizeEntry
	{
		public PrizeEntry(double amount, TreasurePrizeType type) { _amount = amount; _type = type; }
		public double _amount { get; set; }
		public TreasurePrizeType _type { get; set; }
	}

	/// <summary>
	/// Ties a prize type to its emitter, its hit effect and the world positions the flight runs
	/// between; the positions are read when the views are built.
	/// </summary>
	public class PrizeView
	{
		public Projectiles _projectiles;
		public Transform _diePrefab;
		public TreasurePrizeType _type;
		public Vector3 from;
		public Vector3 to;
	}

	private enum State
	{
		Idle,
		Animating,
		WaitingForInput,
		AnimatingIntro
	}

	private enum ChestState
	{
		Closed,
		Collecting
	}

	/// <summary>
	/// Set to Animating when the reveal coroutine starts and to WaitingForInput when it ends;
	/// ScreenButton acts only while Animating.
	/// </summary>
	private State _state;
	/// <summary>
	/// One slot per prize, at the same index as the matching entry in _prizes.
	/// </summary>
	private List<Transform> _prizeRoots;
	/// <summary>
	/// The order in which entries are added fixes both the slot order and the order of the flight
	/// delays.
	/// </summary>
	private List<PrizeEntry> _prizes = new List<PrizeEntry>();
	private PostPurchaseDialog _postPurchase;

	private void Awake()
	{
		// The null check guards the hook-up even though RequireComponent adds the dialog.
		_postPurchase = GetComponent<PostPurchaseDialog>();
		if (_postPurchase != null)
		{
			_postPurchase._OnCreate += PostPurchaseOnCreate;
			_postPurchase.AddOnHideCallback(PostPurchaseOnHide);
			// The "Opening Prize" block holds the dialog's buttons until ShowPrizesCor removes it
			// with the same key.
			_postPurchase.AddButtonBlock("Opening Prize");
		}
	}

	private void PostPurchaseOnCreate(double coins, float vip, double gems, double stars, int cards)
	{
		// Zero or negative amounts add no entry; for example coins 5000, vip 0 and gems 20 give
		// two entries, coins then gems.
		if (coins > 0)
		{
			_prizes.Add(new PrizeEntry(coins, TreasurePrizeType.CoinVariableAmount));
		}
		if (vip > 0)
		{
			_prizes.Add(new PrizeEntry(vip, TreasurePrizeType.VIPPoints));
		}
		if (gems > 0)
		{
			_prizes.Add(new PrizeEntry(gems, TreasurePrizeType.Gems));
		}
		if (stars > 0)
		{
			_prizes.Add(new PrizeEntry(stars, TreasurePrizeType.RewardStar));
		}
		if (cards > 0)
		{
			_prizes.Add(new PrizeEntry(cards, TreasurePrizeType.Cards));
		}

		if (_animator != null)
		{
			_state = State.AnimatingIntro;
			// The handler is subscribed before Play so that events fired early in the animation
			// are still received.
			_animator.OnEvent += AnimatorOnEvent;
			_animator.Play();
		}

		// The low-pass filter added here is removed in PostPurchaseOnHide.
		AudioPlayer.instance.FadeMusicWithLowPassFiler();
	}

	private void PostPurchaseOnHide(WindowV2 wnd)
	{
		AudioPlayer.instance.RemoveMusicLowPassFilter();

		// The views are built at hide time, so their start and end positions are read then.
		AnimatePrizes(_prizes, GetPrizeViews());
	}

	private void AnimatorOnEvent(string eventName)
	{
		switch (eventName)
		{
			case "ShowPrize":
			{
				StartCoroutine(ShowPrizesCor(0.0f));
			}
			break;

			case "MoveDown":
			{
				PlaySound(_meterMoveDownSound);
				break;
			}
			
			case "QuestComplete":
			{
				PlaySound(_questCompleteSound);
				break;
			}
		}
	}

	private void ScreenButton()
	{
		// A screen press only skips the intro animation while prizes are animating; it does
		// nothing in other states.
		if (_state == State.Animating)
		{
			_animator.SkipToEnd();
		}
	}

	private IEnumerator ShowPrizesCor(float delay)
	{
		_state = State.Animating;

		yield return new WaitForSeconds(delay);

		// Slots are created before the chest opens, one for each prize entry.
		CreatePrizeRoots();

		SetChest(ChestState.Collecting);
		yield return new WaitForSeconds(0.5f);

		PlaySound(_chestOpenSound);

		for (int i = 0; i < _prizes.Count; i++)
		{
			PrizeEntry prize = _prizes[i];

			ImageAndTextBox prizeView = GetPrizeView(prize._type);
			// A prize with no label is logged and skipped, but i still advances, so its slot stays
			// empty.
			if (prizeView == null)
			{
				FC.Debug.LogError("No view for prize " + prize._type);
				continue;
			}

			FCUtils.SafeSetStatus(prizeView, true);

			// "N0" adds group separators and no decimals, so 12500 becomes "12,500" under a
			// culture that uses commas.
			prizeView.Set(prize._amount.ToString("N0"));
			prizeView.transform.position = _prizeStart.transform.position;

			// Each label jumps 50 units high once over 0.5 seconds, then scales to 1.1 and back in
			// two 0.1-second yoyo loops.
			Sequence tween = prizeView.transform.DOJump(_prizeRoots[i].position, 50f, 1, 0.5f).OnComplete(() =>
			{
				prizeView.transform.DOScale(1.1f, 0.1f).SetLoops(2, LoopType.Yoyo);
			});

			// Prizes start 0.2 seconds apart, and the last one waits only for its jump, not for
			// the scale pop. With no prizes the loop is skipped and the block is lifted at once.
			if (i != _prizes.Count - 1)
			{
				yield return new WaitForSeconds(0.2f);
			}
			else
			{
				yield return tween.WaitForCompletion();
			}
		}

		_postPurchase.RemoveButtonBlock("Opening Prize");

		FCUtils.SafeSetStatus(_tapToContinue, true);
		_state = State.WaitingForInput;
	}

	/// <summary>
	/// Each call builds a new list; the slots use RectTransform, and SetParent with false keeps
	/// their local values under _prizeRoot.
	/// </summary>
	private void CreatePrizeRoots()
	{
		_prizeRoots = new List<Transform>();

		for (int i = 0; i < _prizes.Count; i++)
		{
			GameObject root = new GameObject("root-prize" + i, new[] {typeof(RectTransform)});
			root.transform.SetParent(_prizeRoot, false);
			_prizeRoots.Add(root.transform);
		}
	}

	/// <summary>
	/// Builds one view per prize type from the current scene positions; the gems view has no hit
	/// effect.
	/// </summary>
	private List<PrizeView> GetPrizeViews()
	{
		List<PrizeView> prizeViews = new List<PrizeView>();

		prizeViews.Add(new PrizeView()
		{
			_projectiles = _coins,
			_diePrefab = _coinDiePrefab,
			_type = TreasurePrizeType.CoinVariableAmount,
			from = _prizeCoin.transform.position,
			to = CreditBalance.instanceTotalCredits._coinTarget.position
		});

		prizeViews.Add(new PrizeView()
		{
			_projectiles = _vip,
			_diePrefab = _vipDiePrefab,
			_type = TreasurePrizeType.VIPPoints,
			from = _prizeVIP.transform.position,
			to = CreditBalance.instanceTotalCredits._coinTarget.position
		});

		prizeViews.Add(new PrizeView
		{
			_projectiles = _gems,
			_diePrefab = null,
			_type = TreasurePrizeType.Gems,
			from = _prizeGem.transform.position,
			to = CreditBalance.instanceGems._coinTarget.position
		});

		prizeViews.Add(new PrizeView
		{
			_projectiles = _stars,
			_diePrefab = _starDiePrefab,
			_type = TreasurePrizeType.RewardStar,
			from = _prizeStars.transform.position,
			to = CreditBalance.instanceTotalCredits._coinTarget.position
		});

		prizeViews.Add(new PrizeView
		{
			_projectiles = _pinata,
			_diePrefab = _pinataDiePrefab,
			_type = TreasurePrizeType.Pinata,
			from = _prizeStars.transform.position,
			to = Bonus.instance._coinSource.transform.position
		});

		prizeViews.Add(new PrizeView
		{
			_projectiles = _cards,
			_diePrefab = _cardsDiePrefab,
			_type = TreasurePrizeType.Cards,
			from = _prizeCards.transform.position,
			to = CreditBalance.instanceTotalCredits._coinTarget.position
		});

		return prizeViews;
	}

	public static void AnimatePrizes(List<PrizeEntry> prizes, List<PrizeView> prizeViews)
	{
		// The delay builds up in list order: +0.5 after a coin flight and +0.25 after each other
		// flight. For coins, VIP and gems the starts are 0, 0.5 and 0.75 seconds, but only when
		// each emitter is present.
		float delay = 0;

		foreach (PrizeEntry prize in prizes)
		{
			// Find returns the first view whose type matches; if there is none, the error is
			// logged and the prize is skipped.
			PrizeView view = prizeViews.Find((v) => v._type == prize._type);
			if (view == null)
			{
				FC.Debug.LogError("View not found");
				continue;
			}

			switch (prize._type)
			{
				case TreasurePrizeType.CoinVariableAmount:
				{
					FC.Debug.Log($"Animating {prize._type}. Amounnt: {prize._amount}.");

					// Coins are credited straight away; the flight that follows only shows the
					// change.
					CreditBalance.instanceTotalCredits.AddCredits(prize._amount);
					AudioPlayer.instance.PlayLobbyCoinLoop(1.4f, delay);

					if (view._projectiles != null)
					{
						Projectiles proj = view._projectiles;
						Transform fx = view._diePrefab;

						// The emitter is detached from the dialog's hierarchy before it emits.
						proj.transform.SetParent(null);

						// Ten coins are emitted at rate 10, each hit spawns the coin effect at the
						// target, and the last hit destroys the emitter.
						proj.Emit(view.from, view.to,
								  new Projectiles.EmitParams().SetDelay(delay)
															  .SetEmitCount(10)
															  .SetEmitRate(10f)
															  .OnStart(() =>
															  {
																// Just make them invisible until the delay has passed.
																SpriteRenderer sr = proj.gameObject.GetComponentInChildren<SpriteRenderer>();
																FCUtils.SafeSetStatus(sr, false);
															  })
															  .OnComplete(() => {FC.Debug.Log(prize._type + ": animation completed.");})
															  .OnHit(() => FCUtils.InstantiateAt(fx, view.to))
															  .OnLastHit(() => UnityEngine.Object.Destroy(proj.gameObject)));

						delay += 0.5f;
					}

					break;
				}

				case TreasurePrizeType.VIPPoints:
				{
					FC.Debug.Log($"Animating {prize._type}. Amounnt: {prize._amount}.");

					if (view._projectiles != null)
					{
						Projectiles proj = view._projectiles;
						Transform fx = view._diePrefab;

						proj.transform.SetParent(null);

						// VIP emits a single projectile; the effect and the emitter's destruction
						// both happen on its last hit.
						proj.Emit(view.from, view.to,
								  new Projectiles.EmitParams().SetDelay(delay)
															  .SetEmitCount(1)
															  .SetEmitRate(15f)
															  .OnStart(() =>
															  {
																// Just make them invisible until the delay has passed.
																SpriteRenderer sr = proj.gameObject.GetComponentInChildren<SpriteRenderer>();
																FCUtils.SafeSetStatus(sr, false);
															  })
															  .OnLastHit(() =>
															  {
																FCUtils.InstantiateAt(fx, view.to);
																UnityEngine.Object.Destroy(proj.gameObject);
															   }));

						delay += 0.25f;
					}

					break;
				}

				case TreasurePrizeType.Gems:
				{
					FC.Debug.Log($"Animating {prize._type}. Amounnt: {prize._amount}.");

					// Gems are credited straight away, before the flight starts.
					CreditBalance.instanceGems.AddCredits(prize._amount);

					if (view._projectiles != null)
					{
						Projectiles proj = view._projectiles;

						proj.transform.SetParent(null);

						// Gems have no hit effect, so the last hit only destroys the emitter.
						proj.Emit(view.from, view.to,
						          new Projectiles.EmitParams().SetDelay(delay)
						                                      .SetEmitCount(1)
						                                      .SetEmitRate(15f)
						                                      .OnStart(() =>
						                                      {
						                                      	// Just make them invisible until the delay has passed.
						                                      	SpriteRenderer sr = proj.gameObject.GetComponentInChildren<SpriteRenderer>();
						                                      	FCUtils.SafeSetStatus(sr, false);
						                                      })
						                                      .OnLastHit(() =>
						                                      {
						                                      	UnityEngine.Object.Destroy(proj.gameObject);
						                                      }));

						delay += 0.25f;
					}

					break;
				}

				case TreasurePrizeType.RewardStar:
				{
					FC.Debug.Log($"Animating {prize._type}. Amounnt: {prize._amount}.");

					if (view._projectiles != null)
					{
						Projectiles proj = view._projectiles;
						Transform fx = view._diePrefab;

						proj.transform.SetParent(null);

						proj.Emit(view.from, view.to,
						          new Projectiles.EmitParams().SetDelay(delay)
						                                      .SetEmitCount(1)
						                                      .SetEmitRate(10f)
						                                      .OnStart(() =>
						                                      {
						                                      	// Hide the star so the first Projectiles offscreen don't hit it
						                                      	SpriteRenderer sr = proj.gameObject.GetComponentInChildren<SpriteRenderer>();
						                                      	// Stars and pinatas deactivate the sprite's
						                                      	// GameObject, while the other types use
						                                      	// SafeSetStatus on the renderer.
						                                      	if (sr != null)
						                                      	{
						                                      		sr.gameObject.SetActive(false);
						                                      	}
															  })
						                                      .OnLastHit(() =>
						                                      {
						                                      	FCUtils.InstantiateAt(fx, view.to);
						                                      	UnityEngine.Object.Destroy(proj.gameObject);
						                                      }));

						delay += 0.25f;
					}

					break;
				}

				case TreasurePrizeType.Pinata:
				{
					FC.Debug.Log($"Animating {prize._type}. Amounnt: {prize._amount}.");

					if (view._projectiles != null)
					{
						Projectiles proj = view._projectiles;
						Transform fx = view._diePrefab;

						proj.transform.SetParent(null);

						// The pinata emits at rate 1, slower than the 10 or 15 used by the other
						// types.
						proj.Emit(view.from, view.to,
						          new Projectiles.EmitParams().SetDelay(delay)
						                                      .SetEmitCount(1)
						                                      .SetEmitRate(1)
						                                      .OnStart(() =>
						                                      {
						                                      	// Hide the projectile so the first one offscreen doesn't hit it
						                                      	SpriteRenderer sr = proj.gameObject.GetComponentInChildren<SpriteRenderer>();
						                                      	if (sr != null)
						                                      	{
						                                      		sr.gameObject.SetActive(false);
						                                      	}
						                                      })
						                                      .OnLastHit(() =>
						                                      {
						                                      	FCUtils.InstantiateAt(fx, view.to);
						                                      	UnityEngine.Object.Destroy(proj.gameObject);
						                                      }));

						delay += 0.25f;
					}

					break;
				}
			}
		}
	}

	/// <summary>
	/// Maps a prize type to its on-screen label; unknown types give null, which ShowPrizesCor logs
	/// and skips.
	/// </summary>
	private ImageAndTextBox GetPrizeView(TreasurePrizeType prizeType)
	{
		switch (prizeType)
		{
			case TreasurePrizeType.CoinVariableAmount:
				return _prizeCoin;

			case TreasurePrizeType.VIPPoints:
				return _prizeVIP;

			case TreasurePrizeType.Gems:
				return _prizeGem;

			case TreasurePrizeType.Pinata:
				return _prizePinata;

			case TreasurePrizeType.RewardStar:
				return _prizeStars;

			case TreasurePrizeType.Cards:
				return _prizeCards;

			default:
				return null;
		}
	}

	/// <summary>
	/// Collecting also turns the glow on, while Closed leaves the glow as it is.
	/// </summary>
	private void SetChest(ChestState chestState)
	{
		switch (chestState)
		{
			case ChestState.Closed:
				FCUtils.SafeSetStatus(_chestView._opened, false);
				FCUtils.SafeSetStatus(_chestView._closed, true);
				break;
			case ChestState.Collecting:
				FCUtils.SafeSetStatus(_chestView._opened, true);
				FCUtils.SafeSetStatus(_chestView._closed, false);
				FCUtils.SafeSetStatus(_chestGlow, true);
				break;
		}
	}

	private void PlaySound(FCSoundClip snd)
	{
		// Invalid clips are skipped, so an unset sound field is silent.
		if (FCSoundClip.IsValid(snd)) 
		{
			AudioPlayer.instance.PlaySoundEffect(snd);
		}
	}
}
