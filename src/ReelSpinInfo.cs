/*
 * Holds the timing, movement, effects and sounds for one block of one reel's spin. The main
 * constructor merges a timed block with its underlying block and a movement configuration. Time,
 * distance and quick-stop flags advance as the spin runs. DoQuickStop jumps to the end. PlaySFX
 * chooses and plays landing sounds from the symbols now shown on the reel. OverrideCutTime sets
 * the cut point either from a named table or from a RandomCutInfo shared by every reel that uses
 * the same name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ReelSpinInfo
{
	public float _elapsedTime;

	public float _totalTime;

	public float _sfxTime;

	public float _elapsedDistance;

	/// <summary>
	/// Never assigned here; starts at -1 like _reelPos.
	/// </summary>
	public int _setPos = -1;

	/// <summary>
	/// Stays -1 unless the timed block lists reel positions; the constructor then picks one of them
	/// at random.
	/// </summary>
	public int _reelPos = -1;

	public ReelSpinMovement _movement;

	public List<ReelSpinVFXConfiguration> _vfx;

	public List<ReelSpinSFX> _sfx;

	public ReelSpinMovementConfiguration _config;

	public float _cutTime;

	public bool _cut;

	public bool _started;

	public float _speed;

	public float _checkOutcomeTime;

	public bool _quickStop;

	public bool _postBaseSequence;

	public bool _baseFiller;

	public SymbolValue _perReelReplacement;

	public bool _ignoreTime;

	/// <summary>
	/// Passed to PlaySoundEffectForTime for block and custom landing sounds, but not for voice
	/// cues.
	/// </summary>
	public static Action<AudioSource> AddAudioSource;

	public static Action<AudioSource> RemoveAudioSource;

	/// <summary>
	/// Shared by every instance; it must be assigned before PlaySFX runs, because that method calls
	/// ContainsKey on it without a null check.
	/// </summary>
	public static Dictionary<ReelSpinSFX, List<FCSoundClip>> sfxDict;

	/// <summary>
	/// Builds a bare block that has a duration and no movement.
	/// </summary>
	public ReelSpinInfo(float totalTime)
	{
		this._totalTime = totalTime;
		this._movement = ReelSpinMovement.None;
	}

	public ReelSpinInfo(SingleReelSequence.TimedReelSpinBlock timedBlock, ReelSpinMovementConfiguration config, ReelSpinMovement movement, float timeOverride, float prevBlockTime, int reelId)
	{
		ReelSpinBlock block = timedBlock._block;
		this._movement = movement;
		this._ignoreTime = timedBlock._ignoreTime;
		// SetPrevTime has to run before GetTime, so the timed block can work out its duration
		// relative to the block before it.
		timedBlock.SetPrevTime(prevBlockTime);
		// Timing precedence: the timed block's time if it is positive, otherwise the block's time,
		// and a positive timeOverride replaces both.
		this._totalTime = ((timedBlock._time > 0f) ? timedBlock.GetTime() : block._time);
		if (timeOverride > 0f)
		{
			this._totalTime = timeOverride;
		}
		// Rounds the duration down to a whole number of symbols. With 10 symbols per second, 2.35
		// becomes 2.3. With -10, floor(-23.5) is -24, so the result is 2.4. Rates between -1 and 1
		// are left unrounded.
		if (config._symbolsPerSecond > 1f || config._symbolsPerSecond < -1f)
		{
			this._totalTime = Mathf.Floor(this._totalTime * config._symbolsPerSecond) / config._symbolsPerSecond;
		}
		this._cut = (timedBlock._cut || block._cut);
		this._cutTime = ((timedBlock._cutTime > 0f) ? timedBlock._cutTime : block._cutTime);
		// A non-empty timed-block list is shared by reference; otherwise a fresh list is built
		// from the block's configs, possibly empty.
		if (timedBlock._vfx != null && timedBlock._vfx.Count > 0)
		{
			this._vfx = timedBlock._vfx;
		}
		else
		{
			List<ReelSpinVFXConfiguration> blockVfx = new List<ReelSpinVFXConfiguration>();
			if (block._vfxConfigs != null && block._vfxConfigs.Length > 0)
			{
				blockVfx.AddRange(block._vfxConfigs);
			}
			this._vfx = blockVfx;
		}
		// Block sounds come first, then timed-block sounds. ToList makes a new list, so PlaySFX's
		// rewrites of entries do not change the block arrays.
		this._sfx = block._sfx.ToList<ReelSpinSFX>();
		this._sfx.AddRange(timedBlock._sfx.ToList<ReelSpinSFX>());
		this._config = (timedBlock._block._configOverride ?? config);
		this._speed = this._config.GetSpeed();
		if (timedBlock._reelPos != null && timedBlock._reelPos.Count > 0)
		{
			this._reelPos = timedBlock._reelPos[Brain.instance._rnd._rand.Next(0, timedBlock._reelPos.Count)];
		}
		this._sfxTime = this._totalTime;
		if (this._movement == ReelSpinMovement.Stop)
		{
			// For Stop, speed becomes a random fraction from 0 to 0.99 cycles spread over
			// _timePerCycle.
			this._speed = Brain.instance._rnd._rand.Next(0, 100) / 100f / this._config._timePerCycle;
		}
		this._perReelReplacement = timedBlock._perReelReplacement;
	}

	/// <summary>
	/// False for movements that hold the reel in place or only nudge it, so quick-stop leaves their
	/// distance alone.
	/// </summary>
	public bool DoesPassSymbols()
	{
		return this._movement != ReelSpinMovement.ReverseBounceStop && this._movement != ReelSpinMovement.BounceStop && this._movement != ReelSpinMovement.BreatheUp && this._movement != ReelSpinMovement.Stop && this._movement != ReelSpinMovement.None;
	}

	public void DoQuickStop()
	{
		this._quickStop = true;
		this._elapsedTime = this._totalTime;
		if (this.DoesPassSymbols())
		{
			// Sets the distance to the full run minus the unfilled part of the current symbol.
			// With speed 10, total time 2 and elapsed distance 3.25, this gives 20 - 0.75 = 19.25.
			// When the full run is a whole number, the symbol fraction is kept.
			this._elapsedDistance = Mathf.Abs(this._speed * this._totalTime) - (1f - Mathf.Abs(this._elapsedDistance % 1f));
			if (this._speed < 0f)
			{
				this._elapsedDistance *= -1f;
			}
		}
	}

	public bool ContainsSFX(ReelSpinSFX sfxToCheck)
	{
		if (this._sfx != null && this._sfx.Count > 0)
		{
			for (int i = 0; i < this._sfx.Count; i++)
			{
				if (this._sfx[i] == sfxToCheck)
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// For each sound entry, inspects the reel's visible symbols and can overwrite the entry
	/// permanently with a more specific landing sound. lastLandingSoundTime, shared across calls by
	/// ref, lets at most one landing cue claim each frame. scatterCount accumulates scatter and
	/// bonus counts across reels.
	/// </summary>
	public void PlaySFX(int index, ReelSpinList reelSpinList, ReelSpinSequence currentSequence, ref int[] scatterCount, ref float lastLandingSoundTime)
	{
		int count = this._sfx.Count;
		for (int i = 0; i < count; i++)
		{
			// Stays -1 unless a scatter or bonus match is found; it then picks the clip by count
			// instead of at random.
			int priorScatterCount = -1;
			ReelSymbol[] reelSymbols = null;
			if (this._sfx[i] == ReelSpinSFX.ScatterLand || this._sfx[i] == ReelSpinSFX.CommonLandingSound)
			{
				SymbolValue[] scatterSymbols = new SymbolValue[]
				{
					SymbolValue.Hi_Scatter,
					SymbolValue.Hi_Bonus
				};
				ReelSpinSFX[] scatterSounds = new ReelSpinSFX[]
				{
					ReelSpinSFX.ScatterLand,
					ReelSpinSFX.BonusLand
				};
				// Index j follows scatterSymbols and scatterSounds, so scatterCount needs at least
				// those two entries.
				for (int j = 0; j < scatterCount.Length; j++)
				{
					int matchCount = 0;
					if (reelSymbols == null)
					{
						reelSymbols = ReelManagerView.instance.GetSymbols(index, false);
					}
					for (int k = 0; k < reelSymbols.Length; k++)
					{
						SymbolSpriteData spriteData = reelSymbols[k]._SpriteData;
						// With _useOverride, any symbol from the suspense-override find list also
						// counts toward each scatter type.
						if (spriteData != null && (spriteData._symbolValue == scatterSymbols[j] || (reelSpinList._useOverride && reelSpinList.IsSearchedForSymbolValue(spriteData._symbolValue))))
						{
							matchCount++;
						}
					}
					if (matchCount > 0)
					{
						// When both scatter and bonus symbols are present, the later index wins
						// the rewrite.
						this._sfx[i] = scatterSounds[j];
						priorScatterCount = scatterCount[j];
						// Quick stops do not add to the running count, although the entry is still
						// rewritten.
						if (!this._quickStop)
						{
							scatterCount[j] += matchCount;
						}
						if (lastLandingSoundTime != Time.time)
						{
							FCSoundClip voiceCue = null;
							if (!this._quickStop && matchCount > 0 && index < reelSpinList._oneMoreSoundReelCutoff)
							{
								if (currentSequence._type == ReelSpinSequence.ReelSpinSequenceType.FeatureAnticipate || currentSequence._type == ReelSpinSequence.ReelSpinSequenceType.NormalSpin)
								{
									// Voice cue example: with _scatterWinCount 5 and a count of 3,
									// two more are needed, so VOTwoMore plays. With a win count of
									// 3 and a count of 2, VOOneMore plays. A win count of 3 or
									// less never uses the two-more cue.
									if (SlotMachine.instance._themeConfig._scatterWinCount > 3 && SlotMachine.instance._themeConfig._scatterWinCount - scatterCount[j] == 2)
									{
										if (ReelSpinInfo.sfxDict.ContainsKey(ReelSpinSFX.VOTwoMore))
										{
											List<FCSoundClip> twoMoreClips = ReelSpinInfo.sfxDict[ReelSpinSFX.VOTwoMore];
											if (twoMoreClips != null && twoMoreClips.Count > 0)
											{
												voiceCue = twoMoreClips[0];
											}
										}
									}
									else if (SlotMachine.instance._themeConfig._scatterWinCount - scatterCount[j] == 1 && ReelSpinInfo.sfxDict.ContainsKey(ReelSpinSFX.VOOneMore))
									{
										List<FCSoundClip> oneMoreClips = ReelSpinInfo.sfxDict[ReelSpinSFX.VOOneMore];
										if (oneMoreClips != null && oneMoreClips.Count > 0)
										{
											voiceCue = oneMoreClips[0];
										}
									}
								}
							}
							if (voiceCue != null && voiceCue._audioClip != null)
							{
								AudioPlayer.instance.PlaySoundEffectForTime(voiceCue, 0f, null, null);
							}
							// Stamped even if no voice cue played, so the wild and custom branches
							// below skip this frame.
							lastLandingSoundTime = Time.time;
						}
					}
				}
			}
			if (this._sfx[i] == ReelSpinSFX.WildLand || this._sfx[i] == ReelSpinSFX.CommonLandingSound)
			{
				// Another landing cue already played this frame, so this entry is skipped
				// completely, including the generic playback below.
				if (lastLandingSoundTime == Time.time)
				{
					continue;
				}
				if (reelSymbols == null)
				{
					reelSymbols = ReelManagerView.instance.GetSymbols(index, false);
				}
				for (int l = 0; l < reelSymbols.Length; l++)
				{
					SymbolSpriteData spriteData = reelSymbols[l]._SpriteData;
					if (spriteData != null && spriteData._symbolValue == SymbolValue.Hi_Wild)
					{
						this._sfx[i] = ReelSpinSFX.WildLand;
						lastLandingSoundTime = Time.time;
						break;
					}
				}
			}
			// Each custom entry plays at most once, for its first matching symbol. The entry then
			// stays CommonLandingSound and can still play its generic clip below.
			if (reelSpinList._customLandingSounds != null && reelSpinList._customLandingSounds.Length > 0 && this._sfx[i] == ReelSpinSFX.CommonLandingSound)
			{
				if (lastLandingSoundTime == Time.time)
				{
					continue;
				}
				if (reelSymbols == null)
				{
					reelSymbols = ReelManagerView.instance.GetSymbols(index, false);
				}
				for (int m = 0; m < reelSpinList._customLandingSounds.Length; m++)
				{
					for (int n = 0; n < reelSymbols.Length; n++)
					{
						SymbolSpriteData spriteData = reelSymbols[n]._SpriteData;
						if (spriteData != null)
						{
							if (spriteData._symbolValue == reelSpinList._customLandingSounds[m]._value)
							{
								AudioPlayer.instance.PlaySoundEffectForTime(reelSpinList._customLandingSounds[m]._sound, 0f, ReelSpinInfo.AddAudioSource, ReelSpinInfo.RemoveAudioSource);
								lastLandingSoundTime = Time.time;
								break;
							}
						}
					}
				}
			}
			if (ReelSpinInfo.sfxDict.ContainsKey(this._sfx[i]))
			{
				bool playSound = true;
				// In this mode, scatter landings are silent on quick stop or when the model
				// reports no important scatter on this reel.
				if (GameSettings.instance._isDorbetor && this._sfx[i] == ReelSpinSFX.ScatterLand)
				{
					bool hasImportantScatter = SlotMachine.instance._model.HasImportantLandingSymbol(index, SymbolValue.Hi_Scatter);
					if (this._quickStop || !hasImportantScatter)
					{
						playSound = false;
					}
				}
				if (playSound)
				{
					List<FCSoundClip> clips = ReelSpinInfo.sfxDict[this._sfx[i]];
					if (clips != null)
					{
						if (clips.Count > 0)
						{
							// A scatter entry uses the count from before this reel, capped at the
							// last clip. With 3 clips, a prior count of 1 gives clip 1 and 5 gives
							// clip 2. Other entries pick a random clip.
							int clipIndex = (priorScatterCount == -1) ? UnityEngine.Random.Range(0, clips.Count) : Mathf.Min(priorScatterCount, clips.Count - 1);
							FCSoundClip clip = clips[clipIndex];
							// Looping clips need a positive _sfxTime, because it is passed as the
							// play duration.
							if (clip != null && clip._audioClip != null && (!clip._looping || this._sfxTime > 0f))
							{
								AudioPlayer.instance.PlaySoundEffectForTime(clip, this._sfxTime, ReelSpinInfo.AddAudioSource, ReelSpinInfo.RemoveAudioSource);
							}
						}
					}
				}
			}
			else if (this._sfx[i] == ReelSpinSFX.ThemeLaughingHead && CustomLightsUiSetup.useLaughingHead)
			{
				ZENLANIX.Debug.LogError("NO SFX found for ID: " + this._sfx[i]);
			}
			else if (this._sfx[i] == ReelSpinSFX.ThemeReelAnimation && CustomLightsUiSetup.useReelAnimation)
			{
				ZENLANIX.Debug.LogError("NO SFX found for ID: " + this._sfx[i]);
			}
		}
	}

	/// <summary>
	/// True when the cut point lies past the end of the block.
	/// </summary>
	public bool GetRandomCutTime()
	{
		return this._cutTime > this._totalTime;
	}

	public void OverrideCutTime(string name, int reelId, ReelSpinInfoContainer reelSpinInfos, Dictionary<string, float> cutTimes)
	{
		// A table lookup takes precedence over random cutting. A value beyond _totalTime is reset
		// to 0, and a name missing from the table leaves _cutTime unchanged.
		if (cutTimes != null && cutTimes.Count > 0)
		{
			if (cutTimes.ContainsKey(name))
			{
				this._cutTime = cutTimes[name];
				if (!SlotMachine.instance._simulatorSkipLogs)
				{
					ZENLANIX.Debug.Log(string.Concat(new object[]
					{
						"CutTime.OverrideCutTime1: reel=",
						reelId,
						", cutTime=",
						this._cutTime.ToString("N2")
					}));
				}
				if (this._cutTime > this._totalTime)
				{
					ZENLANIX.Debug.LogError("THIS SHOULD DEFINITELY NEVER HAPPEN");
					this._cutTime = 0f;
					if (!SlotMachine.instance._simulatorSkipLogs)
					{
						ZENLANIX.Debug.Log(string.Concat(new object[]
						{
							"CutTime.OverrideCutTime2: reel=",
							reelId,
							", cutTime=",
							this._cutTime.ToString("N2")
						}));
					}
				}
			}
			else
			{
				ZENLANIX.Debug.LogError("THIS SHOULD ALSO DEFINITELY NEVER HAPPEN");
			}
		}
		else
		{
			// Reels with the same name share one RandomCutInfo, created here on first use; if
			// several share a name, the last match wins. Only the reel whose id equals
			// _masterReelId draws a new cut while cuts remain, and the others reuse its current
			// value.
			RandomCutInfo randomCutInfo = null;
			if (reelSpinInfos._randomCutInfos == null)
			{
				reelSpinInfos._randomCutInfos = new List<RandomCutInfo>();
			}
			for (int i = 0; i < reelSpinInfos._randomCutInfos.Count; i++)
			{
				if (reelSpinInfos._randomCutInfos[i]._name == name)
				{
					randomCutInfo = reelSpinInfos._randomCutInfos[i];
				}
			}
			if (randomCutInfo == null)
			{
				randomCutInfo = new RandomCutInfo(name, this, reelId);
				reelSpinInfos._randomCutInfos.Add(randomCutInfo);
			}
			if (randomCutInfo._masterReelId == reelId && randomCutInfo.HasMoreCuts())
			{
				randomCutInfo.SetRandomCutTime();
			}
			this._cutTime = randomCutInfo.GetCutTime();
			if (!SlotMachine.instance._simulatorSkipLogs)
			{
				ZENLANIX.Debug.Log(string.Concat(new object[]
				{
					"CutTime.OverrideCutTime3: reel=",
					reelId,
					", cutTime=",
					this._cutTime.ToString("N2")
				}));
			}
		}
	}
}
