using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An orthographic UI camera that keeps its reference width on screen: on a screen narrower than
/// the reference aspect it shows more height instead of cutting the sides.
/// </summary>
public class FlexibleUICamera : MonoBehaviour
{
	private static readonly List<FlexibleUICamera> _cameras = new List<FlexibleUICamera>();

	public float _referenceOrthographicSize = 384f;
	public float _referenceAspect = 4f / 3f;

	private Camera _camera;

	void Awake()
	{
		_camera = GetComponent<Camera>();
	}

	void OnEnable()
	{
		_cameras.Add(this);
		UpdateCamera();
	}

	void OnDisable()
	{
		_cameras.Remove(this);
	}

	/// <summary>
	/// Fits every live camera to the current screen.
	/// </summary>
	public static void ForceUpdateAll()
	{
		for (int i = 0; i < _cameras.Count; i++)
		{
			_cameras[i].UpdateCamera();
		}
	}

	void UpdateCamera()
	{
		if (_camera == null || Screen.height <= 0)
		{
			return;
		}

		// For example, a 4:3 reference of size 384 on a 5:4 screen gives 384 * 1.333 / 1.25 = 409.6.
		float aspect = (float)Screen.width / (float)Screen.height;
		float size = _referenceOrthographicSize;
		if (aspect < _referenceAspect)
		{
			size *= _referenceAspect / aspect;
		}

		_camera.orthographicSize = size;
	}
}
