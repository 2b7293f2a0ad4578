using System;
using UnityEngine;

/// <summary>
/// The frame around the lobby's slot machine selection, with its close button.
/// </summary>
public class UILobbyContainer : MonoBehaviour
{
	public void Show()
	{
		throw new NotImplementedException();
	}

	public void ToggleCloseButton(bool status)
	{
		throw new NotImplementedException();
	}
}
