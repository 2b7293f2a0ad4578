/*
 * Drives an animated progress bar from a 0–1 fraction: SetValue scales it by _maxValue and tweens
 * the reference image, the right-side cap, the star fill and the outline mask together with
 * DOTween. The outline material's "_OutlineIntensity" is read once in Awake as the peak, zeroed,
 * then pulsed back to that peak on each SetValue. IncreaseBar reads the bar's current value back
 * from _RefValue's local X, so that transform carries state between calls. OnDestroy puts the
 * material and its intensity back, and ExecuteInEditMode makes Awake and OnDestroy run in the
 * editor too.
 */
using UnityEngine;
using DG.Tweening;

[ExecuteInEditMode()]
public class FxProgressBar : MonoBehaviour {

    [Header("FX GameObjects")]
    public Transform _BarRightSide;
    public Transform _BarFillStars;
    public GameObject _SpriteOutlineMaskGameObject;

    [Header("Reference Image")]
    public RectTransform _RefBarImage;
    public Transform _RefValue;
    public float _maxValue;
    public float _minValue;

    private RectTransform _BarProgressRect;
    private UnityEngine.UI.Image _image;
    private float _maxIntensity;
    private Vector3 _barFillStartsOriginalPos;
    private Material _originalMaterial;
    private Material _progressBarMat;


    [Header("Tween settings")]
    public float _easeTime = 0.5f;
    public Ease _easeType = Ease.Linear;

    /// <summary>
    /// Requires _SpriteOutlineMaskGameObject to carry both a RectTransform and an Image. The
    /// intensity is read before it is zeroed, so _maxIntensity keeps the authored value, and the
    /// mask starts hidden until a SetValue shows it.
    /// </summary>
    void Awake() {
        this._BarProgressRect = this._SpriteOutlineMaskGameObject.GetComponent<RectTransform>();
        this._image = this._SpriteOutlineMaskGameObject.GetComponent<UnityEngine.UI.Image>();
        this._originalMaterial = this._image.material;
        // The same material object is assigned here, so intensity changes below affect the image's
        // material itself.
        this._progressBarMat = this._originalMaterial;
        this._image.material = this._progressBarMat;
        this._maxIntensity = this._progressBarMat.GetFloat("_OutlineIntensity");
        this._barFillStartsOriginalPos = this._BarFillStars.transform.localPosition;
        this._progressBarMat.SetFloat("_OutlineIntensity", 0);
        this._BarProgressRect.gameObject.SetActive(false);
    }

    void OnDestroy() {
        this._image.material = this._originalMaterial;
        this._progressBarMat.SetFloat("_OutlineIntensity", this._maxIntensity);
        Debug.Log("Restoring intensity to: " + this._maxIntensity);
    }

    /// <summary>
    /// The mask and intensity are reset first on every call, so the effect only reappears when
    /// showVfx holds, meaning the override is set and the scaled amount is above zero. Example:
    /// _maxValue 200, scale X 1, amount 0.5 gives amount 100 and xPos 100. The stars then move to
    /// original X + 50 − 100, which is original X − 50, and scale to 100/600 ≈ 0.167.
    /// </summary>
    public void SetValue(float amount, bool immediate = false, bool showVfxOverride = true) {
        this._BarProgressRect.gameObject.SetActive(false);
        this._progressBarMat.SetFloat("_OutlineIntensity", 0);

        amount = amount * this._maxValue;

        float xPos = amount * _RefBarImage.localScale.x;
        bool showVfx = showVfxOverride && amount > 0;

        // _RefValue keeps xPos, which is what IncreaseBar later reads as the current value.
        this._RefValue.transform.localPosition = new Vector3(xPos, _BarRightSide.transform.localPosition.y, _BarRightSide.transform.localPosition.z);

        float TIME = this._easeTime;
        if (immediate) {
            TIME = 0f;
        }

        if (showVfx) {
            this._BarProgressRect.gameObject.SetActive(true);
        }

        this._RefBarImage.DOSizeDelta(new Vector2(amount, this._RefBarImage.rect.height), TIME).SetEase(this._easeType);
        this.ChangeProgressShaderIntensity(this._maxIntensity);
        this._BarFillStars.DOLocalMoveX(this._barFillStartsOriginalPos.x + xPos / 2 - xPos, TIME).SetEase(this._easeType);
        this._BarFillStars.DOScaleX(xPos / 600, TIME).SetEase(this._easeType);
        this._BarProgressRect.DOSizeDelta(new Vector2(xPos, this._RefBarImage.rect.height), TIME).SetEase(this._easeType);
        this._BarRightSide.DOLocalMoveX(xPos, TIME).SetEase(this._easeType);
    }

    /// <summary>
    /// Adds to the stored position and converts it back to a fraction before clamping to [0,1].
    /// Example: _maxValue 200, stored X 100, value 50 gives 150/200 = 0.75. The stored X includes
    /// the reference scale, so it equals the raw amount only when that scale is 1.
    /// </summary>
    public void IncreaseBar(float value) {
        float amount = (this._RefValue.transform.localPosition.x + value) / this._maxValue;
        this.SetValue(Mathf.Clamp(amount, 0f, 1f)); 
    }

    public void ResetBar() {
        this.SetValue(0);
    }

    /// <summary>
    /// Two yoyo loops go up to value and back to the start over twice _easeTime each way. Since
    /// SetValue zeroes the intensity first, the result is a single pulse.
    /// </summary>
    public void ChangeProgressShaderIntensity(float value) {
        this._progressBarMat.DOFloat(value, "_OutlineIntensity", this._easeTime * 2).SetEase(this._easeType).SetLoops(2, LoopType.Yoyo);
    }
}
