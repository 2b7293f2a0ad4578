using UnityEngine;

/// <summary>
/// The changeable border of a lobby tile: theme or promo frame, the locked frame and the tag line
/// under the card.
/// </summary>
public class LobbyTileBorder : MonoBehaviour
{
	public GameObject _themeBorder;
	public GameObject _promoBorder;
	public GameObject _lockedBorder;
	public GameObject _tagLineRoot;
	public TextBoxProxy _tagLineText;

	public void SetUpBorder(bool isPromo)
	{
		SetStatus(_themeBorder, !isPromo);
		SetStatus(_promoBorder, isPromo);
	}

	public void SetTagLineText(string text)
	{
		if (_tagLineText != null)
		{
			_tagLineText.text = text;
		}
	}

	public void ToggleLockedBorder(bool locked)
	{
		SetStatus(_lockedBorder, locked);
	}

	public void ToggleTagline(bool status)
	{
		SetStatus(_tagLineRoot, status);
	}

	static void SetStatus(GameObject go, bool status)
	{
		if (go != null)
		{
			go.SetActive(status);
		}
	}
}
