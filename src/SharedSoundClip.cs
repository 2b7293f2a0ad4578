/*
 * Reference-counts one shared sound effect. The first Play starts it and keeps its AudioSource
 * until the clip ends, and the sound is faded out once Stop brings the count to zero or is forced.
 */
using System;

using UnityEngine;

[Serializable]
public class SharedSoundClip
{
	public	FCSoundClip		_sound;

	AudioSource			_src;
	int					_referenceCount;

	public void Play ()
	{
		if (_referenceCount == 0)
		{
			AudioPlayer.instance.PlaySoundEffect (_sound, 0f, 1f, (AudioSource src) =>
			{
				_src = src;
			},
			(AudioSource src) =>
			{
				_src = null;
			});
		}

		_referenceCount++;
	}

	public void Stop (bool force = false)
	{
		_referenceCount--;
		if (force)
			_referenceCount = 0;

		if (_referenceCount <= 0 && _src != null)
		{
			AudioPlayer.instance.FadeAudioSource (_src, 0.5f, 0f, 0f, false, true, true);
			_src = null;
		}
	}
}
