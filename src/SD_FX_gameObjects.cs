/*
 * Spins a target transform by _rotation every fixed step and repeatedly pulses its scale. After
 * _StartDelay it eases up to the original scale times (_scaleMax + _scaleRandom), holds, eases
 * back, then waits _EndDelay and repeats. _isReady acts as the handshake: FixedUpdate starts a
 * pulse only while it is set, the pulse clears it at once, and waitStartDelay sets it again. After
 * _destroyAfterNtimes pulses, when that value is positive, _StopBehave decides what happens.
 */
using UnityEngine;
using System.Collections;

public class SD_FX_gameObjects : MonoBehaviour {

	public enum StopBehave{
		Stop,
		Hide,
		Destroy
	}

	[Header("Stop FX")]
	public int _destroyAfterNtimes;
	public StopBehave _StopBehave;
	public GameObject _TargetGameObject;
	public float _StartDelay;
	public float _EndDelay;
	public Vector3 _rotation;
	public Vector3 _scaleMax = Vector3.one;
	public Vector3 _scaleRandom = Vector3.zero;
	public float _scaleTime=1f;
	public float _holdTime=0f;
	public float _scaleComeBackTime=1f;
	
	private Transform _t;
	private Vector3 _originalScale;
	private bool _isReady;
	private int _numPlayedTimes;
	

	void OnEnable(){
		_isReady = false;
		_numPlayedTimes = 0;
		// Awake runs first, so the target already defaults to this object here.
		_t = _TargetGameObject.transform;
		StartCoroutine (waitStartDelay (_StartDelay));

	}

	void Awake(){
		if (_TargetGameObject == null)
			_TargetGameObject = this.gameObject;
		_originalScale = _TargetGameObject.transform.localScale;
	}

	void FixedUpdate () {
		_t.Rotate (_rotation);
		if (_isReady)
			StartCoroutine (scaleTransform ());

	}

	IEnumerator waitStartDelay(float delay){
		yield return new WaitForSeconds (delay);
		_isReady = true;
	}

	IEnumerator scaleTransform(){
		_isReady = false;
		// A zero or negative _destroyAfterNtimes never stops the pulses.
		if (_numPlayedTimes >= _destroyAfterNtimes && _destroyAfterNtimes > 0) {
			if (_StopBehave == StopBehave.Destroy) {
				Destroy (this._TargetGameObject.gameObject);
				// The target is gone: neither the pulse nor FixedUpdate's turn may touch it again.
				enabled = false;
				yield break;
			}else if (_StopBehave == StopBehave.Stop) {
				yield break;
			} 
			if (_StopBehave == StopBehave.Hide) {
				this._TargetGameObject.gameObject.SetActive(false);
			} 
		}
		// Assumes 30 frames per second: _scaleTime 1 gives 1/30 per frame, about 30 frames, so the
		// real duration follows the frame rate.
		float steps = 1f / (_scaleTime * 30f);
		float i = 0f;
		Vector3 newScale;
		while (i < 1) {
			newScale.x = Mathf.SmoothStep(_originalScale.x, _originalScale.x * (_scaleMax.x + _scaleRandom.x), i);
			newScale.y = Mathf.SmoothStep(_originalScale.y, _originalScale.y * (_scaleMax.y + _scaleRandom.y), i);
			newScale.z = Mathf.SmoothStep(_originalScale.z, _originalScale.z * (_scaleMax.z + _scaleRandom.z), i);
			_t.localScale = newScale;
			
			yield return null;
			i += steps;
		}

		yield return new WaitForSeconds (_holdTime);

		steps = 1f / (_scaleComeBackTime * 30f);
		float t = 0f;
		while (t < 1) {
			newScale.x = Mathf.SmoothStep(_t.localScale.x, _originalScale.x, t);
			newScale.y = Mathf.SmoothStep(_t.localScale.y, _originalScale.y, t);
			newScale.z = Mathf.SmoothStep(_t.localScale.z, _originalScale.z, t);
			_t.localScale = newScale;
			
			yield return null;
			t += steps;
		}
		_numPlayedTimes++;
		// Re-arms the next pulse after _EndDelay; _numPlayedTimes resets whenever the component is
		// enabled.
		StartCoroutine (waitStartDelay(_EndDelay));
		yield return null;
	}
}
