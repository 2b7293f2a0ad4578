// Stand-in for spine-unity's Spine.Unity.SkeletonDataAsset (Spine is not part of this project): instead
// of Spine's exported skeleton data it holds a table the host fills with animation lengths and events.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonDataAsset : ScriptableObject
    {
        /// <summary>Stand-in control: length in seconds of the animations the table does not name.</summary>
        public float StandInDefaultAnimationLength = 1f;

        readonly Dictionary<string, float> standInLengths = new Dictionary<string, float>();
        readonly Dictionary<string, List<KeyValuePair<float, string>>> standInEvents = new Dictionary<string, List<KeyValuePair<float, string>>>();

        /// <summary>Stand-in control: sets the length in seconds of the named animation.</summary>
        public void StandInSetAnimation(string animationName, float duration)
        {
            standInLengths[animationName] = duration;
        }

        /// <summary>
        /// Stand-in control: keys an event with the given name at a time (seconds) in the named
        /// animation. An animation with no events keyed fires one event at its end, named after it.
        /// </summary>
        public void StandInAddEvent(string animationName, string eventName, float time)
        {
            if (!standInEvents.TryGetValue(animationName, out List<KeyValuePair<float, string>> list))
            {
                list = new List<KeyValuePair<float, string>>();
                standInEvents[animationName] = list;
            }
            list.Add(new KeyValuePair<float, string>(time, eventName));
        }

        /// <summary>Builds the named animation from the table; a null asset gives the defaults.</summary>
        internal static Animation FindAnimation(SkeletonDataAsset asset, string animationName)
        {
            float duration = 1f;
            List<KeyValuePair<float, string>> keys = null;
            if (asset != null)
            {
                duration = asset.StandInDefaultAnimationLength;
                if (animationName != null)
                {
                    if (asset.standInLengths.TryGetValue(animationName, out float length))
                    {
                        duration = length;
                    }
                    asset.standInEvents.TryGetValue(animationName, out keys);
                }
            }

            Animation animation = new Animation(animationName, Math.Max(0f, duration));
            if (keys == null || keys.Count == 0)
            {
                animation.events.Add(new Event(animation.duration, new EventData(animationName)));
            }
            else
            {
                foreach (KeyValuePair<float, string> key in keys)
                {
                    animation.events.Add(new Event(key.Key, new EventData(key.Value)));
                }
                animation.events.Sort((a, b) => a.Time.CompareTo(b.Time));
            }
            return animation;
        }
    }
}
