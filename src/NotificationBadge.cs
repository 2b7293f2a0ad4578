using UnityEngine;

/// <summary>
/// A count badge on a button, shown only while the count is above zero.
/// </summary>
public class NotificationBadge : MonoBehaviour
{
	public TextBoxProxy _text;

	public void SetBadgeNumber(long number)
	{
		gameObject.SetActive(number > 0);
		if (_text != null)
		{
			_text.text = number.ToString();
		}
	}
}
