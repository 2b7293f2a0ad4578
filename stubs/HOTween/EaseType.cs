// Stand-in for HOTween's EaseType enum (HOTween is not part of this project).
namespace Holoville.HOTween
{
    public enum EaseType
    {
        /// <summary>HOTween's ease until defEaseType is changed.</summary>
        EaseOutExpo,
        EaseInOutCubic
    }
}
