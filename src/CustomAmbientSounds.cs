/*
 * Plays configured ambient sound sets over and over at random intervals and keeps their volume in
 * line with the music setting. Awake gives each entry a first wait. Update plays any entry whose
 * wait has run out, and a new wait is then drawn from the normal or the free-spin range. Sources
 * handed back by AudioPlayer are tracked so that music fades and changes to the music option reach
 * them. The end callback removes each source from the list.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class CustomAmbientSounds : MonoBehaviour
{
    [Serializable]
    public class SoundEntry
    {
        public FCSoundClip[] _sound;
        /// <summary>
        /// Minimum and maximum seconds between plays, in x and y; the free-spin range below
        /// replaces it while free spins are running or have been won.
        /// </summary>
        public Vector2 _timeRange;
        public Vector2 _timeRangeFreeSpins;
        /// <summary>
        /// Gives a zero first wait, so the sound plays on the first Update; otherwise the first
        /// wait is drawn from half the normal range, e.g. 10 to 20 gives 5 to 10 seconds.
        /// </summary>
        public bool _playOnAwake;
    }

    private class PlayingSound
    {
        public SoundEntry _sound;
        /// <summary>
        /// A sound is due once _startTime plus _timePlaying is earlier than Time.time.
        /// </summary>
        public float _startTime;
        public float _timePlaying;
    }

    public SoundEntry[] _sounds;

    private List<AudioSource> _audioSources = new List<AudioSource>();
    private List<PlayingSound> _playingSounds = new List<PlayingSound>();

    /// <summary>
    /// Last volume from the music fade event, or 0.001 when music is off; it stays 0 until the
    /// first fade event arrives.
    /// </summary>
    float _musicVolume;
    bool _prevMusicState;

    bool _musicEnabled
    {
        get
        {
            return (DataPersister.instance._data.music == true);
        }
    }

    SlotMachine _slotMachine;

    void Awake()
    {
        _slotMachine = SlotMachine.instance;

        MusicController.instance.OnFadeMusic += OnFadeMusic;
        
        for(int i = 0; i < _sounds.Length; i++)
        {
            SoundEntry sndEntry = _sounds[i];

            _playingSounds.Add(new PlayingSound { 
                _sound = sndEntry,
                _startTime = Time.time,
                _timePlaying = sndEntry._playOnAwake ? 0 : UnityEngine.Random.Range(sndEntry._timeRange.x / 2f, sndEntry._timeRange.y / 2f)
            });
        }

        _prevMusicState = _musicEnabled;
    }

    void OnDestroy()
    {
        MusicController.instance.OnFadeMusic -= OnFadeMusic;
    }

    void Update()
    {
        // When the music option changes, each live source fades to the stored music volume, or to
        // a near-silent 0.001 instead of zero.
        if (_musicEnabled != _prevMusicState)
        {
            _prevMusicState = _musicEnabled;

            foreach(AudioSource src in _audioSources)
            {
                if (src != null)
                {
                    AudioPlayer.instance.FadeAudioSource(src, 0, _musicEnabled ? _musicVolume : 0.001f, 0, false, true, true);
                }
            }
        }

        foreach(PlayingSound snd in _playingSounds)
        {
            if(snd._startTime + snd._timePlaying < Time.time)
            {
                PlaySound(snd);
            }
        }
    }

    void OnFadeMusic(float time, float volume, float delay)
    {
        _musicVolume = _musicEnabled ? volume : 0.001f;
        foreach (AudioSource source in _audioSources)
        {
            if (source != null)
            {
                AudioPlayer.instance.FadeAudioSource(source, time, _musicVolume, delay, false, true, true);
            }
        }
        // Destroyed sources are pruned only after the fade pass has skipped them.
        _audioSources.RemoveAll(
            (AudioSource source) => { return source == null; }
        );
    }

    void PlaySound(PlayingSound snd)
    {
        AudioPlayer.instance.PlayRandomSoundEffect(
            snd._sound._sound,
            0.0f, 1.0f,
            (AudioSource src) => { _audioSources.Add(src); },
            (AudioSource src) =>
            {
                _audioSources.RemoveAll(
                    (AudioSource source) => { return source == src; }
                );
            }
        );

        snd._startTime = Time.time;
        Vector2 time = _slotMachine._model._isFreeSpinningOrWonFreeSpins ? snd._sound._timeRangeFreeSpins : snd._sound._timeRange;
        snd._timePlaying = UnityEngine.Random.Range(time.x, time.y);
    }
}
