/*
 * A Unity component for one symbol on a slot reel. Init, UpdateSymbolIds and SetSpriteData fill in
 * its reel id, symbol ids, size and sprite data, and ClearData resets part of that state. Many
 * virtual methods are empty hooks for subclasses. Awake subscribes OnLeaveSlotMachine to the slot
 * machine's OnBeforeDisable event and OnDestroy removes it, so pending coroutines stop when that
 * event fires. MoveToPosition records the current position before tweening away, and
 * RestorePosition returns to that recorded value, so a restore only brings the symbol back after a
 * prior move.
 */
using DG.Tweening;
using System;
using System.Collections;
using UnityEngine;

public class ReelSymbol : MonoBehaviour
{
    [SerializeField]
    protected Transform _symbolRoot;
    [SerializeField]
    private int _uniqueMaskId;
    [SerializeField]
    private int _uniqueMaskMask;
    /// <summary>
    /// Backing field for _SpriteData; null means the symbol has no sprite data.
    /// </summary>
    private SymbolSpriteData __SpriteData;
    protected bool _ignoreAnimation;
    /// <summary>
    /// Written by MoveToPosition just before it shifts the symbol, and read by both branches of
    /// RestorePosition.
    /// </summary>
    private Vector3 _originalPos;

    public int _SymbolId { get; protected set; }

    public int _SymbolVisibleId { get; protected set; }

    public int _ReelId { get; protected set; }

    public Transform _SymbolRoot
    {
        get { return this._symbolRoot; }
    }

    // Functions
    public virtual Vector3 GetPosition(bool includeOffset = false)
    {
        return _SymbolRoot.position;
    }

    public SymbolPosition _VisibleSymbolPosition
    {
        get
        {
            // A new value is built on every read from the current reel id and visible id.
            return new SymbolPosition(_ReelId, _SymbolVisibleId);
        }
    }

    public ReelSymbol2D _AttachedTallSymbolOwner { get; protected set; }

    public SymbolAnimation _AttachedTallSymbol { get; protected set; }

    public int _TallPos { get; protected set; }

    public int _TallPosX { get; protected set; }

    public int _TallSymbolHeight { get; protected set; }

    public int _UniqueMaskId
    {
        get { return _uniqueMaskId; }
        protected set { this._uniqueMaskId = value; }
    }

    public int _UniqueMaskMask
    {
        get { return _uniqueMaskMask; }
        protected set { this._uniqueMaskMask = value; }
    }

    public string _CustomSizedSymbolId { get; protected set; }

    public SymbolValue _SymbolValue { get; protected set; }

    public SymbolSpriteData _SpriteData
    {
        get { return this.__SpriteData; }
        protected set { __SpriteData = value; }
    }

    // Functions

    public void HideSymbol()
    {
        _SymbolRoot.gameObject.SetActive(false);
    }

    public void ShowSymbol()
    {
        _SymbolRoot.gameObject.SetActive(true);
    }

    public void SetIgnoreAnimation(bool value)
    {
        _ignoreAnimation = value;
    }

    public float _SymbolWidth { get; private set; }

    public float _SymbolHeight { get; private set; }

    public int _reelStripPosition { get; private set; }

    public bool SymbolDataValueEquals(SymbolValue symbolValue)
    {
        // With no sprite data this returns false even for SymbolValue.Blank, although
        // SetSpriteData(null) sets _SymbolValue to Blank.
        return _SpriteData != null && _SpriteData._symbolValue == symbolValue;
    }

    protected virtual void Awake()
    {
        // Requires SlotMachine.instance to exist before this component wakes.
        SlotMachine.instance.OnBeforeDisable += OnLeaveSlotMachine;
    }

    protected virtual void OnDestroy()
    {
        SlotMachine.instance.OnBeforeDisable -= OnLeaveSlotMachine;
    }

    public virtual void Init(int reelId, Transform parent, float width, float height, bool overlappingMasks)
    {
        _ReelId = reelId;

        _SymbolWidth = width;
        _SymbolHeight = height;

        // Passing false keeps the transform's local values, so its local position becomes relative
        // to the new parent.
        transform.SetParent(parent, false);

        gameObject.layer = LayerMask.NameToLayer(Layers.symbols);
    }

    public void UpdateSymbolIds(int symbolId, int symbolVisibleId)
    {
        _SymbolId = symbolId;
        _SymbolVisibleId = symbolVisibleId;
    }

    public virtual void SetVfx(ReelSpinVFXConfiguration vfxConfig)
    {
    }

