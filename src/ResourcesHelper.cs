using UnityEngine;

/// <summary>
/// Art the game loads by a theme's id.
/// </summary>
public static class ResourcesHelper
{
	private const string UNLOCK_TITLE_PREFIX = "unlock-title-";

	/// <summary>
	/// The theme's title shown when it unlocks (unlock-title-&lt;theme id, lower case&gt;); null
	/// when the theme has none.
	/// </summary>
	public static Sprite LoadUnlockTitle(string themeId)
	{
		return Resources.Load<Sprite>(UNLOCK_TITLE_PREFIX + themeId.ToLowerInvariant());
	}
}
