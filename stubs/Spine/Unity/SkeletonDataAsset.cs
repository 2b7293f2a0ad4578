// Stand-in for spine-unity's Spine.Unity.SkeletonDataAsset (Spine is not part of this project): instead
// of Spine's exported skeleton data it holds the length the host gives its animations.
using System;
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonDataAsset : ScriptableObject
    {
        /// <summary>Stand-in control: length in seconds of the skeleton's animations.</summary>
        public float StandInDefaultAnimationLength = 1f;

        /// <summary>
        /// The named animation: it lasts the asset's length (a null asset: one second) and fires one
        /// event at its end, named after it.
        /// </summary>
        internal static Animation FindAnimation(SkeletonDataAsset asset, string animationName)
        {
            float duration = asset != null ? asset.StandInDefaultAnimationLength : 1f;
            Animation animation = new Animation(animationName, Math.Max(0f, duration));
            animation.events.Add(new Event(animation.duration, new EventData(animationName)));
            return animation;
        }
    }
}
