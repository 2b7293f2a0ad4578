using UnityEngine;

public class OffScreenCameraUpdatePosition : MonoBehaviour 
{
	Transform _t;

	//you can adjust in the scene to change where off-screen rendering will be done relative to where main rendering is
	public Vector3 _offScreenSymbol;

	public Transform _symbol;
	public Transform _midSymbol;
	public Vector3 _cameraOffset;

	void Awake()
	{
		_t = gameObject.transform;
	}

	void Update()
	{
		if (_symbol != null)
		{
			Vector3 symbolPosition;
			if (_midSymbol == null)
			{
				// Mirrors the symbol position so the off-screen camera follows it; with _midSymbol
				// set, y comes from the middle symbol.
				symbolPosition = new Vector3(-(_symbol.position.x), -(_symbol.position.y), 0f);
			}
			else
			{
				symbolPosition = new Vector3(-(_symbol.position.x), -(_midSymbol.position.y), 0f);
			}

			// The fixed -1750 z pushes the camera back from the mirrored symbol position.
			_t.position = _offScreenSymbol + new Vector3(0f, 0f, -1750f) + symbolPosition + _cameraOffset;
		}
	}
}
