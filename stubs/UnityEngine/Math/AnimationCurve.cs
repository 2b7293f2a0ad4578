// Stand-in for UnityEngine's AnimationCurve and Keyframe (Unity engine is not part of this project): a
// curve through keys, evaluated with Hermite interpolation by the keys' tangents, clamped outside them.
using System;
using System.Linq;

namespace UnityEngine
{
    public struct Keyframe
    {
        float m_Time;
        float m_Value;
        float m_InTangent;
        float m_OutTangent;

        public Keyframe(float time, float value)
        {
            m_Time = time;
            m_Value = value;
            m_InTangent = 0f;
            m_OutTangent = 0f;
        }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            m_Time = time;
            m_Value = value;
            m_InTangent = inTangent;
            m_OutTangent = outTangent;
        }

        public float time { get { return m_Time; } }
        public float value { get { return m_Value; } }
        public float inTangent { get { return m_InTangent; } }
        public float outTangent { get { return m_OutTangent; } }
    }

    [System.Serializable]
    public class AnimationCurve
    {
        Keyframe[] m_Keys;

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        /// <summary>A copy of the keys, in time order; setting it replaces them.</summary>
        public Keyframe[] keys
        {
            get { return (Keyframe[])m_Keys.Clone(); }
            set
            {
                // Kept in time order; OrderBy is stable, so keys at the same time keep their order.
                m_Keys = (value ?? new Keyframe[0]).OrderBy(k => k.time).ToArray();
            }
        }

        public int length { get { return m_Keys.Length; } }

        /// <summary>A straight line between two keys; their tangents are the line's slope.</summary>
        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            float slope = timeEnd != timeStart ? (valueEnd - valueStart) / (timeEnd - timeStart) : 0f;
            return new AnimationCurve(
                new Keyframe(timeStart, valueStart, 0f, slope),
                new Keyframe(timeEnd, valueEnd, slope, 0f));
        }

        /// <summary>The curve's value at time; before the first key it is the first value, after the last the last.</summary>
        public float Evaluate(float time)
        {
            int n = m_Keys.Length;
            if (n == 0) return 0f;
            if (n == 1 || time <= m_Keys[0].time) return m_Keys[0].value;
            if (time >= m_Keys[n - 1].time) return m_Keys[n - 1].value;

            int i = 1;
            while (m_Keys[i].time < time) i++;
            Keyframe k0 = m_Keys[i - 1];
            Keyframe k1 = m_Keys[i];
            float dt = k1.time - k0.time;
            if (dt <= 0f) return k1.value;
            // An infinite tangent makes a step: the value holds until the next key.
            if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent)) return k0.value;

            float s = (time - k0.time) / dt;
            float s2 = s * s;
            float s3 = s2 * s;
            float h00 = 2f * s3 - 3f * s2 + 1f;
            float h10 = s3 - 2f * s2 + s;
            float h01 = -2f * s3 + 3f * s2;
            float h11 = s3 - s2;
            return h00 * k0.value + h10 * dt * k0.outTangent + h01 * k1.value + h11 * dt * k1.inTangent;
        }
    }
}
