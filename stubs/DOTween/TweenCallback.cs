// Stand-in for DOTween's TweenCallback, DOGetter and DOSetter delegates (DOTween is not part of this project).
namespace DG.Tweening
{
    public delegate void TweenCallback();
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);
}
