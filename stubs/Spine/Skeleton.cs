// Stand-in for the Spine runtime's Spine.Skeleton (Spine is not part of this project).
namespace Spine
{
    /// <summary>A skeleton's pose holder; here only its tint alpha, A (1 = opaque).</summary>
    public class Skeleton
    {
        public float A = 1f;
    }
}
