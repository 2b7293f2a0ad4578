using System.Collections;
using UnityEngine;

/// <summary>
/// A party player's banner beside their picture: it shows its message for _showTime, then hides.
/// </summary>
public class SMBBanner : MonoBehaviour
{
	public TextBoxProxy _text;
	public float _showTime = 2f;

	bool _shown;

	public void Fill(string message)
	{
		_text.text = message;
	}

	public void Show()
	{
		_shown = true;
		ZENLANIX.Debug.Log("SMBBanner: " + _text.text);
		StartCoroutine(HideLater());
	}

	IEnumerator HideLater()
	{
		yield return new WaitForSeconds(_showTime);
		_shown = false;
		gameObject.SetActive(false);
	}

	public static bool IsBannerShown(SMBBanner banner)
	{
		return banner != null && banner._shown;
	}
}
