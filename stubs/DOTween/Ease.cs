// Stand-in for DOTween's Ease enum (DOTween is not part of this project).
namespace DG.Tweening
{
    /// <summary>The easing curves the game uses; EaseCurves.Evaluate holds their formulas.</summary>
    public enum Ease
    {
        Linear,
        InQuad,
        OutQuad,
        InCubic,
        OutCubic,
        InOutCubic,
        InQuint,
        InCirc,
        OutExpo,
        InBack,
        OutBack
    }
}
