/*
 * Shows a wild multiplier animation over the reels when a triggered WildsMultiplier stops. During
 * free spins it also keeps a static container visible between spins. Awake subscribes to reel
 * stop, spin start and payout. Start builds the static container hidden under the reels holder and
 * subscribes to free-spin start and end. _showAnimation is set when free spins start and consumed
 * by the next payout, which shows the static container and sets _freeSpinning. While _freeSpinning
 * is set, each spin start shows the container again. A reel stop with a multiplier hides it while
 * the per-win animation plays. The end of free spins hides it and clears both flags.
 */
using UnityEngine;

public class WinMultiplierAnimation : MonoBehaviour
{
    public GameObject _animationContainerPrefab;
    public GameObject _animationContainerStaticPrefab;
    public WildsMultiplierAnimation _animationPrefab;
    public Transform _anchor;

    private GameObject _animationContainer;
    private GameObject _animationContainerStatic;
    private WildsMultiplier _wildsMultiplier;
    private SlotMachine _slotMachine;

    private WildsMultiplierAnimation _multiplierAnimation;

    private bool _freeSpinning;
    private bool _showAnimation;

    private void Awake()
    {
        _slotMachine = SlotMachine.instance;
        // Can be null; OnReelsStopped checks for that before reading it.
        _wildsMultiplier = _slotMachine._model.GetCustomMechanics<WildsMultiplier>();
        _slotMachine.OnReelsStopped += OnReelsStopped;
        _slotMachine.OnSpinStart += OnSpinStart;
        _slotMachine.OnPayout += OnPayout;
    }

    void Start()
    {
        _animationContainerStatic = Instantiate(_animationContainerStaticPrefab);
        // The parent is assigned directly, so localPosition is set afterwards to copy the anchor's
        // local offset under the reels holder.
        _animationContainerStatic.transform.parent = SlotMachine.instance._reelsHolder;
        _animationContainerStatic.transform.localPosition = _anchor.transform.localPosition;
        _animationContainerStatic.SetActive(false);

        _slotMachine.OnStartFreeSpins += OnStartFreeSpins;
        _slotMachine.OnEndFreeSpins += OnEndFreeSpins;
    }


    private void OnDestroy()
    {
        _slotMachine.OnReelsStopped -= OnReelsStopped;
        _slotMachine.OnSpinStart -= OnSpinStart;
        _slotMachine.OnStartFreeSpins -= OnStartFreeSpins;
        _slotMachine.OnEndFreeSpins -= OnEndFreeSpins;
        _slotMachine.OnPayout -= OnPayout;

        if (_animationContainer != null)
        {
            Destroy(_animationContainer);
        }

        if (_animationContainerStatic != null)
        {
            Destroy(_animationContainerStatic);
        }

        if (_multiplierAnimation != null)
        {
            Destroy(_multiplierAnimation.gameObject);
        }
    }

    private void OnReelsStopped()
    {
        if (_wildsMultiplier != null && _wildsMultiplier._triggered)
        {
            int multiplier = 0;
            // Only the last wild's multiplier is kept: wilds of 2 then 3 give 3. An empty list
            // leaves 0, and nothing plays.
            foreach (var win in _wildsMultiplier._wilds)
            {
                multiplier = win._multiplier;
            }

            if (_animationContainerPrefab != null && multiplier > 0)
            {
                // The previous container was destroyed at spin start, so each qualifying stop
                // creates a fresh one.
                _animationContainer = Instantiate(_animationContainerPrefab);
                _animationContainer.transform.parent = SlotMachine.instance._reelsHolder;

                // The static container is re-anchored as well, so it lines up with the new
                // animation's position.
                _animationContainerStatic.transform.localPosition = _anchor.transform.localPosition;
                _animationContainer.transform.localPosition = _anchor.transform.localPosition;

                PlayMultiplierAnimation(multiplier, _animationContainer.transform);
            }
        }
    }

    private void OnStartFreeSpins(int numSpins)
    {
        _showAnimation = true;
    }

    private void OnPayout()
    {
        // One-shot flag: only the first payout after free spins begin shows the static container.
        if (_showAnimation)
        {
            _showAnimation = false;

            if (_animationContainerStatic != null)
            {
                _animationContainerStatic.SetActive(true);
                _freeSpinning = true;
            }

        }
    }

    private void OnEndFreeSpins(double freeSpinPayout)
    {
        // Free spins that ended without a payout leave no static container to show.
        _showAnimation = false;

        if (_animationContainerStatic != null)
        {
            _animationContainerStatic.SetActive(false);
            _freeSpinning = false;
        }
    }

    private void OnSpinStart()
    {
        if (_animationContainer != null)
        {
            Destroy(_animationContainer);
        }

        if (_freeSpinning)
        {
            // Shows the static container again after PlayMultiplierAnimation hid it on the
            // previous stop.
            _animationContainerStatic.gameObject.SetActive(true);
        }

        if (_multiplierAnimation != null)
        {
            // Each spin removes the previous spin's multiplier animation.
            Destroy(_multiplierAnimation.gameObject);
        }
    }

    private void PlayMultiplierAnimation(int multiplier, Transform symbol)
    {
        if (_animationPrefab == null) return;

        // The static container stays hidden while the per-win animation plays, until the next spin
        // start during free spins.
        _animationContainerStatic.gameObject.SetActive(false);

        var animation = Instantiate(_animationPrefab);
        if (animation != null)
        {
            // The animation is placed 300 units along negative z from the container.
            Vector3 pos = symbol.position + new Vector3(0, 0, -300f);
            animation._t.parent = _slotMachine._t;
            // The world position is set after parenting, so the animation lands at pos whatever
            // the parent's transform is.
            animation._t.position = pos;

            animation.AnimateX(multiplier, false);

            _multiplierAnimation = animation;
        }
    }
}
