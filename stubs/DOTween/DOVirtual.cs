// Stand-in for DOTween's DOVirtual (DOTween is not part of this project).
namespace DG.Tweening
{
    public static class DOVirtual
    {
        /// <summary>Calls back after the delay; ignoreTimeScale counts unscaled time.</summary>
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
        {
            Sequence sequence = DOTween.Sequence();
            sequence.DoInsertCallback(delay < 0f ? 0f : delay, callback);
            sequence.isIndependentUpdate = ignoreTimeScale;
            return sequence;
        }
    }
}
