using UnityEngine;

/// <summary>
/// A theme as the lobby shows it: its id and name, whether its card and its machine come as
/// downloads, and its tags.
/// </summary>
public class SlotMachineLobbyConfig : ScriptableObject
{
	public string _id = string.Empty;
	public string _name = string.Empty;
	/// <summary>
	/// The lobby card comes from a download instead of Resources.
	/// </summary>
	public bool _DlLobby;
	/// <summary>
	/// The machine comes from a download.
	/// </summary>
	public bool _DlSlot;
	public ThemeSelectorTags.TagType _TagType;
	public ThemeSelectorTags.TagType _SecondaryTagType;
	/// <summary>
	/// The card never shows a jackpot counter.
	/// </summary>
	public bool _forceNoJackpot;
}
