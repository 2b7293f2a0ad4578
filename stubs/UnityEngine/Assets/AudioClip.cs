// Stand-in for UnityEngine's AudioClip and UnityEngine.Audio's AudioMixerGroup (Unity engine is not part
// of this project): sound assets that know their length; no sound is played on this machine.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        int m_Samples;
        int m_Frequency;

        AudioClip()
        {
        }

        /// <summary>Seconds: samples (per channel) divided by samples per second.</summary>
        public float length { get { return m_Frequency > 0 ? (float)m_Samples / m_Frequency : 0f; } }

        /// <summary>A clip of lengthSamples samples per channel at frequency samples per second.</summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            AudioClip clip = new AudioClip();
            clip.name = name;
            clip.m_Samples = lengthSamples;
            clip.m_Frequency = frequency;
            return clip;
        }
    }
}

namespace UnityEngine.Audio
{
    /// <summary>A mixer group a sound is routed through.</summary>
    public class AudioMixerGroup : Object
    {
    }
}
