using UnityEngine;

/// <summary>
/// The mastery stars shown on a lobby card.
/// </summary>
public class MasteryStarsView : MonoBehaviour
{
	/// <summary>
	/// The stars of a mastery level, in order; those earned show.
	/// </summary>
	public GameObject[] _stars;
	public TextBoxProxy _levelText;

	private string _themeId;

	/// <summary>
	/// Shows the theme's mastery (its highest win's level and stars in it) once the mastery data is
	/// there, and again each time it arrives.
	/// </summary>
	public void SetUpLobbyCardPrefab(string themeId)
	{
		_themeId = themeId;
		MasteryStarsModel.AddOnMasterStarsDataLoadedCallback(Refresh);
	}

	void Refresh()
	{
		int level = MasteryStarsModel.GetLevelForTheme(_themeId);
		int stars = MasteryStarsModel.GetStarsInLevelForTheme(_themeId);
		for (int i = 0; i < _stars.Length; i++)
		{
			_stars[i].SetActive(i < stars);
		}
		if (_levelText != null)
		{
			_levelText.text = MasteryStarsModel.GetLevelName(level);
		}
	}

	void OnDestroy()
	{
		MasteryStarsModel.RemoveOnMasterStarsDataLoadedCallback(Refresh);
	}
}
