using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Plays the music: one looping track at a time through its AudioSource, muted while the
/// player's music setting is off.
/// </summary>
public class MusicController : MonoBehaviour
{
	public static MusicController instance;

	public AudioSource _source;

	private FCMusicClip _current;
	private Coroutine _startCor;

	void Awake()
	{
		instance = this;

		if (_source == null)
		{
			_source = gameObject.AddComponent<AudioSource>();
		}
	}

	/// <summary>
	/// Plays the track in a loop at volumePercent (100 is full volume), after the delay and
	/// fading in over fadeInTime. The track that is already playing goes on unless
	/// restartIfPlaying.
	/// </summary>
	public void Play(FCMusicClip music, bool restartIfPlaying = false, float delay = 0f, float volumePercent = 100f, float fadeInTime = 0f)
	{
		if (!FCMusicClip.IsValid(music))
		{
			FC.Debug.LogWarning("MusicController.Play: no music clip");
			return;
		}

		if (!restartIfPlaying && _current == music && _source.isPlaying)
		{
			return;
		}

		if (_startCor != null)
		{
			StopCoroutine(_startCor);
			_startCor = null;
		}

		_source.Stop();
		_current = music;
		_source.clip = music._audioClip;
		_source.loop = true;
		_source.mute = !MusicOn();

		FC.Debug.Log("MusicController.Play: " + music._audioClip.name + (_source.mute ? " (music off)" : string.Empty));
		_startCor = StartCoroutine(PlayCor(delay, Mathf.Clamp01(volumePercent / 100f), fadeInTime));
	}

	IEnumerator PlayCor(float delay, float volume, float fadeInTime)
	{
		if (delay > 0f)
		{
			yield return new WaitForSeconds(delay);
		}

		_source.volume = fadeInTime > 0f ? 0f : volume;
		_source.Play();

		// Linear fade in, e.g. 0.25 s to full volume.
		float t = 0f;
		while (t < fadeInTime)
		{
			t += Time.deltaTime;
			_source.volume = volume * Mathf.Clamp01(t / fadeInTime);
			yield return null;
		}

		_source.volume = volume;
		_startCor = null;
	}

	static bool MusicOn()
	{
		var persister = DataPersister.instance;
		return persister == null || persister._data == null || persister._data.music;
	}

	/// <summary>
	/// Plays the open machine's music (its theme has one track: index 0).
	/// </summary>
	public void PlayMusic(int index, bool restart)
	{
		SlotMachineThemeConfig theme = SlotMachine.instance != null ? SlotMachine.instance._themeConfig : null;
		if (theme == null || !FCSoundClip.IsValid(theme._music) || index != 0)
		{
			FC.Debug.LogWarning("MusicController.PlayMusic: no music " + index + " in this machine");
			return;
		}

		Play(new FCMusicClip { _audioClip = theme._music._audioClip, _mixer = theme._music._mixer }, restart);
	}

	/// <summary>
	/// Told the fade's time, target volume and delay, so other sounds can follow the music.
	/// </summary>
	public event Action<float, float, float> OnFadeMusic;

	/// <summary>
	/// Fades the music out to silence, or back in to full volume (muted still while the music
	/// setting is off), over time after the delay; the one track here is index 0.
	/// </summary>
	public void FadeMusic(float time, bool fadeIn, float delay, int index)
	{
		float volume = fadeIn ? 1f : 0f;
		StopFade();
		_source.mute = !MusicOn();
		if (time <= 0f && delay <= 0f)
		{
			_source.volume = volume;
		}
		else
		{
			_fadeCor = StartCoroutine(FadeCor(time, volume, delay));
		}

		if (OnFadeMusic != null)
		{
			OnFadeMusic(time, volume, delay);
		}
	}

	private Coroutine _fadeCor;

	void StopFade()
	{
		if (_fadeCor != null)
		{
			StopCoroutine(_fadeCor);
			_fadeCor = null;
		}
	}

	IEnumerator FadeCor(float time, float volume, float delay)
	{
		yield return new WaitForSeconds(delay);
		float from = _source.volume;
		for (float t = 0f; t < time; t += Time.deltaTime)
		{
			_source.volume = Mathf.Lerp(from, volume, t / time);
			yield return null;
		}
		_source.volume = volume;
		_fadeCor = null;
	}

	/// <summary>
	/// After a pause: the track goes on where it was, muted or not by the music setting.
	/// </summary>
	public void ResumeMusic()
	{
		_source.mute = !MusicOn();
		if (FCMusicClip.IsValid(_current) && !_source.isPlaying && _startCor == null)
		{
			_source.Play();
		}
	}
}
