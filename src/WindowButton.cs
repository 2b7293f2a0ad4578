using System;
using UnityEngine;

/// <summary>
/// A button inside a window, tied to its window by WindowV2.Init.
/// </summary>
public class WindowButton : MonoBehaviour
{
	public void Init(WindowV2 window)
	{
		throw new NotImplementedException();
	}
}
