using System;
using UnityEngine;

/// <summary>
/// Scales a uGUI canvas root to the screen on its first frame, then tells its listeners that it
/// is done: below the widescreen ratio the layout is scaled down by
/// Brain._aspectRatioMultiplierToWidescreen, e.g. 0.889 on 4:3.
/// </summary>
public class uGUICanvasAutoScaler : MonoBehaviour
{
	public event Action _onInitialized;

	public bool IsInitialized { get; private set; }

	void Start()
	{
		float scale = Brain._aspectRatioMultiplierToWidescreen > 0f ? Brain._aspectRatioMultiplierToWidescreen : 1f;
		transform.localScale = new Vector3(scale, scale, 1f);

		IsInitialized = true;
		if (_onInitialized != null)
		{
			_onInitialized();
		}
	}
}
