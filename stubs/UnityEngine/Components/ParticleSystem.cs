// Stand-in for UnityEngine's ParticleSystem (the Unity engine is not part of this project): no particles
// are simulated; a system plays from Play for its start delay plus its duration (forever when looping),
// and is alive while it plays, while paused, or while emitted particles last.
using System;

namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        /// <summary>The main module: duration and looping, written through to the system as in Unity.</summary>
        public struct MainModule
        {
            readonly ParticleSystem m_System;

            internal MainModule(ParticleSystem system)
            {
                m_System = system;
            }

            /// <summary>Seconds one cycle of the system lasts (1 s by default).</summary>
            public float duration
            {
                get { return m_System.m_Duration; }
                set { m_System.m_Duration = Math.Max(0.05f, value); }
            }

            public bool loop
            {
                get { return m_System.m_Loop; }
                set { m_System.m_Loop = value; }
            }
        }

        [SerializeField]
        float m_Duration = 1f;

        [SerializeField]
        bool m_Loop;

        [SerializeField]
        float m_StartDelay;

        [SerializeField]
        bool m_EnableEmission = true;

        [NonSerialized]
        bool m_Playing;

        [NonSerialized]
        bool m_Paused;

        [NonSerialized]
        float m_PlayTime;

        // Time into the run when paused.
        [NonSerialized]
        float m_PausedAt;

        // Particles made by Emit live for one duration from their emission.
        [NonSerialized]
        float m_EmittedUntil = float.NegativeInfinity;

        public MainModule main
        {
            get { return new MainModule(this); }
        }

        /// <summary>Seconds between Play and the start of emission.</summary>
        public float startDelay
        {
            get { return m_StartDelay; }
            set { m_StartDelay = Math.Max(0f, value); }
        }

        public bool enableEmission
        {
            get { return m_EnableEmission; }
            set { m_EnableEmission = value; }
        }

        static float Now
        {
            get { return Time.time; }
        }

        bool RunOver
        {
            get { return !m_Loop && Now - m_PlayTime >= m_StartDelay + m_Duration; }
        }

        /// <summary>True from Play until the delay and duration have passed (not when paused or stopped).</summary>
        public bool isPlaying
        {
            get { return m_Playing && !m_Paused && !RunOver; }
        }

        public void Play()
        {
            Play(true);
        }

        /// <summary>Starts the system (and its child systems); a paused one goes on where it was.</summary>
        public void Play(bool withChildren)
        {
            foreach (ParticleSystem system in Systems(withChildren))
            {
                system.PlaySelf();
            }
        }

        void PlaySelf()
        {
            if (m_Paused)
            {
                m_Paused = false;
                m_PlayTime = Now - m_PausedAt;
                return;
            }
            if (isPlaying)
            {
                return;
            }
            m_Playing = true;
            m_PlayTime = Now;
        }

        public void Stop()
        {
            Stop(true);
        }

        public void Stop(bool withChildren)
        {
            foreach (ParticleSystem system in Systems(withChildren))
            {
                system.m_Playing = false;
                system.m_Paused = false;
            }
        }

        public void Pause()
        {
            Pause(true);
        }

        public void Pause(bool withChildren)
        {
            foreach (ParticleSystem system in Systems(withChildren))
            {
                if (system.isPlaying)
                {
                    system.m_Paused = true;
                    system.m_PausedAt = Now - system.m_PlayTime;
                }
            }
        }

        /// <summary>Removes the particles alive now; a playing system goes on emitting.</summary>
        public void Clear()
        {
            Clear(true);
        }

        public void Clear(bool withChildren)
        {
            foreach (ParticleSystem system in Systems(withChildren))
            {
                system.m_EmittedUntil = float.NegativeInfinity;
            }
        }

        /// <summary>Emits count particles at once; they live for one duration.</summary>
        public void Emit(int count)
        {
            if (count <= 0)
            {
                return;
            }
            m_EmittedUntil = Math.Max(m_EmittedUntil, Now + m_Duration);
        }

        public bool IsAlive()
        {
            return IsAlive(true);
        }

        /// <summary>Playing, paused or with emitted particles left; with children, any child system counts.</summary>
        public bool IsAlive(bool withChildren)
        {
            foreach (ParticleSystem system in Systems(withChildren))
            {
                if (system.SelfAlive)
                {
                    return true;
                }
            }
            return false;
        }

        bool SelfAlive
        {
            get { return isPlaying || (m_Playing && m_Paused) || Now < m_EmittedUntil; }
        }

        ParticleSystem[] Systems(bool withChildren)
        {
            if (!withChildren || gameObject == null)
            {
                return new[] { this };
            }
            return GetComponentsInChildren<ParticleSystem>(true);
        }
    }
}
