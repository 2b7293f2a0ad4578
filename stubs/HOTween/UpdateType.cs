// Stand-in for HOTween's UpdateType enum (HOTween is not part of this project).
namespace Holoville.HOTween
{
    public enum UpdateType
    {
        /// <summary>Tweens advance in Update by Time.deltaTime.</summary>
        Update
    }
}
