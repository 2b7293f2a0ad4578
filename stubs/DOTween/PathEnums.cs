// Stand-in for DOTween's PathType, PathMode and RotateMode enums (DOTween is not part of this project).
namespace DG.Tweening
{
    public enum PathType
    {
        /// <summary>A curved path through the waypoints (Catmull-Rom spline).</summary>
        CatmullRom
    }

    public enum PathMode
    {
        /// <summary>The path moves freely in all three axes.</summary>
        Full3D
    }

    public enum RotateMode
    {
        /// <summary>Each axis turns the short way, never more than 180 degrees.</summary>
        Fast,
        /// <summary>Each axis turns by the full difference of the angles, beyond 360 degrees if asked.</summary>
        FastBeyond360
    }
}
