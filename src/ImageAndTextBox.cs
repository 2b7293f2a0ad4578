using UnityEngine;

/// <summary>
/// An image with a text next to it.
/// </summary>
public class ImageAndTextBox : MonoBehaviour
{
	public TextBoxProxy _text;

	public void Set(string text)
	{
		_text.text = text;
	}
}
