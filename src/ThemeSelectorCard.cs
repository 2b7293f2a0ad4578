using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A theme's lobby card ("lobbycard-THEME" prefab): its art, the border the tile puts behind it,
/// its tag line and its jackpot counter.
/// </summary>
public class ThemeSelectorCard : MonoBehaviour
{
	/// <summary>
	/// Border prefab the tile puts behind the card; may be null.
	/// </summary>
	public Transform _border;
	/// <summary>
	/// Root of the card's animations, run by a ThemeSelectorCardRotator.
	/// </summary>
	public Transform _animationRoot;
	public FCSymbolMask _mask;
	public Image _lobbyCardSprite;
	public GameObject _nameText;
	public string _tagLine = string.Empty;
	public JackpotCounter _jackpotCounter;
	/// <summary>
	/// Set while the loading screen is showing this card, so the tile does not destroy it.
	/// </summary>
	public bool _inLoadingScreen;

	/// <summary>
	/// Shows the jackpot counter for a progressive tournament, or for a jackpot kept from one (key
	/// and amount), or when showCounterOverride; hides it otherwise. onSet gets the counter when it
	/// is shown. A card without a counter shows none.
	/// </summary>
	public void SetProgressive(UITileNew tile, Tournament tournament, bool showCounterOverride, Action<JackpotCounter> onSet, string key = null, double amount = 0)
	{
		if (_jackpotCounter == null)
		{
			return;
		}

		bool hasJackpot = tournament != null || !string.IsNullOrEmpty(key);
		bool show = hasJackpot || showCounterOverride;
		_jackpotCounter.gameObject.SetActive(show);

		if (!show)
		{
			return;
		}

		if (hasJackpot)
		{
			_jackpotCounter.Set(tournament, key, amount);
		}

		if (onSet != null)
		{
			onSet(_jackpotCounter);
		}
	}
}
