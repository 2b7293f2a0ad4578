using UnityEngine;

/// <summary>
/// The frame around the lobby's slot machine selection (on the lobby's object), with its close
/// button.
/// </summary>
public class UILobbyContainer : MonoBehaviour
{
	public GameObject _closeButton;

	/// <summary>
	/// The selection comes up: the lobby shows if it is hidden.
	/// </summary>
	public void Show()
	{
		UILobby lobby = GetComponent<UILobby>();
		if (lobby != null && !gameObject.activeSelf)
		{
			lobby.Show();
		}
		else
		{
			gameObject.SetActive(true);
		}
	}

	public void ToggleCloseButton(bool status)
	{
		if (_closeButton != null)
		{
			_closeButton.SetActive(status);
		}
	}
}
