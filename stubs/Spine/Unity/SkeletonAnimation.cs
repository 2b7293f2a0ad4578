// Stand-in for spine-unity's Spine.Unity.SkeletonAnimation (Spine is not part of this project).
using System;
using UnityEngine;

namespace Spine.Unity
{
    /// <summary>
    /// A skeleton that plays animations: on waking it plays AnimationName (if set) on track 0, and
    /// each frame its Update moves the state on by Time.deltaTime times timeScale.
    /// </summary>
    public class SkeletonAnimation : SkeletonRenderer
    {
        [SerializeField]
        string _animationName;

        public bool loop;

        public float timeScale = 1f;

        /// <summary>Made when the component wakes; each copy of the component gets its own.</summary>
        [NonSerialized]
        public AnimationState state;

        /// <summary>
        /// The animation on track 0. Setting a different name once the component is awake plays it
        /// there now (with loop); setting null or empty clears the track.
        /// </summary>
        public string AnimationName
        {
            get
            {
                if (state == null)
                {
                    return _animationName;
                }
                TrackEntry entry = state.GetCurrent(0);
                return entry == null ? null : entry.animation.name;
            }
            set
            {
                if (state == null)
                {
                    _animationName = value;
                    return;
                }
                if (value == AnimationName)
                {
                    return;
                }
                _animationName = value;
                if (string.IsNullOrEmpty(value))
                {
                    state.ClearTracks();
                }
                else
                {
                    state.SetAnimation(0, value, loop);
                }
            }
        }

        protected override void Initialize()
        {
            base.Initialize();
            if (state != null)
            {
                return;
            }
            // The table is looked up when an animation starts, so an asset set after waking is used.
            state = new AnimationState(animationName => SkeletonDataAsset.FindAnimation(skeletonDataAsset, animationName));
            if (!string.IsNullOrEmpty(_animationName))
            {
                state.SetAnimation(0, _animationName, loop);
            }
        }

        void Update()
        {
            if (state == null)
            {
                return;
            }
            state.Update(Time.deltaTime * timeScale);
        }
    }
}
