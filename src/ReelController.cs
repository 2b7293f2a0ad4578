/*
 * Drives one vertical slot reel: a fractional position in world units is moved by Spin, by mouse
 * drags and by a settle tween, and each time it passes half a symbol the strip of symbol objects
 * rotates by one and the exposed symbol gets the next sprite from the shared symbol collection
 * model. OnMachineLoad needs the reel id and prefab that Init stores, so Init must run first;
 * loading builds the symbols, caches their positions and spins through the whole strip to fill it.
 * Drags run in the UpdateMouse coroutine, which holds one SlotMachine spin lockout until
 * FinishDragOnComplete or a started spin releases it. Subclasses supply symbol placement,
 * background scrolling and effects through the empty virtual hooks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;

using UnityEngine;

public class ReelController : MonoBehaviour
{
    [SerializeField] protected Transform _symbolRoot;
    /// <summary>
    /// Multiplier applied to the mouse's vertical pixel delta before it moves the reel, in both
    /// drag modes.
    /// </summary>
    [SerializeField] protected float _reelEditMod = 1f;
    [SerializeField] protected List<ReelSpinVFXConfiguration> _defaultVfx;
    [SerializeField] protected GameObject _anticipationEffect;
    [SerializeField] protected GameObject _anticipationEffectSecondary;
    [SerializeField] protected bool _perSymbolUpdate = true;
    [SerializeField] protected bool _maskIncludesPadding;
    [SerializeField] protected BoxCollider _reelEditCollider;

    protected ReelSymbol _symbolPrefab;

    protected bool _reelEditEnabled;
    /// <summary>
    /// True while the mouse is held in reel-edit mode; UpdateMouse loops while this or
    /// _draggingForSpin is set.
    /// </summary>
    protected bool _draggingForReelEdit;

    /// <summary>
    /// Set by CycleSymbol whenever a symbol rotates; during a spin drag it makes UpdateMouse start
    /// the spin at once, since the reel has already moved a full slot.
    /// </summary>
    protected bool _doDragForSpin;
    protected bool _draggingForSpin;
    /// <summary>
    /// Sum of absolute scaled mouse deltas over the current spin drag, used only while the machine
    /// is handling the end of a spin.
    /// </summary>
    protected float _dragDistanceForSpin;

    protected Vector3 _prevMousePos;

    /// <summary>
    /// Raised by ReelHasStopped with this reel's id.
    /// </summary>
    protected event Action<int> _reelHasStopped;
    /// <summary>
    /// Raised after every symbol rotation with the reel id, the recycled symbol and the sprite data
    /// it was given.
    /// </summary>
    public event Action<int, ReelSymbol, SymbolSpriteData> _onCycleSymbol;
    /// <summary>
    /// Total distance travelled in symbols, signed as passed to Spin; UpdateSpeed takes its change
    /// each frame.
    /// </summary>
    protected float _reelDistance;
    protected float _prevReelDistance;

    protected float _reelSpeed;
    /// <summary>
    /// Sign of the last position change: -1 when ReelPosition decreased, 1 when it increased or was
    /// set to the same value.
    /// </summary>
    protected int _dirMod = 1;

    protected bool _isLocked;
    public Vector3[] _symbolPositions, _allSymbolPositions;

    /// <summary>
    /// Resolved from Brain on first use and cached in __scmm.
    /// </summary>
    protected SymbolCollectionManagerModel _scmm => __scmm ?? (__scmm = Brain.instance._slotMachineModel._symbolCollectionManagerModel);

    protected SymbolCollectionManagerModel __scmm;
    protected float _symbolDistance, _symbolDistanceHalf, _reelWidth;
    protected ReelSymbol _lastSymbol;
    protected ReelsConfig _config;
    /// <summary>
    /// True when the last move increased ReelPosition; in that direction CycleSymbol shifts symbols
    /// toward index 0 and wraps the first one to the end.
    /// </summary>
    protected bool _IsSpinningBackwards => _dirMod > 0;

    protected float ReelPosition
    {
        get { return _reelPosition; }
        // Every assignment records the direction, rotates symbols if the reel has passed half a
        // symbol, repositions them, then scrolls the background by the old position minus the
        // value left after rotation. CycleSymbol adjusts the _reelPosition field instead, so
        // rotating never re-enters this setter.
        private set
        {
            float oldPosition = _reelPosition;
            _dirMod = value - _reelPosition < 0 ? -1 : 1;
            _reelPosition = value;
            UpdateReelPosition();
            UpdateReelBackground(oldPosition - _reelPosition);
        }
    }

    public int _reelId { get; protected set; }
    /// <summary>
    /// These per-reel layout values are read from the loaded config on each access, so they are
    /// only valid after OnMachineLoad has set _config.
    /// </summary>
    protected int _numSymbolsVisible => _config._Reels[_reelId]._NumSymbolsVisible;
    protected int _extraSymbolsTop => _config._Reels[_reelId]._ExtraSymbolsTop;
    protected int _extraSymbolsBot => _config._Reels[_reelId]._ExtraSymbolsBot;
    protected int _numTotalSymbols => _config._Reels[_reelId]._NumTotalSymbols;
    protected float _centerOffset => _config._Reels[_reelId]._CenterOffset;
    /// <summary>
    /// Ordered strip including the hidden extra rows; _symbolsVisible holds the slice starting at
    /// _extraSymbolsTop and is kept in step by SetSymbolAtIndex.
    /// </summary>
    public ReelSymbol[] _symbols { get; private set; }
    public ReelSymbol[] _symbolsVisible { get; private set; }

    /// <summary>
    /// Offset of the strip from rest, in world units; UpdateReelPosition pulls it back by a whole
    /// symbol each time it passes half a symbol in the direction of travel.
    /// </summary>
    protected float _reelPosition;

    /// <summary>
    /// Subscribes to the machine's spin reset; OnDestroy removes the same handler.
    /// </summary>
    protected virtual void Start()
    {
        SlotMachine.instance.OnResetForSpin += OnResetForSpin;
    }

    protected virtual void OnDestroy()
    {
        SlotMachine.instance.OnResetForSpin -= OnResetForSpin;
    }

    /// <summary>
    /// Hook run through SlotMachine.OnResetForSpin before each spin; empty here.
    /// </summary>
    protected virtual void OnResetForSpin()
    {
    }

    /// <summary>
    /// Writes fields directly, so clearing the motion causes no rotation, repositioning or
    /// background scroll.
    /// </summary>
    private void ResetReel()
    {
        _reelDistance = 0;
        _prevReelDistance = 0;
        _reelSpeed = 0;
        _reelPosition = 0;
    }

    public void AddReelStoppedCallback(Action<int> cb)
    {
        _reelHasStopped += cb;
    }

    public void RemoveReelStoppedCallback(Action<int> cb)
    {
        _reelHasStopped -= cb;
    }

    public void SetReelEdit(bool enable)
    {
        _reelEditEnabled = enable;
    }

    public void ToggleCollider(bool enable)
    {
        _reelEditCollider.enabled = enable;
    }

    /// <summary>
    /// Input is ignored unless the UI shows the slot machine. In edit mode any press starts a drag
    /// and clears symbols and paylines; otherwise a spin drag starts only when none is running and
    /// the machine is not spinning.
    /// </summary>
    private void OnMouseDown()
    {
        if (UiManager.instance._state != UiState.SlotMachine)
        {
            return;
        }

        if (_reelEditEnabled)
        {
            _draggingForReelEdit = true;
            _prevMousePos = Input.mousePosition;
            StartCoroutine(UpdateMouse());
            SlotMachine.instance.ResetSymbolsAndPaylineForSpin();
        }
        else if (!_draggingForSpin && !SlotMachine.instance._isSpinning)
        {
            _draggingForSpin = true;
            _doDragForSpin = false;
            _prevMousePos = Input.mousePosition;
            _dragDistanceForSpin = 0;

            StartCoroutine(UpdateMouse());
        }
    }

    /// <summary>
    /// Both modes snap the reel back to a whole-symbol position on release. A spin drag that
    /// already triggered a spin has cleared _draggingForSpin and does nothing here, nor does a
    /// drag that UpdateMouse refused (it took no _spinLockout).
    /// </summary>
    private void OnMouseUp()
    {
        if (_draggingForReelEdit)
        {
            _draggingForReelEdit = false;
            FinishDrag();
        }
        else if (_draggingForSpin)
        {
            _draggingForSpin = false;
            FinishDrag();
        }
    }

    /// <summary>
    /// C# % keeps the sign of ReelPosition, so target is -1, 0 or 1 symbol distance; duration is
    /// the signed shortfall in symbols and serves as the tween's end value, while the tween itself
    /// lasts 0.3 seconds. Example: distance 2 and position 0.6 give mod 0.6, target 0 and end value
    /// -0.3.
    /// </summary>
    protected virtual void FinishDrag()
    {
        float mod = ReelPosition % _symbolDistance;
        float target = Mathf.Round(mod / _symbolDistance) * _symbolDistance;
        float duration = (target - mod) / _symbolDistance;
        float prevSpin = 0;

        // Less than a hundredth of a symbol away: finish at once without a tween.
        if (Mathf.Abs(duration) <= 0.01f)
        {
            FinishDragOnComplete();
        }
        else
        {
            // Each step spins by the negative increment and Spin scales by the symbol distance, so
            // the whole tween moves ReelPosition by target minus mod; Ease.OutBack overshoots
            // before settling.
            DOTween.To(() => 0f,
                s =>
                {
                    Spin(-(s - prevSpin));
                    prevSpin = s;
                }, duration, 0.3f).SetEase(Ease.OutBack).OnComplete(FinishDragOnComplete);
        }
    }

    /// <summary>
    /// Zeroes the position through the setter, saves reel positions in edit mode, and releases the
    /// spin lockout taken by UpdateMouse.
    /// </summary>
    void FinishDragOnComplete()
    {
        ReelPosition = 0;
        if (_reelEditEnabled)
        {
            _scmm.SaveReelPositions();
        }
        SlotMachine.instance._spinLockout--;
    }

    /// <summary>
    /// Runs once per press. After waiting for the frame end it either refuses the drag, clearing
    /// both flags so OnMouseUp does nothing, or takes one spin lockout and follows the mouse each
    /// frame until release or until a spin starts.
    /// </summary>
    IEnumerator UpdateMouse()
    {
        SlotMachine slotMachine = SlotMachine.instance;
        yield return new WaitForEndOfFrame();
        if (slotMachine.IsSpinningOrEndOfSpin || !slotMachine._model.CanPayForSpin())
        {
            _draggingForSpin = false;
            _draggingForReelEdit = false;
            yield break; //not allowed to drag spin now
        }
        slotMachine._spinLockout++;
        while (_draggingForSpin || _draggingForReelEdit)
        {
            Vector3 mousePos = Input.mousePosition;
            // Spin(-distance / _symbolDistance) moves ReelPosition by exactly +distance, so the
            // reel follows the pointer's vertical movement.
            float distance = (mousePos.y - _prevMousePos.y) * _reelEditMod;
            if (!slotMachine.IsSpinningOrEndOfSpin)
            {
                Spin(-distance / _symbolDistance);
            }
            if (_draggingForSpin)
            {
                _dragDistanceForSpin += Mathf.Abs(distance);
                float reelPos = Mathf.Abs(ReelPosition);
                // Thresholds are fractions of half a symbol: with distance 2, symbols and paylines
                // are cleared once the reel is 0.05 from rest and the spin starts at 0.6, or at
                // once after any symbol has rotated.
                if (_doDragForSpin || reelPos >= _symbolDistanceHalf * 0.05f)
                {
                    slotMachine.ResetSymbolsAndPaylineForSpin();
                }
                // While the previous spin's end is still being handled, accumulated drag distance
                // can also start the spin even if the reel has drifted back toward rest.
                if (_doDragForSpin || reelPos >= _symbolDistanceHalf * 0.6f ||
                    (slotMachine._isHandlingEndOfSpin && _dragDistanceForSpin >= _symbolDistanceHalf * 0.6f))
                {
                    Debug.Log($"ReelController.UpdateMouse - spinning. _doDragForSpin={_doDragForSpin} || {reelPos.ToString("N5")} >= {(_symbolDistanceHalf * 0.6f).ToString("N5")} || endOfSpin={SlotMachine.instance._isHandlingEndOfSpin} && {_dragDistanceForSpin.ToString("N5")} >= {(_symbolDistanceHalf * 0.6f).ToString("N5")}");
                    // Handing the lockout back here and clearing _draggingForSpin keeps the later
                    // OnMouseUp from settling the reel or decrementing again; the reel is left one
                    // unit off rest in the drag's direction.
                    _draggingForSpin = false;
                    SlotMachine.instance._spinLockout--;
                    ReelPosition = ReelPosition > 0 ? 1 : -1;
                    Brain.instance._slotMachine._uiManagerSlotMachine.Handle_spinButtonButtonDownEventInternal(false);
                    break;
                }
            }
            _prevMousePos = mousePos;
            yield return 1;
        }
    }

    public void SetAnticipationActive(bool active)
    {
        _anticipationEffect.SetActive(active);
    }

    /// <summary>
    /// Destroys the instance held in the caller's field, parents a fresh copy at this reel's origin
    /// with unit scale, lets an AnticipationVFXController initialise, and leaves it inactive until
    /// something turns it on.
    /// </summary>
    public void SetAnticipationEffect(GameObject prefab, ref GameObject replace)
    {
        if (replace != null)
        {
            Destroy(replace);
        }

        replace = Instantiate(prefab);

        Transform t = replace.transform;
        t.SetParent(transform);
        t.localPosition = Vector3.zero;
        t.localScale = Vector3.one;

        var controller = replace.GetComponent<AnticipationVFXController>();
        if (controller != null)
        {
            controller.OnCreate();
        }

        replace.SetActive(false);
    }

    public virtual void SetReelBackground(Texture texture, Vector2 scale, Vector2 offset)
    {
    }

    /// <summary>
    /// Records each new symbol as _lastSymbol; because OnMachineLoad creates from the last index
    /// down, the symbol at index 0 ends as _lastSymbol.
    /// </summary>
    protected virtual ReelSymbol SetupSymbol(SlotMachineThemeConfig themeConfig)
    {
        var newSymbol = Instantiate(_symbolPrefab);
        newSymbol.Init(_reelId, _symbolRoot, themeConfig._SymbolSize.x, themeConfig._SymbolSize.y, themeConfig._overlappingMasks);
        _lastSymbol = newSymbol;
        return newSymbol;
    }

    /// <summary>
    /// Destroys the symbol objects and resets motion; _symbols stays null until the next
    /// OnMachineLoad.
    /// </summary>
    public virtual void OnMachineDisable()
    {
        if (_symbols != null)
        {
            for (int i = 0, l = _symbols.Length; i < l; i++)
            {
                if (_symbols[i] != null)
                    Destroy(_symbols[i].gameObject);
            }
            _symbols = null;
        }

        ResetReel();
    }

    public virtual void ResetMask()
    {
    }

    public virtual void OnMachineLoad(SlotMachineThemeConfig themeConfig)
    {
        _config = themeConfig._reelsConfig;

        _dirMod = -1;

        _reelWidth = themeConfig._SymbolSize.x;
        _symbolDistance = themeConfig._SymbolSize.y;
        _symbolDistanceHalf = _symbolDistance * 0.5f;

        // A per-reel start is used only when the array has an entry for this reel; either way the
        // start index is offset by _NumTotalSymbols, the same count the closing Spin rotates
        // through.
        if (themeConfig._usePerReelStripStart && themeConfig._perReelStripStart.Length > _reelId)
        {
            SetPosition(themeConfig._perReelStripStart[_reelId] + _config._Reels[_reelId]._NumTotalSymbols, false);
        }
        else
        {
            SetPosition(themeConfig._reelStripStart + _config._Reels[_reelId]._NumTotalSymbols, false);
        }

        _symbols = new ReelSymbol[_numTotalSymbols];
        _symbolsVisible = new ReelSymbol[_numSymbolsVisible];

        //Create all the reel symbols
        for (int i = _numTotalSymbols - 1; i >= 0; i--)
        {
            SetSymbolAtIndex(i, SetupSymbol(themeConfig));
        }

        UpdateReelPosition ();

        // Visible symbols and the world position of every slot are captured right after the first
        // layout.
        _symbolsVisible = _symbols.Skip(_extraSymbolsTop).Take(_numSymbolsVisible).ToArray();
        _allSymbolPositions = _symbols.Select(s => s.transform.position).ToArray();
        _symbolPositions = _allSymbolPositions.Skip(_extraSymbolsTop).Take(_numSymbolsVisible).ToArray();

        SetReelEdit(SlotMachine.instance._editReelMode);

        var reelSpinList = themeConfig._reelSpinList;
        if (reelSpinList._reelAnticipationEffect != null)
        {
            SetAnticipationEffect(reelSpinList._reelAnticipationEffect, ref _anticipationEffect);
        }

        if (reelSpinList._reelAnticipationEffectSecondary != null)
        {
            SetAnticipationEffect(reelSpinList._reelAnticipationEffectSecondary, 
                ref _anticipationEffectSecondary);
        }

        // From rest, spinning by the strip length rotates once per symbol: with 5 symbols and
        // distance 1 the position goes to -5 and is pulled back to 0 in five steps, each assigning
        // the next sprite.
        Spin(_numTotalSymbols);
    }

    /// <summary>
    /// NumReels / 2 is integer division, so with 5 reels ids 0 to 4 sit at -2 to 2 times width plus
    /// padding, then shift by _ReelsOffset.
    /// </summary>
    public virtual void Init(int id, ReelsConfig reelsConfig, Transform parent, float reelWidth, float reelPadding)
    {
        _reelId = id;
        _symbolPrefab = reelsConfig._SymbolPrefab;
        name = "ReelController - reel " + _reelId;
        transform.SetParent(parent, false);
        transform.localPosition = new Vector3((_reelId - reelsConfig._NumReels / 2) * (reelWidth + reelPadding), 0, 0)
            + reelsConfig._ReelsOffset;
    }

    /// <summary>
    /// Rotating in a loop first means a jump of several symbols in one call still ends near rest;
    /// each slot is then placed at its index minus _centerOffset.
    /// </summary>
    protected void UpdateReelPosition()
    {
        while (ShouldCycleSymbol())
        {
            CycleSymbol(GetNextSprite());
        }
        
        if (_symbols != null)
        {
            for (int i = 0; i < _symbols.Length; i++)
            {
                UpdateSymbolPosition(_symbols[i], i - _centerOffset);
            }
        }
    }

    protected virtual void UpdateSymbolPosition(ReelSymbol symbol, float posMod)
    {
    }

    private void Update()
    {
        UpdateSpeed(Time.deltaTime);
    }

    /// <summary>
    /// Public so callers can step it with their own delta; speed is symbols per second, e.g. 0.5
    /// symbols over 0.02 seconds gives 25.
    /// </summary>
    public void UpdateSpeed(float deltaTime)
    {
        float deltaDistance = Mathf.Abs(_reelDistance - _prevReelDistance);
        _reelSpeed = deltaDistance / deltaTime;
        _prevReelDistance = _reelDistance;
    }

    SymbolSpriteData GetNextSprite()
    {
        return _scmm.GetNextSymbolSpriteIdSlotDesigner(_reelId, _IsSpinningBackwards);
    }

    /// <summary>
    /// Both tests reduce to passing half a symbol in the direction of travel: backwards needs
    /// ReelPosition above half, forward below minus half. With distance 1, a forward move to -0.6
    /// rotates once and leaves 0.4.
    /// </summary>
    bool ShouldCycleSymbol()
    {
        return (_IsSpinningBackwards && ReelPosition + _symbolDistanceHalf > _symbolDistance)
            || (!_IsSpinningBackwards && ReelPosition - _symbolDistanceHalf < -_symbolDistance);
    }

    /// <summary>
    /// With one extra top symbol and three visible, indexes 1 to 3 map to visible 0 to 2, and index
    /// 0 passes visible index -1.
    /// </summary>
    protected void SetSymbolAtIndex(int index, ReelSymbol symbol)
    {
        _symbols[index] = symbol;
        int visibleIndex = index - _extraSymbolsTop;
        if (IsSymbolAtIndexVisible(index))
        {
            _symbolsVisible[visibleIndex] = symbol;
        }
        symbol.UpdateSymbolIds(index, visibleIndex);
    }

    /// <summary>
    /// Called once per half-symbol crossing: moves the position back one symbol against the travel,
    /// corrects the data so tall symbols stay contiguous, rotates the strip by one and gives the
    /// wrapped symbol the data.
    /// </summary>
    protected virtual ReelSymbol CycleSymbol(SymbolSpriteData data)
    {
        _doDragForSpin = true;
        _reelPosition -= _symbolDistance * _dirMod;

        // When the previous symbol is a tall symbol with segments still to come, incoming data
        // must be its next segment with the same value; for height 3 at segment 0 that means
        // segment 1.
        if (_lastSymbol._TallPos >= 0 && _lastSymbol._TallPos + 1 < _lastSymbol._TallSymbolHeight)
        {
            // Check for continuity in tall symbols so that we don't incorrectly show tall symbol animations
            // This logic assumes we first determined positions of the tall symbols and would not otherwise break anything
            if (data._tallSymbolPosition != _lastSymbol._TallPos + 1 ||
                data._symbolValue != _lastSymbol._SymbolValue)
            {
                // Continue the tall symbol with substitutes
                data = _scmm.GetTallSymbolSpriteData(_lastSymbol);
                data.IncTallSymbolPosition(); // This is a lie - we "skipped" ahead in charging for a tall symbol
            }
        }

        // A non-first tall segment with no matching unfinished tall symbol before it is replaced
        // by a random substitute.
        if (data._tallSymbolPosition > 0)
        {
            if (_lastSymbol._TallPos == -1 ||
                _lastSymbol._TallPos + 1 == _lastSymbol._TallSymbolHeight ||
                data._symbolValue != _lastSymbol._SymbolValue)
            {
                // Replace the end of this tall symbol with another symbol
                data = _scmm.GetRandomSubstituteSprite();
            }
        }

        // Update symbols
        ReelSymbol newSymbol = null;
        // Forward: every symbol moves up one index and the last wraps to 0. Backwards: every
        // symbol moves down one and the first wraps to the end.
        if (!_IsSpinningBackwards)
        {
            newSymbol = _symbols[_numTotalSymbols - 1];
            for (int i = _numTotalSymbols - 1; i > 0; i--)
            {
                SetSymbolAtIndex(i, _symbols[i - 1]);
            }
            SetSymbolAtIndex(0, newSymbol);
        }
        else
        {
            newSymbol = _symbols[0];
            for (int i = 0; i < _numTotalSymbols - 1; i++)
            {
                SetSymbolAtIndex(i, _symbols[i + 1]);
            }
            SetSymbolAtIndex(_numTotalSymbols - 1, newSymbol);
        }

        newSymbol.ClearData(); //do this as soon as possible
        newSymbol.SetSpriteData(data, true);

        if (_onCycleSymbol != null)
        {
            _onCycleSymbol(_reelId, newSymbol, data);
        }

        return newSymbol;
    }

    protected bool IsSymbolAtIndexVisible(int index)
    {
        return index >= _extraSymbolsTop && index < _extraSymbolsTop + _numSymbolsVisible;
    }

    public void UpdateReelLock()
    {
        _isLocked = _scmm._lockedReels[_reelId];
    }

    protected virtual void UpdateReelBackground(float distance)
    {
    }

    /// <summary>
    /// Distance is in symbols; positive values decrease ReelPosition, which is the forward
    /// direction.
    /// </summary>
    public void Spin(float distance)
    {
        ReelPosition -= distance * _symbolDistance;
        _reelDistance += distance;
    }

    public bool Cut(int symbolsUntilEnd, int overridePos = -1)
    {
        return _scmm.SetOrderedReelPos(_reelId, symbolsUntilEnd, true, overridePos);
    }

    /// <summary>
    /// Uses the model's blank-symbol setting as the check flag.
    /// </summary>
    public void SetPosition(int position)
    {
        SetPosition(position, _scmm._usingBlankSymbols);
    }

    public void SetPosition(int position, bool checkBlank)
    {
        _scmm.SetReelPos(_reelId, position, checkBlank);
    }

    /// <summary>
    /// Tells every symbol whether it stopped in the visible band, trims the position to its
    /// remainder within one symbol without rotating or redrawing, refreshes the lock flag, then
    /// notifies listeners.
    /// </summary>
    public virtual void ReelHasStopped()
    {
        for (int i = 0, l = _symbols.Length; i < l; i++)
        {
            bool symbolInRange = IsSymbolAtIndexVisible(i);
            _symbols[i].OnSymbolStopped(symbolInRange);
        }
        _reelPosition %= _symbolDistance;
        UpdateReelLock();
        if (_reelHasStopped != null)
        {
            _reelHasStopped(_reelId);
        }
    }

    public bool IsLocked()
    {
        return _isLocked;
    }

    public int GetCurrentReelIndex()
    {
        return _scmm.GetCurrentReelIndex(_reelId);
    }

    public int GetLengthOfReel()
    {
        return _scmm.GetReelLength(_reelId);
    }

    public int GetFinalReelIndex()
    {
        return _scmm._lastFinalBoardPositions[_reelId];
    }

    public virtual void SetReelVFX(List<ReelSpinVFXConfiguration> vfx)
    {
    }
}
