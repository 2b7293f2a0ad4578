// Stand-in for UnityEngine's Space, CameraClearFlags and SleepTimeout (Unity engine is not part of this
// project): the values the game passes around, with Unity's numbers.
namespace UnityEngine
{
    public enum Space
    {
        World = 0,
        Self = 1,
    }

    public enum CameraClearFlags
    {
        // A new camera's setting.
        Skybox = 1,
        SolidColor = 2,
        Nothing = 4,
    }

    public sealed class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }
}
