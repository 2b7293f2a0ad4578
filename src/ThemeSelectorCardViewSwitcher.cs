using UnityEngine;

/// <summary>
/// Switches a lobby card between its normal and its tall view (a tall card takes two grid
/// cells).
/// </summary>
public class ThemeSelectorCardViewSwitcher : MonoBehaviour
{
	public enum Style
	{
		Normal,
		Tall
	}

	public GameObject _normalView;
	public GameObject _tallView;

	/// <summary>
	/// No settings means the normal view.
	/// </summary>
	public void InitFromSettings(LobbyCardSettings settings)
	{
		Style style = settings != null ? settings._style : Style.Normal;

		if (_normalView != null)
		{
			_normalView.SetActive(style == Style.Normal);
		}

		if (_tallView != null)
		{
			_tallView.SetActive(style == Style.Tall);
		}
	}
}
