using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the game's sound effects. Its prefab ("AudioPlayer") is loaded in the loading scene, so
/// Awake keeps it across the level load; the global sound set is handed over once the game has
/// loaded.
/// </summary>
public class AudioPlayer : MonoBehaviour
{
	public static AudioPlayer instance;

	/// <summary>
	/// Length in seconds of one play of the classic coin sound.
	/// </summary>
	public const float CLASSIC_COIN_SOUND_LENGTH = 0.1f;

	public enum SoundGroup
	{
		Important,
		Music
	}

	public GlobalAudio _globalAudio;

	/// <summary>
	/// The game's voice-overs, set on the AudioPlayer prefab.
	/// </summary>
	public AudioVoPack _globalVo;

	void Awake()
	{
		instance = this;
		DontDestroyOnLoad(gameObject);
	}

	public void SetGlobalAudio(GlobalAudio globalAudio)
	{
		_globalAudio = globalAudio;
	}

	bool[] _groupDisabled = new bool[Enum.GetValues(typeof(SoundGroup)).Length];

	/// <summary>
	/// The groups follow the player's sound and music settings once the save is loaded, and again
	/// whenever another save replaces it.
	/// </summary>
	IEnumerator Start()
	{
		while (DataPersister.instance == null)
		{
			yield return null;
		}
		DataPersister.instance.AddOnDataLoadedCallback(FollowSettings);
	}

	void FollowSettings(PersistedData data)
	{
		SetGroupEnabled(SoundGroup.Important, data.sounds);
		SetGroupEnabled(SoundGroup.Music, data.music);
	}

	public void SetGroupEnabled(SoundGroup group, bool status)
	{
		_groupDisabled[(int)group] = !status;
		FC.Debug.Log("AudioPlayer.SetGroupEnabled: " + group + (status ? " on" : " off"));
	}

	public bool GetGroupEnabled(SoundGroup group)
	{
		return !_groupDisabled[(int)group];
	}

	/// <summary>
	/// Plays the clip after the delay on a source of its own, for duration (once through when 0);
	/// nothing plays for a missing clip or a disabled group.
	/// </summary>
	public void PlaySoundEffect(FCSoundClip clip, float delay = 0f, float volume = 1f, Action<AudioSource> onStart = null, Action<AudioSource> onEnd = null,
		float startTime = 0f, float pitch = 1f, float fadeInTime = 0f, Transform follow = null, SoundGroup group = SoundGroup.Important, float duration = 0f)
	{
		if (!FCSoundClip.IsValid(clip) || !GetGroupEnabled(group))
		{
			return;
		}
		StartCoroutine(PlaySoundEffectCor(clip, delay, volume, onStart, onEnd, startTime, pitch, follow, duration));
	}

	IEnumerator PlaySoundEffectCor(FCSoundClip clip, float delay, float volume, Action<AudioSource> onStart, Action<AudioSource> onEnd,
		float startTime, float pitch, Transform follow, float duration)
	{
		if (delay > 0f)
		{
			yield return new WaitForSeconds(delay);
		}
		FC.Debug.Log("AudioPlayer.PlaySoundEffect: " + clip._audioClip.name);
		PlaySoundEffectForTime(clip, duration, source =>
		{
			source.volume = volume;
			source.pitch = pitch;
			source.time = startTime;
			if (follow != null)
			{
				source.transform.position = follow.position;
			}
			if (onStart != null)
			{
				onStart(source);
			}
		}, onEnd);
	}

	/// <summary>
	/// Plays the clip on a source of its own for the time given (a looping clip loops until then),
	/// or once through when the time is 0; onStart and onEnd get the source as it starts and stops.
	/// </summary>
	public void PlaySoundEffectForTime(FCSoundClip clip, float time, Action<AudioSource> onStart, Action<AudioSource> onEnd)
	{
		AudioSource source = new GameObject(clip._audioClip.name).AddComponent<AudioSource>();
		source.transform.SetParent(transform, false);
		source.clip = clip._audioClip;
		source.outputAudioMixerGroup = clip._mixer;
		source.loop = clip._looping && time > 0f;
		source.Play();
		if (onStart != null)
		{
			onStart(source);
		}
		StartCoroutine(StopSoundAfter(source, time > 0f ? time : clip._audioClip.length, onEnd));
	}

