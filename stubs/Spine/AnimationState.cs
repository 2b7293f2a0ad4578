// Stand-in for the Spine runtime's Spine.AnimationState (Spine is not part of this project).
using System;
using System.Collections.Generic;

namespace Spine
{
    public delegate void EventDelegate(AnimationState state, int trackIndex, Event e);

    public delegate void CompleteDelegate(AnimationState state, int trackIndex, int loopCount);

    /// <summary>
    /// Plays animations on numbered tracks over time. Update(seconds) moves each track on: an
    /// animation's events fire as their times are passed, Complete fires each time the animation
    /// reaches its end (with the number of times so far), a queued entry takes over once its delay
    /// after the start of the one before has passed, and a non-looping entry with nothing queued
    /// leaves the track empty once it has ended. Animation lengths and events come from the
    /// SkeletonDataAsset table (1 second and an event at the end, named after the animation, unless
    /// the table says otherwise).
    /// </summary>
    public class AnimationState
    {
        readonly Func<string, Animation> findAnimation;
        readonly List<TrackEntry> tracks = new List<TrackEntry>();

        public event EventDelegate Event;

        public event CompleteDelegate Complete;

        internal AnimationState(Func<string, Animation> findAnimation)
        {
            this.findAnimation = findAnimation;
        }

        /// <summary>The entry playing on the track, or null when the track is empty.</summary>
        public TrackEntry GetCurrent(int trackIndex)
        {
            return trackIndex < tracks.Count ? tracks[trackIndex] : null;
        }

        /// <summary>Plays the animation on the track now, dropping what played and was queued there.</summary>
        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            TrackEntry entry = new TrackEntry(findAnimation(animationName), loop);
            SetCurrent(trackIndex, entry);
            return entry;
        }

        /// <summary>
        /// Queues the animation after the last one on the track, starting delay seconds after that one
        /// starts; a delay of 0 or less counts from that one's end instead (0: right at its end). On an
        /// empty track it becomes the track's entry at once and plays after the delay.
        /// </summary>
        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
        {
            TrackEntry entry = new TrackEntry(findAnimation(animationName), loop);
            TrackEntry last = GetCurrent(trackIndex);
            if (last == null)
            {
                entry.wait = Math.Max(0f, delay);
                SetCurrent(trackIndex, entry);
                return entry;
            }
            while (last.next != null)
            {
                last = last.next;
            }
            last.next = entry;
            entry.delay = delay <= 0f ? Math.Max(0f, last.animation.duration + delay) : delay;
            return entry;
        }

        /// <summary>Empties every track.</summary>
        public void ClearTracks()
        {
            tracks.Clear();
        }

        /// <summary>Moves every track on by delta seconds, raising the events passed on the way.</summary>
        public void Update(float delta)
        {
            for (int i = 0; i < tracks.Count; i++)
            {
                UpdateTrack(i, delta);
            }
        }

        void SetCurrent(int trackIndex, TrackEntry entry)
        {
            while (tracks.Count <= trackIndex)
            {
                tracks.Add(null);
            }
            tracks[trackIndex] = entry;
        }

        void UpdateTrack(int trackIndex, float delta)
        {
            TrackEntry entry = tracks[trackIndex];
            if (entry != null && entry.wait > 0f)
            {
                entry.wait -= delta;
                if (entry.wait > 0f)
                {
                    return;
                }
                delta = -entry.wait;
                entry.wait = 0f;
            }
            while (entry != null)
            {
                float from = entry.time;
                float to = from + delta;
                TrackEntry next = entry.next;
                if (next != null && to >= next.delay)
                {
                    // The entry plays up to the moment the queued one takes over, that moment included.
                    float switchAt = Math.Max(from, next.delay);
                    entry.time = switchAt;
                    if (!FireKeys(trackIndex, entry, from, switchAt, true))
                    {
                        return;
                    }
                    delta = to - switchAt;
                    tracks[trackIndex] = next;
                    entry = next;
                    continue;
                }

                bool ends = next == null && !entry.loop && to >= entry.animation.duration;
                entry.time = to;
                if (!FireKeys(trackIndex, entry, from, to, ends))
                {
                    return;
                }
                if (ends)
                {
                    tracks[trackIndex] = null;
                }
                return;
            }
        }

        /// <summary>
        /// Raises the events and completions of the entry whose times lie from 'from' up to 'to'
        /// ('to' itself only when inclusive). False when a handler replaced or cleared the entry, so
        /// the rest is not played.
        /// </summary>
        bool FireKeys(int trackIndex, TrackEntry entry, float from, float to, bool inclusive)
        {
            Animation animation = entry.animation;
            float duration = animation.duration;

            if (duration <= 0f)
            {
                // A zero-length animation is over as soon as it starts playing.
                if (from > 0f)
                {
                    return true;
                }
                for (int k = 0; k < animation.events.Count; k++)
                {
                    if (!RaiseEvent(trackIndex, entry, animation.events[k]))
                    {
                        return false;
                    }
                }
                return RaiseComplete(trackIndex, entry, 1);
            }

            int firstCycle = (int)Math.Floor(from / duration);
            int lastCycle = entry.loop ? (int)Math.Floor(to / duration) : 0;
            for (int cycle = firstCycle; cycle <= lastCycle; cycle++)
            {
                float cycleStart = cycle * duration;
                for (int k = 0; k < animation.events.Count; k++)
                {
                    float t = cycleStart + animation.events[k].Time;
                    if (Passed(t, from, to, inclusive) && !RaiseEvent(trackIndex, entry, animation.events[k]))
                    {
                        return false;
                    }
                }
                float end = cycleStart + duration;
                if (Passed(end, from, to, inclusive) && !RaiseComplete(trackIndex, entry, cycle + 1))
                {
                    return false;
                }
            }
            return true;
        }

        static bool Passed(float t, float from, float to, bool inclusive)
        {
            return t >= from && (t < to || (inclusive && t <= to));
        }

        bool RaiseEvent(int trackIndex, TrackEntry entry, Event e)
        {
            Event?.Invoke(this, trackIndex, e);
            return GetCurrent(trackIndex) == entry;
        }

        bool RaiseComplete(int trackIndex, TrackEntry entry, int loopCount)
        {
            Complete?.Invoke(this, trackIndex, loopCount);
            return GetCurrent(trackIndex) == entry;
        }
    }
}
