/*
 * Fits the slot machine's camera rig to the screen's aspect ratio. Awake turns the height-to-width
 * ratio into a 0–1 tablet scale and uses it to blend zoom, 3D field of view, camera pose and reel
 * positions on the shared CameraLocator, after saving the locator's zoom and reel offset.
 * OnDestroy hands those saved values back, so each instance's Awake and OnDestroy work as a pair.
 * Update applies the _Fov and _camOffsetLerp blends whenever they change.
 */
using UnityEngine;

public class Camera3DController : MonoBehaviour
{
	//this is used in the prefab to determine if we should set clear flag to 'nothing' (for overlay cameras)
	public bool _hasClearFlag;

    public Transform _cameraRoot;
	public Camera _3DSceneBelow;
	public Camera _3DSceneAbove;
    public Camera _3DSceneAboveEverything;
	public Camera _3DSceneMid;
	public Camera _3DSceneOrthographic;
	public Transform[] _3DAspectRatioAdjustment;

	//In general - Camera settings will adjust automatically based on aspect ratio for both tablets and phones.
	//ignoreTabletLogic - will disable this functionality and cause camera aspect ratio to have distortion based on a force 3.4 zoom.
	public bool _ignoreTabletLogic;

	CameraLocator _cameraLocator;
	float _previousZoomFactor;
	Vector3 _previousReelOffset;

	/// <summary>
	/// Each vector holds a phone-shaped field of view in x and a tablet-shaped one in y; Awake
	/// applies the low one and _Fov blends from it toward the high one.
	/// </summary>
	public Vector2 _lowFovRange = new Vector2(32, 40);
	public Vector2 _highFovRange = new Vector2(60, 68);

	public float _Fov;
	public float _camOffsetY;
	public float _camOffsetLerp;
	public Transform _camOffsetT;
	float _camOffsetOriginalY;
	float _camOffsetTarget;

	float _lastFov;
	float _lastOffsetLerp;

	float _targetFovLow;
	float _targetFovHigh;

	float _aspectRatio;

	public static Camera3DController instance;

	void Awake()
	{
		instance = this;

		_cameraLocator = CameraLocator.instance;

		if ( _hasClearFlag ) 
		{
			_cameraLocator._symbols.clearFlags = CameraClearFlags.Nothing;
		}

		// Height over width, so a 1920x1080 landscape screen gives 0.5625, equal to PHONE_AR.
		_aspectRatio = ((float)Screen.height / (float)Screen.width);

		// Saved so OnDestroy can put the shared locator back as it found it.
		_previousZoomFactor = _cameraLocator._zoomFactor;
		_previousReelOffset = _cameraLocator._reelsOffset;

		float adjustment = CameraLocator.TABLET_AR - CameraLocator.PHONE_AR;
		float rawAR = _aspectRatio - CameraLocator.PHONE_AR;
		// Maps PHONE_AR to 0 and TABLET_AR to 1; the Lerp calls below clamp it, so screens beyond
		// either end stay at that end. An AR of 0.65625 gives 0.5, which yields zoom 0.92, low fov
		// 36, high fov 64 and reel offset (-16.5, -21.5, 0).
		float tabletScale = _ignoreTabletLogic ? 0f : rawAR / adjustment;


		// camera zoom
		_cameraLocator._zoomFactor = Mathf.Lerp(1f, 0.84f, tabletScale);
		_cameraLocator._reels.ZoomFactor = _cameraLocator._zoomFactor;
		_cameraLocator._reelsUnderlay.ZoomFactor = _cameraLocator._zoomFactor;
		_cameraLocator._reelsOverlay.ZoomFactor = _cameraLocator._zoomFactor;
		_cameraLocator._symbolsTk2d.ZoomFactor = _cameraLocator._zoomFactor;

		// 3d camera fov
		_targetFovLow = Mathf.Lerp(_lowFovRange.x, _lowFovRange.y, tabletScale);
		_targetFovHigh = Mathf.Lerp(_highFovRange.x, _highFovRange.y, tabletScale);

		if (_3DSceneAbove != null)
		{
			_3DSceneAbove.fieldOfView = _targetFovLow;
		}

        if (_3DSceneAboveEverything != null)
        {
            _3DSceneAboveEverything.fieldOfView = _targetFovLow;
        }

        if (_3DSceneBelow != null)
		{
			_3DSceneBelow.fieldOfView = _targetFovLow;
		}

        if (_3DSceneMid != null)
        {
            _3DSceneMid.fieldOfView = _targetFovLow;
        }

        // 3d camera position
        Vector3 posShift = new Vector3(0, 0.76f, 0);
		Quaternion rotShift = Quaternion.Euler(358.31f, 0, 0);

		// 3d camera position
		foreach (Transform cameraTransform in _3DAspectRatioAdjustment)
		{
			cameraTransform.localPosition = Vector3.Lerp(Vector3.zero, posShift, tabletScale);
			cameraTransform.localRotation = Quaternion.Lerp(Quaternion.identity, rotShift, tabletScale);
		}
			
		// camera "root"
		_cameraLocator._reelsOffset = new Vector3(Mathf.Lerp(0f, -33f, tabletScale), Mathf.Lerp(0f, -43f, tabletScale), 0f);
		// Added on top of the current positions; OnDestroy subtracts the same _reelsOffset, so
		// that field must not change while this component lives.
		_cameraLocator._reels.transform.localPosition += _cameraLocator._reelsOffset;
		_cameraLocator._reelsUnderlay.transform.localPosition += _cameraLocator._reelsOffset;
		_cameraLocator._reelsOverlay.transform.localPosition += _cameraLocator._reelsOffset;
		_cameraLocator._symbolsTk2d.transform.localPosition += _cameraLocator._reelsOffset;

		// Offset the off screen camera reel module to compensate
		OffScreenCameras.instance._camOffset += _cameraLocator._reelsOffset;
		
        // Only the target is found here; the original Y is read in Start and Update blends between
        // the two.
        _camOffsetTarget = Mathf.Lerp(0f, _camOffsetY, tabletScale);


        FC.Debug.Log("Camera: AR=" + _aspectRatio.ToString("N2") + " zoom=" + _cameraLocator._zoomFactor.ToString("N2") + " fov=" + _targetFovLow.ToString("N2") );
	}

