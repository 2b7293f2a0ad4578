/*
 * Gives other code one place to find the scene's cameras, the shared zoom factor and reel offset,
 * and the camera that currently renders the reels.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CameraLocator : MonoBehaviour
{
	/// <summary>
	/// Height-to-width ratios of 3:4 and 9:16 landscape screens.
	/// </summary>
	public const float TABLET_AR = 0.75f;
	public const float PHONE_AR = 0.5625f;

    public Transform _root;

	public Camera _bigText;
	public Camera _ui;
	public Camera _symbols;
	public tk2dCamera _reels;
	public tk2dCamera _reelsUnderlay;
	public tk2dCamera _reelsOverlay;

	public tk2dCamera _symbolsTk2d;
	public tk2dCamera _uiTk2d;

    public Transform _3DAspectRatioAdjustment;
    
	public GameObject[] _slotMachineCameras;

	public float _zoomFactor;
	public Vector3 _reelsOffset;

	Camera _reelsOverride = null;

	public static CameraLocator instance;

	void Awake()
	{
		instance = this;
	}

	void Start()
	{
		_zoomFactor = 1f;
		_reelsOffset = Vector3.zero;
	}

	/// <summary>
	/// Returns the camera set through SetActiveReelsCamera, or the reels tk2d screen camera when
	/// none is set; passing null restores that default.
	/// </summary>
	public Camera _activeReelsCamera
	{
		get
		{
			if (_reelsOverride != null)
			{
				return _reelsOverride;
			}
			return _reels.ScreenCamera;
		}
	}

	public void SetSlotMachineCameraStatus(bool active)
	{
		for (int i = 0; i < _slotMachineCameras.Length; ++i)
		{
			_slotMachineCameras[i].SetActive(active);
		}

		// One of the symbols and UI cameras clears the screen: symbols when the machine cameras
		// are on, UI otherwise.
		_symbols.clearFlags = active ? CameraClearFlags.SolidColor : CameraClearFlags.Nothing;
		_ui.clearFlags = active ? CameraClearFlags.Nothing : CameraClearFlags.SolidColor;
	}

	public void SetActiveReelsCamera(Camera cam)
	{
		_reelsOverride = cam;
	}
}
