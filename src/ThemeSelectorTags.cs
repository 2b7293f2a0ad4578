using System;
using UnityEngine;

/// <summary>
/// The tags a lobby tile can carry, and the art for each.
/// </summary>
public class ThemeSelectorTags
{
	public enum TagType
	{
		None,
		ComingSoon,
		UnlockLevel,
		NeedsMoreKeys,
		UnlockNow
	}

	[Serializable]
	public class ThemeSelectorTagArt
	{
		public TagType _tagType;
		public Transform _tagPrefab;
		/// <summary>
		/// Replaces the tile's own tag text when not empty; may hold %LEVEL_COST%.
		/// </summary>
		public string _text = string.Empty;
	}
}
