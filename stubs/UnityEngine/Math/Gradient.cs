// Stand-in for UnityEngine's Gradient, GradientColorKey and GradientAlphaKey (Unity engine is not part of
// this project): colour and alpha keys blended linearly, as Unity's default blend mode does.
namespace UnityEngine
{
    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color col, float time)
        {
            color = col;
            this.time = time;
        }
    }

    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time)
        {
            this.alpha = alpha;
            this.time = time;
        }
    }

    [System.Serializable]
    public class Gradient
    {
        // A new gradient is plain white, as in Unity.
        GradientColorKey[] m_ColorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        GradientAlphaKey[] m_AlphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        /// <summary>Replaces the keys (the way the host sets up what Unity would load from the scene).</summary>
        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            m_ColorKeys = (GradientColorKey[])colorKeys.Clone();
            m_AlphaKeys = (GradientAlphaKey[])alphaKeys.Clone();
            System.Array.Sort(m_ColorKeys, (p, q) => p.time.CompareTo(q.time));
            System.Array.Sort(m_AlphaKeys, (p, q) => p.time.CompareTo(q.time));
        }

        /// <summary>The colour at time (0..1): RGB from the colour keys, alpha from the alpha keys.</summary>
        public Color Evaluate(float time)
        {
            Color c = EvaluateColor(time);
            c.a = EvaluateAlpha(time);
            return c;
        }

        Color EvaluateColor(float time)
        {
            int n = m_ColorKeys.Length;
            if (n == 0) return Color.white;
            if (time <= m_ColorKeys[0].time) return m_ColorKeys[0].color;
            if (time >= m_ColorKeys[n - 1].time) return m_ColorKeys[n - 1].color;
            int i = 1;
            while (m_ColorKeys[i].time < time) i++;
            GradientColorKey k0 = m_ColorKeys[i - 1];
            GradientColorKey k1 = m_ColorKeys[i];
            float span = k1.time - k0.time;
            float t = span > 0f ? (time - k0.time) / span : 1f;
            return Color.Lerp(k0.color, k1.color, t);
        }

        float EvaluateAlpha(float time)
        {
            int n = m_AlphaKeys.Length;
            if (n == 0) return 1f;
            if (time <= m_AlphaKeys[0].time) return m_AlphaKeys[0].alpha;
            if (time >= m_AlphaKeys[n - 1].time) return m_AlphaKeys[n - 1].alpha;
            int i = 1;
            while (m_AlphaKeys[i].time < time) i++;
            GradientAlphaKey k0 = m_AlphaKeys[i - 1];
            GradientAlphaKey k1 = m_AlphaKeys[i];
            float span = k1.time - k0.time;
            float t = span > 0f ? (time - k0.time) / span : 1f;
            return k0.alpha + (k1.alpha - k0.alpha) * t;
        }
    }
}
