// Stand-in for DOTween's LoopType enum (DOTween is not part of this project).
namespace DG.Tweening
{
    public enum LoopType
    {
        /// <summary>Every loop plays from the start value to the end value again.</summary>
        Restart,
        /// <summary>Odd loops play backwards, from the end value to the start value.</summary>
        Yoyo,
        /// <summary>Every loop starts where the previous one ended and moves by the same change.</summary>
        Incremental
    }
}