	void Start()
    {
		_camOffsetOriginalY = _camOffsetT.localPosition.y;

    }
	
	void OnDestroy()
	{
		_cameraLocator._zoomFactor = _previousZoomFactor;
		_cameraLocator._reels.ZoomFactor = _cameraLocator._zoomFactor;
		_cameraLocator._reelsUnderlay.ZoomFactor = _cameraLocator._zoomFactor;
		_cameraLocator._reelsOverlay.ZoomFactor = _cameraLocator._zoomFactor;
		_cameraLocator._symbolsTk2d.ZoomFactor = _cameraLocator._zoomFactor;

		// camera "root"
		_cameraLocator._reels.transform.localPosition -= _cameraLocator._reelsOffset;
		_cameraLocator._reelsUnderlay.transform.localPosition -= _cameraLocator._reelsOffset;
		_cameraLocator._reelsOverlay.transform.localPosition -= _cameraLocator._reelsOffset;
		_cameraLocator._symbolsTk2d.transform.localPosition -= _cameraLocator._reelsOffset;

		OffScreenCameras.instance._camOffset -= _cameraLocator._reelsOffset;

        _cameraLocator._reelsOffset = _previousReelOffset;
	}

	void Update()
	{
		// Runs only on change; _lastFov starts at 0, so a _Fov of 0 keeps the low fov set in
		// Awake.
		if ( _Fov != _lastFov )
		{
			_lastFov = _Fov;

			float fov = Mathf.Lerp(_targetFovLow, _targetFovHigh, _Fov);

			// As in Awake, a camera the prefab leaves unassigned is skipped.
			if (_3DSceneAbove != null) _3DSceneAbove.fieldOfView = fov;
			if (_3DSceneBelow != null) _3DSceneBelow.fieldOfView = fov;
            if (_3DSceneMid != null) _3DSceneMid.fieldOfView = fov;
            if (_3DSceneAboveEverything != null) _3DSceneAboveEverything.fieldOfView = fov;
        }

        if (_camOffsetLerp != _lastOffsetLerp)
        {
            _lastOffsetLerp = _camOffsetLerp;              
          
            // Only Y moves; x and z keep whatever the transform already has.
            float y = Mathf.Lerp(_camOffsetOriginalY, _camOffsetTarget, _camOffsetLerp);
            _camOffsetT.localPosition = new Vector3(_camOffsetT.localPosition.x, y, _camOffsetT.localPosition.z);
        }
	}
}
