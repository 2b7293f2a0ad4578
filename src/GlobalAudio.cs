using System;
using UnityEngine;

/// <summary>
/// The game-wide sounds and music, one set per game; GameSettings holds it and AudioPlayer plays
/// from it. The clip holders start empty, as the serializer would give them, so a missing clip
/// reads as a null _audioClip.
/// </summary>
public class GlobalAudio : MonoBehaviour
{
	[Header("Music")]
	public FCMusicClip _lobbyMusic = new FCMusicClip();
	public FCMusicClip _inGameAmbience = new FCMusicClip();
	public FCMusicClip _bonusMusicClip = new FCMusicClip();

	[Header("UI")]
	public FCSoundClip _uiButtonClick = new FCSoundClip();
	public FCSoundClip _windowOpen = new FCSoundClip();
	public FCSoundClip _windowClose = new FCSoundClip();
	public FCSoundClip _themeLockedSound = new FCSoundClip();
	public FCSoundClip _unlockUnlock = new FCSoundClip();

	[Header("Wins")]
	public FCSoundClip _bigWinSound = new FCSoundClip();
	public GenericBigWinSounds.RangedSound[] _rangedWinSounds;
	public GenericBigWinSounds.RangedSound[] _rangedBigWinSounds;
	public GenericBigWinSounds.RangedSound[] _ranged5OAKSounds;

	[Header("Bonus games")]
	public FCSoundClip _defaultToBonusSound = new FCSoundClip();
	public FCSoundClip _bonusEntranceBgm = new FCSoundClip();
	public FCSoundClip _dailyBonusCounter = new FCSoundClip();

	/// <summary>
	/// The sound a kind of prize plays when it is given.
	/// </summary>
	[Serializable]
	public class PrizeSound
	{
		public TreasurePrizeType _type;
		public FCSoundClip _sound = new FCSoundClip();
	}

	[Header("Prizes")]
	public PrizeSound[] _prizeSounds = new PrizeSound[0];

	/// <summary>
	/// The first sound set for the prize's type; null when none is.
	/// </summary>
	public FCSoundClip GetSoundForPrize(TreasurePrizeType prizeType)
	{
		foreach (PrizeSound prizeSound in _prizeSounds)
		{
			if (prizeSound._type == prizeType)
			{
				return prizeSound._sound;
			}
		}
		return null;
	}
}
