using UnityEngine;

/// <summary>
/// A window that covers the whole screen.
/// </summary>
public class FullScreenWindow : MonoBehaviour
{
	public enum TransitionType
	{
		scale
	}
}
