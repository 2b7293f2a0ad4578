/*
 * Pulses a transform's x and y scale between _minValue and _maxValue along a sine wave over game
 * time, leaving z at 1.
 */
using UnityEngine;

public class SineTransformScale : MonoBehaviour {

	public Transform _transform;
	public float _minValue;
	public float _maxValue;
	public float _timeScale = 1f;
	
	void Update () {
		if (_transform == null) {
			return;
		}

		// normalized
		float sine = Mathf.Sin(Time.time * _timeScale);
		// Maps sine's range of -1 to 1 onto 0 to 1, so a time of zero gives the midpoint and one
		// cycle lasts 2π divided by _timeScale seconds.
		sine = (sine + 1f) * 0.5f;
		float newScale = Mathf.Lerp(_minValue, _maxValue, sine);
		Vector3 newLocalScale = new Vector3(newScale, newScale, 1);
		_transform.localScale = newLocalScale;
	}
}
