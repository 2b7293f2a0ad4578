/*
 * Polls every frame to fill one bottom-bar slot: the review button takes priority, and the
 * Facebook button is shown only when the review button is not wanted and the player is not logged
 * in to Facebook.
 */
using UnityEngine;

public class LobbyBottomBarButtonRotator : MonoBehaviour
{
	public ReviewButtonLobby _reviewButton;
	public GameObject _facebookButton;

	private void Update()
	{
		if(_reviewButton.ShouldShowButton())
		{
			_reviewButton.gameObject.SetActive(true);
			_facebookButton.SetActive(false);
		}
		else
		{
			_reviewButton.gameObject.SetActive(false);
			if(Facebook.Unity.FB.IsLoggedIn)
			{
				_facebookButton.SetActive(false);
			}
			else
			{
				_facebookButton.SetActive(true);
			}
		}
	}

	public void ClickedFacebookButton()
	{
		// The "bottom bar" text goes into the tracking event as its description.
		LobbyBottomBar.instance.ConnectToFB("bottom bar");
	}
}
