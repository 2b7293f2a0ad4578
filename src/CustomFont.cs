using UnityEngine;

/// <summary>
/// Text drawn with one of the game's bitmap fonts: its text box, under the root that holds the
/// text and its decoration.
/// </summary>
public class CustomFont : MonoBehaviour
{
	public TextBoxProxy _text;

	/// <summary>
	/// What holds the text and its decoration; the object itself when unset.
	/// </summary>
	public GameObject _root;

	public void SetActiveRoot(bool status)
	{
		(_root != null ? _root : gameObject).SetActive(status);
	}

	public void SetPriceText(string price)
	{
		_text.text = price;
	}

	/// <summary>
	/// A number with its thousands grouped ("1,500,000").
	/// </summary>
	public void SetTextSpecial(double value)
	{
		_text.text = value.ToString("N0");
	}
}
