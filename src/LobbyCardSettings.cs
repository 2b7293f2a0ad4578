using System;

/// <summary>
/// The card style of one theme in the lobby.
/// </summary>
[Serializable]
public class LobbyCardSettings
{
	public string _theme = string.Empty;
	public ThemeSelectorCardViewSwitcher.Style _style;
}
