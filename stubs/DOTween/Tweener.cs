// Stand-in for DOTween's Tweener (DOTween is not part of this project).
namespace DG.Tweening
{
    /// <summary>A tween that moves one value from its start to an end value.</summary>
    public abstract class Tweener : Tween
    {
        internal bool isFrom;

        /// <summary>
        /// Makes the tween play from its end value to the current value: the target jumps to the
        /// end value at once, as From does.
        /// </summary>
        internal abstract void ApplyFrom();
    }
}
