// Stand-in for UnityEngine's AudioLowPassFilter (the Unity engine is not part of this project): no
// audio is rendered; the filter holds its cutoff and whether it is on.
namespace UnityEngine
{
    public class AudioLowPassFilter : Behaviour
    {
        public float cutoffFrequency = 5000f;
    }
}
