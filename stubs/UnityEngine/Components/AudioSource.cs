// Stand-in for UnityEngine's AudioSource (the Unity engine is not part of this project): no sound is made;
// a source "plays" its clip for the clip's length divided by its pitch (forever when looping), on the
// unscaled clock as Unity's audio does.
using System;
using UnityEngine.Audio;

namespace UnityEngine
{
    public sealed class AudioSource : Behaviour
    {
        [SerializeField]
        AudioClip m_Clip;

        [SerializeField]
        float m_Volume = 1f;

        [SerializeField]
        float m_Pitch = 1f;

        [SerializeField]
        bool m_Loop;

        [SerializeField]
        bool m_Mute;

        [SerializeField]
        AudioMixerGroup m_OutputAudioMixerGroup;

        // Play state: the running clip's start on the unscaled clock, or its position while paused.
        [NonSerialized]
        bool m_Playing;

        [NonSerialized]
        bool m_Paused;

        [NonSerialized]
        float m_StartTime;

        [NonSerialized]
        float m_PausedPosition;

        // When the last PlayOneShot ends.
        [NonSerialized]
        float m_OneShotEnd = float.NegativeInfinity;

        public AudioClip clip
        {
            get { return m_Clip; }
            set { m_Clip = value; }
        }

        public float volume
        {
            get { return m_Volume; }
            set { m_Volume = Mathf.Clamp(value, 0f, 1f); }
        }

        /// <summary>Playback speed; changing it while playing keeps the current position.</summary>
        public float pitch
        {
            get { return m_Pitch; }
            set
            {
                float position = time;
                m_Pitch = value;
                if (m_Playing && !m_Paused)
                {
                    time = position;
                }
            }
        }

        public bool loop
        {
            get { return m_Loop; }
            set { m_Loop = value; }
        }

        public bool mute
        {
            get { return m_Mute; }
            set { m_Mute = value; }
        }

        public AudioMixerGroup outputAudioMixerGroup
        {
            get { return m_OutputAudioMixerGroup; }
            set { m_OutputAudioMixerGroup = value; }
        }

        static float Now
        {
            get { return Time.unscaledTime; }
        }

        float Speed
        {
            get { return Math.Abs(m_Pitch); }
        }

        /// <summary>Seconds of the clip played since Play.</summary>
        float Elapsed
        {
            get { return (Now - m_StartTime) * Speed; }
        }

        bool ClipRunning
        {
            get
            {
                if (!m_Playing || m_Paused || m_Clip == null)
                {
                    return false;
                }
                return m_Loop || Elapsed < m_Clip.length;
            }
        }

        /// <summary>True while the clip or a one-shot is still sounding and the source is active and enabled.</summary>
        public bool isPlaying
        {
            get
            {
                if (!isActiveAndEnabled)
                {
                    return false;
                }
                return ClipRunning || (!m_Paused && Now < m_OneShotEnd);
            }
        }

        /// <summary>The playback position in seconds within the clip.</summary>
        public float time
        {
            get
            {
                if (m_Clip == null || !m_Playing)
                {
                    return 0f;
                }
                if (m_Paused)
                {
                    return m_PausedPosition;
                }
                float elapsed = Elapsed;
                float length = m_Clip.length;
                if (length <= 0f)
                {
                    return 0f;
                }
                if (m_Loop)
                {
                    return elapsed % length;
                }
                // A clip that has ended is back at the start.
                return elapsed < length ? elapsed : 0f;
            }
            set
            {
                if (m_Paused)
                {
                    m_PausedPosition = value;
                }
                else if (Speed > 0f)
                {
                    m_StartTime = Now - value / Speed;
                }
            }
        }

        /// <summary>Starts the clip from the beginning.</summary>
        public void Play()
        {
            if (m_Clip == null)
            {
                return;
            }
            m_Playing = true;
            m_Paused = false;
            m_StartTime = Now;
        }

        /// <summary>Plays a clip once beside the source's own clip, without changing clip.</summary>
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            if (clip == null)
            {
                return;
            }
            float duration = Speed > 0f ? clip.length / Speed : float.PositiveInfinity;
            m_OneShotEnd = Math.Max(m_OneShotEnd, Now + duration);
        }

        public void Stop()
        {
            m_Playing = false;
            m_Paused = false;
            m_OneShotEnd = float.NegativeInfinity;
        }

        /// <summary>Holds the clip at its position; one-shots are cut.</summary>
        public void Pause()
        {
            if (!ClipRunning)
            {
                m_OneShotEnd = float.NegativeInfinity;
                return;
            }
            m_PausedPosition = time;
            m_Paused = true;
            m_OneShotEnd = float.NegativeInfinity;
        }
    }
}
