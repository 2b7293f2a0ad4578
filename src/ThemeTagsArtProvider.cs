/*
 * Keeps a scene-wide instance that maps each theme tag type to its art, built once in Awake from
 * the _art array.
 */
using UnityEngine;
using System.Collections.Generic;

public class ThemeTagsArtProvider : MonoBehaviour
{
	public ThemeSelectorTags.ThemeSelectorTagArt[] _art;
	public static ThemeTagsArtProvider instance;
	public MasteryStarsView _masterStarsPrefab;
	public bool _alwaysShowMasterStars = true;
	private Dictionary<ThemeSelectorTags.TagType, ThemeSelectorTags.ThemeSelectorTagArt> _themeArtDict;


	private void Awake()
	{
		instance = this;

		int count = _art.Length;
		_themeArtDict = new Dictionary<ThemeSelectorTags.TagType, ThemeSelectorTags.ThemeSelectorTagArt>(count);
		for (int i = 0; i < count; i++)
		{
			// Dictionary.Add throws if two _art entries share a tag type.
			_themeArtDict.Add(_art[i]._tagType, _art[i]);
		}
	}

	public ThemeSelectorTags.ThemeSelectorTagArt GetTag(ThemeSelectorTags.TagType tag)
	{
		ThemeSelectorTags.ThemeSelectorTagArt art = null;
		// A tag type with no art entry returns null.
		if(_themeArtDict.TryGetValue(tag, out art))
		{
			return art;
		}

		return null;
	}
}
