/*
 * Chooses and plays win sounds and voice-overs for a slot machine by reacting to events from
 * SlotMachine and BigWinText. Awake resolves which ranged sound tables to use, preferring this
 * machine's arrays and falling back to the global audio tables. When credits are assigned, the
 * spin summary and model flags decide between a big-win, five-of-a-kind, wild or small-win sound.
 * Each table entry is matched against the win divided by the last bet. Started AudioSources are
 * tracked in a shared list so that spin resets, clicks and disabling can fade them out. A
 * coroutine handle keeps at most one big-win voice-over sequence running.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;


public class GenericBigWinSounds : MonoBehaviour
{
	[Serializable]
	public class RangedSound
	{
		public FCSoundClip	_clip;
		/// <summary>
		/// A value of -1 matches any ratio, which lets the last entry of a table act as a
		/// catch-all.
		/// </summary>
		public float		_end = -1f; // has to end at this much of the bet
	}

	public RangedSound[] _machineSpecialSmallWinSounds;
	public RangedSound[] _machineSpecialBigWinSounds;
	public RangedSound[] _machineSpecialRanged5OAKSounds;

	public FCSoundClip[]    _bigWinVos;

	public FCSoundClip             _wildWinSound;
	public FCSoundClip[]           _randomExclamations;

	public FCSoundClip             _freeSpinEndSound;

	/// <summary>
	/// Consumed by one TryPlayRangedSound call and then set back to false, so it suppresses
	/// voice-overs for a single sound only.
	/// </summary>
	public bool						_noVoThisSpin;									// set to true to bypass vo.
	public float					_timeInBigWinToPlaySpecialWinSound = 0.0f;		// if you want to play something special during a big win.


	/// <summary>
	/// Only element 2 is read, by PlayBigWinVoiceOvers, as the number of voice-overs to queue for
	/// any big-win type.
	/// </summary>
	public int[]                _numSoundPerBigWinType;


	public bool	_playSoundOnFreeSpinsAvailable; 	// certain games want to play something on the freespins available win banner
	public bool	_playFiveOfAKindSound; 			// certain games want to play 5 of a kind sound instead of small win sound if the player gets a 5 ofa kind
	public bool _playSoundOnBonusSpin;          // certain games want to play a sound on a bonus spin as well
    public bool _playOnLastFreeSpins;           // certain games want to play at the end of a freespin funfest cycle as well.


    SlotMachine                 _slotMachine;
    BigWinText                  _bigWin;

    AudioSource                 _bigWinMusicSource;
    AudioSource                 _normalWinMusicSource;
    /// <summary>
    /// Sources started by this component that are still playing. The fade paths empty it, and the
    /// end callback in TryPlayRangedSound removes each finished source.
    /// </summary>
    List<AudioSource>           _playingSources = new List<AudioSource> ();

    RangedSound[]               _smallWinSounds;
    RangedSound[]               _bigWinSounds;
    RangedSound[]               _ranged5OAKSounds;
    Coroutine                   _bigWinSpecialSoundsCor;

    /// <summary>
    /// Subscribes in Awake and unsubscribes the same handlers in OnDestroy. SlotMachine.instance
    /// and the BigWinText from Core must therefore exist before this component wakes.
    /// </summary>
    void Awake ()
    {
        _slotMachine = SlotMachine.instance;
		_bigWin = Core.Get<BigWinText> ();

        _slotMachine.OnBeforeDisable        += OnBeforeDisable;
        _slotMachine.OnResetForSpin         += OnResetForSpin;
        _slotMachine.OnBeforeCreditsAssign  += OnBeforeCreditsAssign;
        _slotMachine.OnEndFreeSpins         += OnEndFreeSpins;
        _slotMachine.OnEndMinigame          += OnEndMinigame;

        _bigWin.ShouldPlayBigWinSound   += BigWinShouldPlayBigWinSound;
        _bigWin.OnStopScoreAnimation    += BigWinOnStopScoreAnimation;
        _bigWin.OnUserClicked           += BigWinOnUserClicked;

		// A non-empty machine array replaces the global table outright; the two are never merged.
		if (_machineSpecialBigWinSounds.Length != 0)
		{
			_bigWinSounds = _machineSpecialBigWinSounds;
		}
		else
		{
			_bigWinSounds = AudioPlayer.instance._globalAudio._rangedBigWinSounds;
		}

		if (_machineSpecialSmallWinSounds.Length != 0)
		{
			_smallWinSounds = _machineSpecialSmallWinSounds;
		}
		else
		{
			_smallWinSounds = AudioPlayer.instance._globalAudio._rangedWinSounds;
		}

		// When five-of-a-kind sounds are disabled, _ranged5OAKSounds stays null. Every reader
		// first checks _playFiveOfAKindSound, or short-circuits on it.
		if (_playFiveOfAKindSound)
		{
			if (_machineSpecialRanged5OAKSounds.Length != 0)
			{
				_ranged5OAKSounds = _machineSpecialRanged5OAKSounds;
			}
			else
			{
				_ranged5OAKSounds = AudioPlayer.instance._globalAudio._ranged5OAKSounds;
			}
		}
    }

    void OnDestroy ()
    {
        _slotMachine.OnBeforeDisable        -= OnBeforeDisable;
        _slotMachine.OnResetForSpin         -= OnResetForSpin;
        _slotMachine.OnBeforeCreditsAssign  -= OnBeforeCreditsAssign;
        _slotMachine.OnEndFreeSpins         -= OnEndFreeSpins;
        _slotMachine.OnEndMinigame          -= OnEndMinigame;

        _bigWin.ShouldPlayBigWinSound   -= BigWinShouldPlayBigWinSound;
        _bigWin.OnStopScoreAnimation    -= BigWinOnStopScoreAnimation;
        _bigWin.OnUserClicked           -= BigWinOnUserClicked;
    }

    /// <summary>
    /// Fades out the tracked big-win source, the normal-win source and every source in
    /// _playingSources. The references are cleared so the same sources are not faded twice.
    /// </summary>
    void OnBeforeDisable ()
    {
        if (_bigWinMusicSource != null)
        {
            AudioPlayer.instance.FadeAudioSource (_bigWinMusicSource, 1f, 0f, 0f, false, true, true);
            _bigWinMusicSource = null;
        }
    
        if (_normalWinMusicSource != null)
        {
            AudioPlayer.instance.FadeAudioSource (_normalWinMusicSource, 1f, 0f, 0f, false, true, true);
            _normalWinMusicSource = null;
        }
        
        foreach (AudioSource source in _playingSources)
        {
			AudioPlayer.instance.FadeAudioSource (source, 1f, 0f, 0f, false, true, true);
        }
        _playingSources.Clear ();
    }

    void OnResetForSpin ()
    {
        foreach (AudioSource source in _playingSources)
        {
            AudioPlayer.instance.FadeAudioSource (source, 1f, 0f, 0f, false, true, true);
        }
        _playingSources.Clear ();

        // Stopping the voice-over coroutine here drops any clips still waiting on their delay;
        // clips already started are faded through _playingSources only if they were tracked there.
        if (_bigWinSpecialSoundsCor != null)
        {
            StopCoroutine (_bigWinSpecialSoundsCor);
            _bigWinSpecialSoundsCor = null;
        }
    }

    void OnBeforeCreditsAssign ()
    {
        // Sounds are chosen only for spins that award no free spins. Bonus spins with minigame
        // plays count only when _playSoundOnBonusSpin is set. Nothing plays while
        // _playSoundOnFreeSpinsAvailable is set.
        SpinResultSummary summary = _slotMachine._model._currentSpinResultSummary;

        if (summary._freeSpins == 0)
        {
            if (_playSoundOnBonusSpin || summary._minigamePlays == 0)
            {
                if (!_playSoundOnFreeSpinsAvailable)
                {
                    // The payout returned by TournamentDataManager is the amount that is tested
                    // and passed on as the win for ratio matching.
                    double payout = TournamentDataManager.instance.CheckPointsToCoinsGuam (summary._totalPayout);

                    // only if we got a win!
                    if (payout > 0.0)
                    {
                        // Big-win and five-of-a-kind sounds are skipped while a SlotMachineFlow
                        // exists; such spins fall through to the small-win path.
                        if (_slotMachine._model._gotBigWin && !Core.Exists<SlotMachineFlow>())
                        {
                            TryPlayRangedSound (_bigWinSounds, payout, true);
                        }
                        else
                        {
                            if (_playFiveOfAKindSound && _slotMachine._model._got5OAK && _ranged5OAKSounds.Length > 0 && !Core.Exists<SlotMachineFlow>())
                            {
                                TryPlayRangedSound (_ranged5OAKSounds, payout, false, true);
                            }
                            else
                            {
                                // On a free spin with no free or special spins left, the win sound
                                // is skipped unless _playOnLastFreeSpins is set.
                                if (!_playOnLastFreeSpins && _slotMachine._model._isFreeSpinningOrWonFreeSpins && (_slotMachine._model._numFreeSpins + _slotMachine._model._numSpecialSpins) <= 0)
                                    return;

	                            // The voice-over is held back when a big win is flagged, or when
	                            // the custom big-win skin already shows five of a kind.
	                            bool playVO = true;
								if (_slotMachine._model._gotBigWin)
								{
									playVO = false;
								}
								else if (_slotMachine._model._got5OAK
										&& _bigWin._customBigWinSkin != null
										&& _bigWin._customBigWinSkin._containsFiveOfAKind)
								{
									playVO = false;
								}

                                // A win on a payline holding a Hi_Wild symbol plays the wild sound
                                // instead of a ranged small-win sound.
                                if (!TryPlayWildWinSound (_slotMachine._model._currentPaylineResults))
                                {
                                    TryPlayRangedSound (_smallWinSounds, payout, false, false, playVO);
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    void OnEndFreeSpins (double winAmount)
    {		
		PlayEndFreeSpinsSound(winAmount);
    }

	public void StopAllSounds()
	{
		OnResetForSpin();
	}

	/// <summary>
	/// A valid _freeSpinEndSound takes precedence. Otherwise the total is treated as a big win
	/// against the last bet, so the big-win table and its voice-overs are used.
	/// </summary>
	public void PlayEndFreeSpinsSound(double winAmount)
	{
		if (winAmount > 0.0)
		{
			if (FCSoundClip.IsValid(_freeSpinEndSound))
            {
				AudioPlayer.instance.PlaySoundEffect (_freeSpinEndSound, 0f, 1f, (AudioSource source) => 
	            {
	                _playingSources.Add (source);
	            });
			}
			else
			{
	            TryPlayRangedSound (_bigWinSounds, winAmount, true);
			}
		}
	}

	public void PlayBigWinSound(double winAmount)
	{
		TryPlayRangedSound (_bigWinSounds, winAmount, true);
	}

	public void Play5OAKSound(double winAmount)
	{
		if (_playFiveOfAKindSound)
		{
			TryPlayRangedSound (_ranged5OAKSounds, winAmount, false, true);        // play 5 of a kind sound if we got a 5 of a kind           
		}
	}

    /// <summary>
    /// The prize quantity is used as the win amount, so the big-win entry depends on the prize
    /// relative to the last bet.
    /// </summary>
    void OnEndMinigame (MiniGameBase game, TreasurePrize prize, bool showCongrats)
    {
        if (prize == null || !showCongrats)
            return;

        TryPlayRangedSound (_bigWinSounds, prize._quantity, true);
    }

    /// <summary>
    /// Answers false on every call.
    /// </summary>
    bool BigWinShouldPlayBigWinSound ()
    {
        return false;
    }

    void BigWinOnStopScoreAnimation ()
    {
    }
    
    /// <summary>
    /// A click on the big-win display cuts off tracked sounds and the voice-over sequence, just as
    /// a new spin does.
    /// </summary>
    void BigWinOnUserClicked ()
    {
        OnResetForSpin ();
    }

    /// <summary>
    /// Returns whether any exclamations were configured, not whether a clip actually played.
    /// </summary>
    bool PlaySmallWinVO ()
    {
        if (_randomExclamations != null && _randomExclamations.Length > 0)
        {
            AudioPlayer.instance.PlayRandomSoundEffect (_randomExclamations, 0f, 1f);
			return true;
		}
		return false;
    }

    bool TryPlayRangedSound (RangedSound[] sounds, double winAmount, bool bigWin, bool fiveOfAKind = false, bool playVO = true)
    {
        BigWinText.BigWinType winType = BigWinText.BigWinType.None;
        
        // Example: a win of 250 on a last bet of 50 gives ratio 5. Big wins map this to a win
        // type, and small wins compare it with each entry's _end.
        double ratio = winAmount / SlotMachine.instance._model._lastBetAmount; 
		RangedSound sound;
        if (bigWin)
        {
            sound = GetBigWinSound (sounds, ratio, out winType);
        }
        else
        {
            sound = GetRangedSound (sounds, winAmount);
        }

        if (!_noVoThisSpin)
        {
            if (bigWin && _bigWinVos != null && _bigWinVos.Length > 0)
            {
                // An earlier one still running is stopped first, so it cannot clear the new handle
                // when it ends.
                if (_bigWinSpecialSoundsCor != null)
                {
                    StopCoroutine (_bigWinSpecialSoundsCor);
                }
                _bigWinSpecialSoundsCor = StartCoroutine (PlayBigWinVoiceOvers (winType));
            }
            else if (!bigWin && _randomExclamations != null && _randomExclamations.Length > 0 && playVO)
            {
                // A small-win exclamation plays only for five-of-a-kind or when the ratio exceeds
                // the reel spin list's _randomExclamationAmount.
                if (fiveOfAKind || ratio > ReelSpinManager.instance._reelSpinList._randomExclamationAmount)
                {
                    PlaySmallWinVO ();
                }
            }
        }

        _noVoThisSpin = false;

        // Sound!
		if (sound != null)
        {
			// BigWinText is told the clip length only when sounds are enabled in the persisted
			// settings.
			if (DataPersister.instance._data.sounds && sound._clip._audioClip != null)
			{
				_bigWin.NotifyBigWinSoundStarted (sound._clip._audioClip.length);
			}

            if (sound._clip._audioClip != null)
            {
                AudioPlayer.instance.PlaySoundEffect (sound._clip, 0f, 1f,
                    (AudioSource source) => // start
                    {
                        _playingSources.Add (source);

                        // While the clip plays, coin hit volume drops to 0.4, and the free-spins
                        // banner is delayed by the clip's full length. The end callback restores
                        // volume 1 and clears the references.
                        _normalWinMusicSource = source;
                        SpewManager.instance._coinHitVolume = 0.4f;

                        SlotMachine.instance._freeSpinsBannerShowDelay = source.clip.length;
                    }, (AudioSource source) => // end 
                    {
                        _bigWin.NotifyBigWinSoundFinished ();
                        SpewManager.instance._coinHitVolume = 1f;

                        _normalWinMusicSource = null;

                        _playingSources.Remove (source);
                    });
            }
            else
            {
                ZENLANIX.Debug.LogError ("Sound is null");
            }

			// Returns true whenever an entry was found, even if its clip was missing and only an
			// error was logged.
			return true;
		}
		else
		{
			return false;
		}
    }

    /// <summary>
    /// Scans each payline's original symbols and stops at the first Hi_Wild, so at most one wild
    /// sound plays per call. Returns false when _wildWinSound is not valid.
    /// </summary>
    bool TryPlayWildWinSound (List<PaylineResult> paylines)
    {
        bool playedSound = false;
		if (FCSoundClip.IsValid(_wildWinSound))
        {
			for (int i = 0, iMax = paylines.Count; i < iMax; i++)
            {
				for (int j = 0, jMax = paylines[i]._processPaylineData._originalSymbols.Length; j < jMax; j++)
                {
					SymbolValue value = paylines[i]._processPaylineData._originalSymbols[j];
                    if (value == SymbolValue.Hi_Wild)
                    {
						AudioPlayer.instance.PlaySoundEffect (_wildWinSound, 0f);
                        playedSound = true;
                        break;
                    }
                }

                if (playedSound)
                    break;
            }
        }

        return playedSound;
    }


    /// <summary>
    /// Returns the first entry whose _end is above the ratio or equals -1. Example: ends of 2, 10
    /// and -1 with ratio 5 give the second entry, and ratio 12 gives the third. Returns null when
    /// no entry matches.
    /// </summary>
    RangedSound GetRangedSound (RangedSound[] sounds, double winAmount)
    {
        // return a random sound every time
        if (GameSettings.instance._soundSettings._smallWinTunesPlayedRandomly)
        {
            return sounds [UnityEngine.Random.Range (0, sounds.Length)];
        }

        double ratio = winAmount / SlotMachine.instance._model._lastBetAmount;
        for (int i = 0, iMax = sounds.Length; i < iMax; i++)
        {
            if (ratio < sounds [i]._end || sounds [i]._end == -1.0f)
            {
                return sounds [i];
            }
        }

        return null;
    }

    RangedSound GetBigWinSound (RangedSound[] sounds, double ratio, out BigWinText.BigWinType winType)
    {
        winType = BigWinText.GetBigWinType ((float)ratio, false);

        // The win type's integer value is used directly as the index into the table. Any type
        // outside the table logs an error and falls back to element 0.
        if ((int)winType >= 0 && (int)winType < sounds.Length)
        {
            return sounds [(int)winType];
        }
        else
        {
            ZENLANIX.Debug.LogError ("GenericBigWinSounds.GetBigWinSound: Something is broken!! Don't have a sound for wintype" + winType.ToString ());
            return sounds [0];
        }
    }


    /// <summary>
    /// Queues _numSoundPerBigWinType[2] voice-overs and plays them in order, waiting
    /// _timeInBigWinToPlaySpecialWinSound seconds after each one. The type argument is not read.
    /// The handle is cleared on normal completion.
    /// </summary>
    IEnumerator PlayBigWinVoiceOvers (BigWinText.BigWinType type)
    {
        List<FCSoundClip> _randomVoiceOvers = new List<FCSoundClip> ();
        
        int voiceOverNum = _numSoundPerBigWinType [2];
        
        for (int i = 0; i < voiceOverNum; i++)
        {
          	int safetyCount = 0;
     	    FCSoundClip vo;

			// try safetyCount times to pick a sound clip that's not in the list already,
			//	if one is in the list already
			do
			{
				// Up to 50 draws are made to avoid a clip already chosen. With fewer distinct
				// clips than requested voice-overs, repeats are added once those attempts run out.
				vo = _bigWinVos [UnityEngine.Random.Range (0, _bigWinVos.Length)];
				safetyCount++;
			} while (_randomVoiceOvers.Contains(vo) && safetyCount < 50);	// add check for max attempts just in case

			_randomVoiceOvers.Add (vo);
        }

		for (int i = 0, n = _randomVoiceOvers.Count; i < n; i++)
        {
			AudioPlayer.instance.PlaySoundEffect (_randomVoiceOvers[i], 0f, 1f);

            yield return new WaitForSeconds (_timeInBigWinToPlaySpecialWinSound);
        }

        _bigWinSpecialSoundsCor = null;
    }
}
