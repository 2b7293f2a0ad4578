// Stand-in for the Spine runtime's Spine.TrackEntry (Spine is not part of this project).
namespace Spine
{
    /// <summary>One animation playing, or queued to play, on a track of an AnimationState.</summary>
    public class TrackEntry
    {
        public Animation animation;

        internal bool loop;
        // Seconds after the previous entry on the track starts at which this one replaces it.
        internal float delay;
        // Seconds this entry, added to an empty track with a delay, still waits before it plays.
        internal float wait;
        // Seconds this entry has played.
        internal float time;

        /// <summary>Seconds this entry has played; 0 starts it again.</summary>
        public float TrackTime { get { return time; } set { time = value; } }
        internal TrackEntry next;

        internal TrackEntry(Animation animation, bool loop)
        {
            this.animation = animation;
            this.loop = loop;
        }
    }
}
