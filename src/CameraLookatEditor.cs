/*
 * In edit mode and play mode, aims this object at the target every frame, then sets its Y angle to
 * zero.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CameraLookatEditor : MonoBehaviour {

	public Transform _camera;
	public Transform _objectToLookAt;

	void OnEnable() {
		_camera = transform;
	}

	void Update () {
		if (_objectToLookAt != null) {
			_camera.LookAt (_objectToLookAt.position);
			_camera.rotation = Quaternion.Euler (_camera.localEulerAngles.x, 0, _camera.localEulerAngles.z);
		}
	}
}