    public virtual void SetSpriteData(SymbolSpriteData data, bool fromCycleSymbol = false, ReelSpinVFXConfiguration vfxConfig = null, string customSizedSymbolId = "")
    {
        _SpriteData = data;
        // Null data yields Blank here and reel strip position 0 below.
        _SymbolValue = data != null ? data._symbolValue : SymbolValue.Blank;

        _CustomSizedSymbolId = customSizedSymbolId;

        _reelStripPosition = data != null ? data._reelStripPosition : 0;
    }

    public virtual void ClearData()
    {
        // ClearData leaves _SymbolValue, _CustomSizedSymbolId and _reelStripPosition untouched, so
        // they keep the values from the last SetSpriteData call.
        _TallPos = -1;
        _TallPosX = 0;
        _TallSymbolHeight = 0;

        _SpriteData = null;

        _ignoreAnimation = false;
    }

    public virtual void PlaySymbolAnim(SymbolHighlight symbolHighlight, PaylineController.PaylineAnimationState state, float animTime = 0f, bool showFrame = true)
    {
    }

    public void PaylineHighlight(float delay)
    {
        StartCoroutine(PaylineHighlightCor(delay));
    }

    private IEnumerator PaylineHighlightCor(float delay)
    {
        yield return new WaitForSeconds(delay);

        // Unity's overloaded == makes a destroyed object compare equal to null, so the coroutine
        // ends if the symbol was destroyed during the wait.
        if (this == null || this.gameObject == null)
            yield break;

        if (SlotMachine.instance._themeConfig._fxPaylinePrefab != null)
        {
            // The effect instance is not parented to the symbol; it is only placed at the symbol's
            // world position.
            GameObject fx = GameObject.Instantiate(SlotMachine.instance._themeConfig._fxPaylinePrefab);

            if (fx != null)
            {
                fx.transform.position = transform.position;
            }
        }
    }

    public virtual void OnSymbolStopped(bool visible)
    {
    }

    public virtual void PlayExpandableSymbolAnim(int expSymbolPos, float animTime)
    {
    }

    /// <summary>
    /// Moves the symbol to a final position in a given time
    /// </summary>
    public void MoveToPosition(float zMod, Vector3 finalPos, float duration, Action callback, string newLayer = "")
    {
        if (!string.IsNullOrEmpty(newLayer))
        {
            HelperMethods.ChangeLayer(gameObject, newLayer);
        }

        _originalPos = transform.position;

        // For example, a symbol at (1,2,0) with zMod -5 jumps to (1,2,-5) and finalPos gets z -5,
        // so the tween moves only in x and y at the shifted depth.
        Vector3 newPos = _originalPos;
        newPos.z += zMod;

        finalPos.z = newPos.z;

        finalPos.z = newPos.z;
        transform.position = newPos;


        // The getter and setter lambdas tween transform.position directly; the callback runs only
        // when the tween completes, and a null callback is skipped.
        DOTween.To(() => transform.position, pos => transform.position = pos, finalPos, duration).OnComplete(() =>
        {
            if (callback != null)
            {
                callback();
            }
        });
    }

    /// <summary>
    /// Moves the symbol back to its original position in a given time
    /// </summary>
    public void RestorePosition(bool animated = false, float duration = 0.25f, string newLayer = "", string newSortingLayer = "")
    {
        if (!animated)
        {
            // In the instant branch, layers and sorting layer change only when newLayer is
            // non-empty, and newSortingLayer is applied as given.
            if (!string.IsNullOrEmpty(newLayer))
            {
                HelperMethods.ChangeLayer(gameObject, newLayer);
                if (_AttachedTallSymbol != null)
                    HelperMethods.ChangeLayer(_AttachedTallSymbol.gameObject, newLayer);
                UITools.SetSortingLayer(newSortingLayer, gameObject);
            }


            transform.position = _originalPos;
        }
        else
        {
            // In the animated branch, the layer and sorting changes happen in the completion
            // callback after the tween ends, and the position is set to _originalPos once more.
            DOTween.To(() => transform.position, pos => transform.position = pos, _originalPos, duration).OnComplete(() =>
            {
                HelperMethods.ChangeLayer(gameObject, newLayer);
                if (_AttachedTallSymbol != null)
                    HelperMethods.ChangeLayer(_AttachedTallSymbol.gameObject, newLayer);
                transform.position = _originalPos;
                UITools.SetSortingLayer(newSortingLayer, gameObject);
            });
        }
    }

    public void OnLeaveSlotMachine()
    {
        // This also cancels any PaylineHighlightCor still waiting on its delay, so no payline
        // effect spawns after leaving.
        StopAllCoroutines();
    }

    /// <summary>
    /// Calls to this method are compiled only when UNITY_EDITOR is defined.
    /// </summary>
    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    public void UpdateSpriteName()
    {
        gameObject.name = "ReelSymbol id=" + _SymbolId + " order=" + _SymbolVisibleId + " mask=" + _uniqueMaskId;
    }
}
