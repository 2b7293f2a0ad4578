/*
 * Holds inspector-assigned voice-over clips for a slot machine, each wrapped with its mixer group
 * and loop flag, and picks random exclamations from them. FCSoundClip and FCMusicClip count as
 * playable only when both the wrapper and its AudioClip are set. The exclamation pool is built
 * lazily on the first request from six of the small-win fields that have audio plus every entry of
 * _extraExclamations. Later requests draw from that pool.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class FCSoundClip
{
	public AudioClip _audioClip;
	public UnityEngine.Audio.AudioMixerGroup _mixer;
	public bool _looping = false;

	/// <summary>
	/// Rejects both a missing wrapper and a wrapper whose clip slot was left empty, so callers can
	/// test one value before playing.
	/// </summary>
	public static bool IsValid(FCSoundClip clip)
	{
		return clip != null && clip._audioClip != null;
	}
}

[System.Serializable]
public class FCMusicClip
{
	public AudioClip _audioClip;
	public UnityEngine.Audio.AudioMixerGroup _mixer;

	/// <summary>
	/// Same rule as FCSoundClip.IsValid: both the wrapper and its clip must be set.
	/// </summary>
	public static bool IsValid(FCMusicClip clip)
	{
		return clip != null && clip._audioClip != null;
	}
}

public class AudioVoPack : MonoBehaviour {
	//Lights
	//These are SFX that probably SHOULDN'T be in the AudioPlayer.	We can drag alternative versions in the inspector!
	public FCSoundClip _lights_VO_bonus;
	public FCSoundClip _lights_VO_onemore;
	public FCSoundClip _lights_VO_chance;
	public FCSoundClip _lights_VO_doublewildchance;
	public FCSoundClip _lights_VO_1_Bonus;
	public FCSoundClip _lights_VO_2_Bonus;
	public FCSoundClip _lights_VO_3_Bonus;
	public FCSoundClip _lights_VO_4_Bonus;
	public FCSoundClip _lights_VO_5_Bonus;
	public FCSoundClip _lights_VO_6_Bonus;
	public FCSoundClip _lights_VO_7_Bonus;
	public FCSoundClip _lights_VO_8_Bonus;
	public FCSoundClip _lights_VO_9_Bonus;
	public FCSoundClip _lights_VO_10_Bonus;
	public FCSoundClip _lights_VO_Retrigger;
	public FCSoundClip _lights_VO_twomore;
	public FCSoundClip _lights_VO_bonus_to_wild;
	public FCSoundClip _lights_VO_five_of_a_kind;
	public FCSoundClip _lights_VO_big_win;
	public FCSoundClip _lights_VO_mega_win;
	public FCSoundClip _lights_VO_epic_win;
	public FCSoundClip _lights_VO_congratulations;
	public FCSoundClip _lights_wild_chance;
	public FCSoundClip _bigWinVOBig;
	public FCSoundClip _bigWinVOMega;
	public FCSoundClip _bigWinVOEpic;
	public FCSoundClip _twoTimes;
	public FCSoundClip _threeTimes;
	public FCSoundClip _fiveTimes;

	//Small Win Voiceovers
	public FCSoundClip _lights_VO_Amazing;
	public FCSoundClip _lights_VO_Awesome;
	public FCSoundClip _lights_VO_Crazy;
	public FCSoundClip _lights_VO_Fabulous;
	public FCSoundClip _lights_VO_GoodLuck;
	public FCSoundClip _lights_VO_ThankYou;
	public FCSoundClip _lights_VO_Wow;
	public FCSoundClip _lights_VO_YouAreAStar;
	public FCSoundClip _lights_VO_YouAreHavingFun;
	public FCSoundClip _lights_VO_YoureAWinner;
	public FCSoundClip _lights_VO_Sweet;

	[Header("Lights Bonus Game Sounds")]

	public FCSoundClip _startVO;
	public FCSoundClip[] _youWonXBonusPrizeVO;
	public FCSoundClip _bonusPrizeSelectionVO;
	public FCSoundClip[] _youWonXBonusSelectionAnd7FreeSpinsVO;
	public FCSoundClip _freeGamesStartVO;
	public FCSoundClip _levelUpVO;
	public FCSoundClip _totalBonusPrizesVO;
	public FCSoundClip[] _selectionsRemainingVO;
	public FCSoundClip _youWon7FreeGames;
	public FCSoundClip _youWon12FreeGames;
	public FCSoundClip _youWon50FreeGames;
	public FCSoundClip _selectADragon;
	public FCSoundClip _tapTheScreen;
	public FCSoundClip _youWonPachinko;
	public FCSoundClip[] _wonCredits;


	public FCSoundClip[] _extraExclamations;
	/// <summary>
	/// Stays null until the first GetRandomExclamation call. After that it is reused for as long as
	/// it has entries.
	/// </summary>
	List<FCSoundClip> _randomExclamations = null;

	/// <summary>
	/// Only Amazing, Awesome, Crazy, Fabulous, Wow and Sweet are candidates here; GoodLuck,
	/// ThankYou and the other small-win fields are not read. A field is added only if its clip is
	/// set. Entries from _extraExclamations are appended as they are, without that clip check.
	/// </summary>
	void CreateRandomExclamationsList()
	{
		_randomExclamations = new List<FCSoundClip>();

		if (_lights_VO_Amazing._audioClip != null)
		{
			_randomExclamations.Add(_lights_VO_Amazing);
		}
		if (_lights_VO_Awesome._audioClip != null)
		{
			_randomExclamations.Add(_lights_VO_Awesome);
		}
		if (_lights_VO_Crazy._audioClip != null)
		{
			_randomExclamations.Add(_lights_VO_Crazy);
		}
		if (_lights_VO_Fabulous._audioClip != null)
		{
			_randomExclamations.Add(_lights_VO_Fabulous);
		}

		if (_lights_VO_Wow._audioClip != null)
		{
			_randomExclamations.Add(_lights_VO_Wow);
		}
		if (_lights_VO_Sweet._audioClip != null)
		{
			_randomExclamations.Add(_lights_VO_Sweet);
		}

		foreach (FCSoundClip sound in _extraExclamations)
		{
			_randomExclamations.Add(sound);
		}

	}

	public FCSoundClip GetRandomExclamation()
	{
		// A pool that came out empty is rebuilt on every call, so clips assigned after the first
		// call are picked up.
		if (_randomExclamations == null || _randomExclamations.Count == 0)
		{
			CreateRandomExclamationsList();
		}

		// The int overload of Random.Range excludes its upper bound, so with 4 entries the index
		// is 0 to 3, each equally likely.
		return _randomExclamations[Random.Range(0, _randomExclamations.Count)];
	}
}