	IEnumerator StopSoundAfter(AudioSource source, float time, Action<AudioSource> onEnd)
	{
		yield return new WaitForSeconds(time);
		source.Stop();
		if (onEnd != null)
		{
			onEnd(source);
		}
		Destroy(source.gameObject);
	}

	/// <summary>
	/// Plays one of the clips, picked at random.
	/// </summary>
	public void PlayRandomSoundEffect(FCSoundClip[] clips, float delay = 0f, float volume = 1f, Action<AudioSource> onStart = null, Action<AudioSource> onEnd = null)
	{
		if (clips == null || clips.Length == 0)
		{
			return;
		}

		PlaySoundEffect(clips[UnityEngine.Random.Range(0, clips.Length)], delay, volume, onStart, onEnd);
	}

	private readonly Dictionary<AudioSource, Coroutine> _fades = new Dictionary<AudioSource, Coroutine>();

	/// <summary>
	/// Fades the source's volume to volume over time after the delay (from silence when fadeIn), on
	/// the unscaled clock when unscaledTime. With stopAtEnd a fade that ends silent stops the
	/// source. A new fade of the source replaces a running one.
	/// </summary>
	public void FadeAudioSource(AudioSource source, float time, float volume, float delay, bool fadeIn, bool stopAtEnd, bool unscaledTime)
	{
		if (source == null)
		{
			return;
		}

		Coroutine running;
		if (_fades.TryGetValue(source, out running))
		{
			StopCoroutine(running);
		}
		_fades[source] = StartCoroutine(FadeCor(source, time, volume, delay, fadeIn, stopAtEnd, unscaledTime));
	}

	IEnumerator FadeCor(AudioSource source, float time, float volume, float delay, bool fadeIn, bool stopAtEnd, bool unscaledTime)
	{
		float elapsed = -delay;
		float from = fadeIn ? 0f : source.volume;
		while (elapsed < time && source != null)
		{
			if (elapsed >= 0f)
			{
				source.volume = Mathf.Lerp(from, volume, elapsed / time);
			}
			yield return null;
			elapsed += unscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;
		}

		_fades.Remove(source);
		if (source != null)
		{
			source.volume = volume;
			if (stopAtEnd && volume <= 0f)
			{
				source.Stop();
			}
		}
	}

	/// <summary>
	/// Cutoff of the filter that muffles the music under a reward screen.
	/// </summary>
	public const float MUSIC_LOW_PASS_CUTOFF = 1000f;

	/// <summary>
	/// Muffles the music (a low-pass filter on its source) while a reward screen is up.
	/// </summary>
	public void FadeMusicWithLowPassFiler()
	{
		if (MusicController.instance == null)
		{
			return;
		}

		AudioLowPassFilter filter = MusicController.instance._source.GetOrAddComponent<AudioLowPassFilter>();
		filter.cutoffFrequency = MUSIC_LOW_PASS_CUTOFF;
		filter.enabled = true;
	}

	public void RemoveMusicLowPassFilter()
	{
		AudioLowPassFilter filter = MusicController.instance != null ? MusicController.instance._source.GetComponent<AudioLowPassFilter>() : null;
		if (filter != null)
		{
			filter.enabled = false;
		}
	}

	/// <summary>
	/// The coins' counting sound, after the delay, for the duration.
	/// </summary>
	public void PlayLobbyCoinLoop(float duration, float delay)
	{
		StartCoroutine(PlayLobbyCoinLoopCor(duration, delay));
	}

	IEnumerator PlayLobbyCoinLoopCor(float duration, float delay)
	{
		yield return new WaitForSeconds(delay);
		SpewManager.instance.LoopCoinAudio(duration);
	}
}
