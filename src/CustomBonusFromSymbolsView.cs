/*
 * Shows the bonus-from-symbols state on screen. On wake it loads the saved progress into the fill
 * bar and the banked bonus into the bonus panel. When the reels stop, it hides each flagged reel
 * symbol and spawns a flying copy aimed at the bar, then fills the bar and counts the panel up.
 * The chain runs AnimateSymbols, then either AnimateSymbolsAsync or an inline wait, then
 * AnimateBar. Whether this spin won minigame plays decides how long the reel-stop flow is held.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public sealed class CustomBonusFromSymbolsView : MonoBehaviour {
    [SerializeField] Transform _symbolPrefab;
    [SerializeField] Transform _landVfx;
    [SerializeField] FCSoundClip _tweenSound;
    /// <summary>
    /// _countUpTime is the whole credit count-up duration, split evenly into _countUpTweenLoops
    /// punch-scale pulses on the panel text.
    /// </summary>
    [SerializeField] float _countUpTime;
    [SerializeField] float _countUpTweenScale;
    [SerializeField] int _countUpTweenLoops;
    SlotMachine _sm;
    CustomBonusFromSymbols _mechanics;
    FillBar _bar;
    BonusPanel _bonusPanel;

    void Awake() {
        _sm = SlotMachine.instance;
        _mechanics = _sm._model.GetCustomMechanics<CustomBonusFromSymbols>();
        _bar = FindObjectOfType<FillBar>();
        _bonusPanel = FindObjectOfType<BonusPanel>();
        _sm.OnPayout += OnPayout;
        // Only the non-effects bar has its range pinned to 0..1, so _progressPercent is read as a
        // fraction of a full bar.
        if(!_bar._useFxProgressBar) _bar._progress.SetValueRange(0f, 1f);
        _bar.SetValue(_mechanics._progressPercent);
        // Seeds the panel with the already banked bonus, so it matches the persisted mechanics
        // state.
        _bonusPanel._amount.AddStartCredits(_mechanics._bonusAmount);
    }

    void OnDestroy() {
        _sm.OnPayout -= OnPayout;
    }

    public IEnumerator OnReelsStopBlocking() {
        yield return StartCoroutine(AnimateSymbols());
    }

    IEnumerator AnimateSymbols() {
        // With no minigame plays, the flow is held only 0.4 seconds and the rest plays in the
        // background. Otherwise the flow waits the full 1.6 seconds and starts the bar animation
        // before the minigame can start.
        var animAsync = _sm._model._currentSpinResultSummary._minigamePlays <= 0;
        // The same z offset is used for the spawn point and the bar target, so the flight keeps
        // one depth.
        var offset = new Vector3(0f, 0f, -700f);
        var n = _mechanics._symbolsPositions.Count;
        for (int i = 0; i < n; i++) {
            var symbolPos = _mechanics._symbolsPositions[i];
            var reelSymbol = ReelManagerView.instance.GetSymbols(symbolPos._reel)[symbolPos._position];
            reelSymbol.HideSymbol();
            var inst = Instantiate(_symbolPrefab, reelSymbol._SymbolRoot.position + offset, Quaternion.identity);
            inst.parent = transform;
            var anim = inst.GetComponentInChildren<CustomBonusFromSymbolsAnimator>();
            // The 0.3 second flight starts only when the copy's Spine animation fires an event.
            anim.SetAnimationValues(_bar._targetPos.position + offset, 0.3f, reelSymbol); //the symbol is send together with the instantiated animating symbol so it can be turned on right when the animation finishes
        }
        if(_mechanics._symbolsPositions.Count > 0) {
            if(animAsync) {
                // 0.4 seconds here plus 1.2 inside AnimateSymbolsAsync gives the same 1.6 seconds
                // before the landing effect as the blocking branch.
                yield return new WaitForSeconds(0.4f);
                StartCoroutine(AnimateSymbolsAsync(1.2f));
            } else {
                var delay = 1.6f;
                AudioPlayer.instance.PlaySoundEffect(_tweenSound, 0f, 1f);
                yield return new WaitForSeconds(delay);
                FCUtils.InstantiateAsChild(_landVfx, _bar._targetPos);
                StartCoroutine(AnimateBar());
            }
        }
    }

    IEnumerator AnimateSymbolsAsync(float delay) {
        AudioPlayer.instance.PlaySoundEffect(_tweenSound, 0f, 1f);
        yield return new WaitForSeconds(delay);
        if(_bar._targetPos != null) FCUtils.InstantiateAsChild(_landVfx, _bar._targetPos);
        StartCoroutine(AnimateBar());
    }

    IEnumerator AnimateBar() {
        // A spin that won minigame plays shows the bar completely full with its fill effect;
        // OnPayout later drops it back to the leftover progress.
        if (_sm._model._currentSpinResultSummary._minigamePlays > 0) {
            _bar.SetValue(1f, false);
            _bar.ShowBarFillFX();
        }
        else _bar.SetValue(_mechanics._progressPercent, false);
        yield return new WaitForSeconds(0.3f);
        // Only the gap between the panel's shown credits and _bonusAmount is added. For example,
        // shown 200 and bonus 350 adds 150 over _countUpTime.
        _bonusPanel._amount.AddCredits(_mechanics._bonusAmount - _bonusPanel._amount._actualCredits, false, false, CreditBalanceModel.Giver.SlotMachineWin, string.Empty, 0f, _countUpTime);
        // With a count-up of 1.2 and 4 loops, each pulse lasts 0.3. A 0.3 delay plus three pulses
        // (SetLoops 3) ends at 1.2, together with the count-up.
        var loopTime = _countUpTime / _countUpTweenLoops;
        var punchScale = new Vector3(_countUpTweenScale, _countUpTweenScale, _countUpTweenScale);
        _bonusPanel._amount._textBox.transform.DOPunchScale(punchScale, loopTime, 0, 0f).SetLoops(_countUpTweenLoops-1).SetDelay(loopTime);
    }

    /// <summary>
    /// After a bonus payout the bar (to what is left over), panel amount and fill effect are reset
    /// for the next round.
    /// </summary>
    void OnPayout() {
        if (_sm._model._currentSpinResultSummary._minigamePlays > 0) {
            _bar.SetValue(_mechanics._progressPercent, false);
            _bonusPanel._amount.Reset();
            _bar.ShowBarFillFX(false);
        }
    }
}
