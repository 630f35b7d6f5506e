// Stand-in for UnityEngine.Gradient (+ GradientColorKey, GradientAlphaKey): colour and alpha keys over 0..1, blended linearly.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    [Serializable]
    public class Gradient
    {
        [SerializeField] private GradientColorKey[] m_ColorKeys;
        [SerializeField] private GradientAlphaKey[] m_AlphaKeys;

        /// <summary>A new gradient is opaque white from end to end.</summary>
        public Gradient()
        {
            m_ColorKeys = new[] { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
            m_AlphaKeys = new[] { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };
        }

        /// <summary>Copies of the colour keys, in time order.</summary>
        public GradientColorKey[] colorKeys
        {
            get => (GradientColorKey[])(m_ColorKeys ?? new GradientColorKey[0]).Clone();
            set => SetKeys(value, m_AlphaKeys);
        }

        /// <summary>Copies of the alpha keys, in time order.</summary>
        public GradientAlphaKey[] alphaKeys
        {
            get => (GradientAlphaKey[])(m_AlphaKeys ?? new GradientAlphaKey[0]).Clone();
            set => SetKeys(m_ColorKeys, value);
        }

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            var c = colorKeys == null ? new GradientColorKey[0] : (GradientColorKey[])colorKeys.Clone();
            var a = alphaKeys == null ? new GradientAlphaKey[0] : (GradientAlphaKey[])alphaKeys.Clone();
            Array.Sort(c, (p, q) => p.time.CompareTo(q.time));
            Array.Sort(a, (p, q) => p.time.CompareTo(q.time));
            m_ColorKeys = c;
            m_AlphaKeys = a;
        }

        /// <summary>The colour at 'time': rgb from the colour keys and alpha from the alpha keys, each blended linearly
        /// between its two nearest keys and held at the end keys outside them (white / opaque when there are none).</summary>
        public Color Evaluate(float time)
        {
            Color result = Color.white;
            GradientColorKey[] c = m_ColorKeys;
            if (c != null && c.Length > 0)
            {
                int i = Segment(c.Length, time, j => c[j].time, out float t);
                Color from = c[i].color, to = c[Math.Min(i + 1, c.Length - 1)].color;
                result.r = from.r + (to.r - from.r) * t;
                result.g = from.g + (to.g - from.g) * t;
                result.b = from.b + (to.b - from.b) * t;
            }
            GradientAlphaKey[] a = m_AlphaKeys;
            if (a != null && a.Length > 0)
            {
                int i = Segment(a.Length, time, j => a[j].time, out float t);
                float from = a[i].alpha, to = a[Math.Min(i + 1, a.Length - 1)].alpha;
                result.a = from + (to - from) * t;
            }
            return result;
        }

        /// <summary>Index of the key that starts the span holding 'time', and how far along that span it is (0..1).</summary>
        private static int Segment(int count, float time, Func<int, float> timeOf, out float t)
        {
            t = 0f;
            if (time <= timeOf(0)) return 0;
            if (time >= timeOf(count - 1)) return count - 1;
            int i = 0;
            while (i < count - 2 && time >= timeOf(i + 1)) i++;
            float span = timeOf(i + 1) - timeOf(i);
            t = span > 0f ? (time - timeOf(i)) / span : 1f;
            return i;
        }
    }
}
