/// <summary>
/// A theme's tags as set by an override, each a ThemeSelectorTags.TagType as int.
/// </summary>
public class ThemeTagData
{
	public int _primaryTag;
	public int _secondaryTag;

	public ThemeTagData(int primaryTag, int secondaryTag)
	{
		_primaryTag = primaryTag;
		_secondaryTag = secondaryTag;
	}
}
