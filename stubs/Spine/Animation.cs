// Stand-in for the Spine runtime's Spine.Animation (Spine is not part of this project).
using System.Collections.Generic;

namespace Spine
{
    /// <summary>
    /// A named animation with its length in seconds and the events it fires, as the host's
    /// SkeletonDataAsset table gives them (no Spine skeleton files are read).
    /// </summary>
    public class Animation
    {
        public string name;

        internal float duration;

        /// <summary>Seconds the animation lasts.</summary>
        public float Duration { get { return duration; } }

        // Ordered by time.
        internal readonly List<Event> events = new List<Event>();

        internal Animation(string name, float duration)
        {
            this.name = name;
            this.duration = duration;
        }
    }
}
