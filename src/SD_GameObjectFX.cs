/*
 * Tweens a transform's local position, rotation and scale with DOTween. Init, run from Awake,
 * captures the starting transform. SetValue stops running tweens according to _OnDuplicate,
 * restores that captured transform unless looping is Incremental, and then starts a tween for each
 * enabled channel toward its end value (the override or the original) plus an optional random
 * offset. SetValue runs on enable when _playOnAwake is set, again from Update every _playEvery
 * plus up to _playEveryRandom seconds, and from Hide, which afterwards deactivates or destroys the
 * object.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections;

public class SD_GameObjectFX: MonoBehaviour {

	public enum HideMode{
		Hide,
		Destroy
	}
	public enum OnDuplicate{
		Restart,
		Ignore
	}
	public HideMode _HideMode;
	public OnDuplicate _OnDuplicate;
	public float _delayStartingTime;


	public bool _playOnAwake;
	public string _FXName="Scale In";
	public float _playEvery;
	public float _playEveryRandom;
	public int _nTimes=1; // 2 = 4
	public SD_RandomTransforms _RandomTransform = new SD_RandomTransforms();
	/// <summary>
	/// Filled by Init in Awake, replacing any values set in the inspector.
	/// </summary>
	public Vector3 _originalPosition;
	public Vector3 _originalRotation;
	public Vector3 _originalLocalScale;

	public bool _moveEnabled;
	public bool _randomMoveEnabled;
	public bool _overrideStartMoveValue;
	public bool _overrideEndMoveValue;
	public Vector3 _startMovePosition = Vector3.zero;
	public Vector3 _endMovePosition = Vector3.zero;
	public Vector3 _randomMoveMin = Vector3.zero;
	public Vector3 _randomMoveMax = Vector3.zero;


	public bool _randomScaleEnabled;
	public bool _scaleEnabled;
	public bool _overrideStartScaleValue;
	public bool _overrideEndScaleValue;
	public Vector3 _startScale = Vector3.zero;
	public Vector3 _endScale = Vector3.zero;
	public Vector3 _randomScaleMin = Vector3.zero;
	public Vector3 _randomScaleMax = Vector3.zero;

	public bool _rotationEnabled;
	public bool _randomRotationEnabled;
	public bool _overrideStartRotationValue;
	public bool _overrideEndRotationValue;
	public Vector3 _startRotation = Vector3.zero;
	public Vector3 _endRotation = Vector3.zero;
	public Vector3 _randomRotationMin = Vector3.zero;
	public Vector3 _randomRotationMax = Vector3.zero;
	public float _easeTime = 0.5f;
	public Ease _easeType = Ease.Linear;
	public LoopType _loopType = LoopType.Yoyo;
	public RotateMode _rotateMode = RotateMode.FastBeyond360;



	/// <summary>
	/// Lets Update start only one WaitForNextApply at a time.
	/// </summary>
	private bool _isReadyForApply;
	[Header("Tween settings")]
	Tween  _myTweenMove ;
	Tween  _myTweenRotate ;
	Tween  _myTweenScale ;


	void Awake(){
		Init ();
	}
	void OnEnable(){
		// A pending wait for the next apply dies with the object, so a repeat is re-armed here.
		_isReadyForApply = true;
		if (_playOnAwake)
			SetValue ();
	}

	void Update(){
		// A zero or negative sum turns repetition off.
		if(_isReadyForApply && _playEvery + _playEveryRandom > 0)
			StartCoroutine (WaitForNextApply());

	}

	IEnumerator WaitForNextApply(){
		_isReadyForApply = false;
		SetValue();
		// With _playEvery 2 and _playEveryRandom 1, the next apply comes 2 to 3 seconds later.
		yield return new WaitForSeconds(_playEvery + Random.Range(0f, _playEveryRandom) );
		_isReadyForApply = true;
	}


	public void Init(){
		_originalPosition = transform.localPosition;
		_originalRotation = transform.localRotation.eulerAngles;
		_originalLocalScale = transform.localScale;
		_isReadyForApply = true;
	}

	public void Hide() {
		SetValue ();
		StartCoroutine (WaitFXandHide (_easeTime));
	}

	IEnumerator WaitFXandHide(float seconds){
		// A Yoyo pass goes out and back, so one pass takes two ease times.
		if (this._loopType == LoopType.Yoyo) {
			seconds *= 2;
		}
		yield return new WaitForSeconds (seconds);
		if (_HideMode == HideMode.Hide) {
			gameObject.SetActive (false);
		} else {
			Destroy(gameObject);
		}

	}

	public void SetValue(){

		StopRunningTweens ();

		ChangeTodefaultTransforms();

		if (_moveEnabled)
			SetMove ();
		if (_scaleEnabled)
			SetScale ();
		if (_rotationEnabled) 
			SetRotation ();

	}

	void StopRunningTweens(){
		switch(_OnDuplicate){
		case OnDuplicate.Restart:
			// Kill(false) stops a tween where it is without jumping to its end.
			if(_myTweenMove!= null && _myTweenMove.IsPlaying()) _myTweenMove.Kill(false);
			if(_myTweenRotate != null && _myTweenRotate.IsPlaying()) _myTweenRotate.Kill(false);
			if(_myTweenScale!= null && _myTweenScale.IsPlaying()) _myTweenScale.Kill(false);
			break;
		// Ignore leaves earlier tweens running, so the new ones run alongside them.
		case OnDuplicate.Ignore: //do nothing
			return;
		}
	}

	void ChangeTodefaultTransforms(){
		// Incremental loops build on the current values, so resetting here would undo what earlier
		// loops added.
		if (_loopType != DG.Tweening.LoopType.Incremental) {
			gameObject.transform.localScale = _originalLocalScale;
			gameObject.transform.localRotation = Quaternion.Euler (_originalRotation);
			gameObject.transform.localPosition = _originalPosition;
		}
	}

	void SetMove(){
		if (this._overrideStartMoveValue) {
			// Unlike rotation and scale, the start position override is skipped under Incremental
			// looping.
			if (_loopType != DG.Tweening.LoopType.Incremental)
				gameObject.transform.localPosition = _startMovePosition;
		}
		Vector3 newPosition;
		if (_overrideEndMoveValue) {
			newPosition = _endMovePosition;
		}
		else{
			newPosition = _originalPosition;
		}
		// The random offset is added to the end value, not to the current position.
		if (_randomMoveEnabled)
			newPosition = _RandomTransform.GetRandomTranslate (_randomMoveMin, _randomMoveMax) + newPosition ;
		ChangeMove (newPosition);
	}

	void SetRotation(){
		if (this._overrideStartRotationValue)
			gameObject.transform.localRotation = Quaternion.Euler(_startRotation);
		Vector3 newRotation;
		if (_overrideEndRotationValue) {
			newRotation = _endRotation;
		}
		else{
			newRotation = _originalRotation;
		}
		if (_randomRotationEnabled)
			newRotation = _RandomTransform.GetRandomRotate (_randomRotationMin, _randomRotationMax) + newRotation;
		ChangeRotate (newRotation);
	}
	
	void SetScale(){
		if (this._overrideStartScaleValue)
			gameObject.transform.localScale = _startScale;
		Vector3 newScale;
		// The end scale is the override or the original; with an original of (1,1,1) and a random
		// part of (0.2,0,0), the target is (1.2,1,1).
		if (_overrideEndScaleValue)
				newScale = _endScale;
		else
			newScale = _originalLocalScale;
		if (_randomScaleEnabled) 
			newScale = _RandomTransform.GetRandomScale (_randomScaleMin, _randomScaleMax) + newScale;
		ChangeScale (newScale);
	}

	public void ChangeScale(Vector3 newScale){
		int tweenTimes=_nTimes;
		// Yoyo doubles the loop count so each requested time is a full out-and-back: _nTimes 2
		// gives 4 loops.
		if(_loopType == LoopType.Yoyo){
			tweenTimes = _nTimes * 2;
		}
		// Each tween waits _delayStartingTime before starting; SetEase and SetLoops apply the
		// shared ease settings.
		_myTweenScale = gameObject.transform.DOScale(newScale, _easeTime ).SetEase(_easeType).SetLoops(tweenTimes, _loopType).SetDelay(_delayStartingTime);
	}

	
	public void ChangeRotate(Vector3 newRotation){
		int tweenTimes=_nTimes;
		if(_loopType == LoopType.Yoyo){
			tweenTimes = _nTimes * 2;
		}
		// _rotateMode decides how DOTween turns toward the Euler target; for example,
		// FastBeyond360 allows more than one full turn.
		_myTweenRotate = gameObject.transform.DOLocalRotate(newRotation, _easeTime, _rotateMode ).SetEase(_easeType).SetLoops(tweenTimes, _loopType).SetDelay(_delayStartingTime);
	}

	
	public void ChangeMove(Vector3 newPosition){
		int tweenTimes=_nTimes;
		if(_loopType == LoopType.Yoyo){
			tweenTimes = _nTimes * 2;
		}
		// newPosition is the destination; the move is made relative to the current position so it
		// blends with other moves of the transform.
		_myTweenMove = gameObject.transform.DOBlendableLocalMoveBy(newPosition - gameObject.transform.localPosition, _easeTime, false).SetEase(_easeType).SetLoops(tweenTimes, _loopType).SetDelay(_delayStartingTime);
	}
	
}
