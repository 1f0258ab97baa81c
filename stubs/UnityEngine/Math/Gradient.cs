// Stand-in for the Unity engine's colour gradient (UnityEngine.Gradient and its keys).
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
        private GradientColorKey[] m_ColorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        private GradientAlphaKey[] m_AlphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        public GradientColorKey[] colorKeys
        {
            get => (GradientColorKey[])m_ColorKeys.Clone();
            set => m_ColorKeys = Sorted(value);
        }

        public GradientAlphaKey[] alphaKeys
        {
            get => (GradientAlphaKey[])m_AlphaKeys.Clone();
            set => m_AlphaKeys = Sorted(value);
        }

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            m_ColorKeys = Sorted(colorKeys);
            m_AlphaKeys = Sorted(alphaKeys);
        }

        private static GradientColorKey[] Sorted(GradientColorKey[] keys)
        {
            var copy = (GradientColorKey[])(keys ?? new GradientColorKey[0]).Clone();
            Array.Sort(copy, (p, q) => p.time.CompareTo(q.time));
            return copy;
        }

        private static GradientAlphaKey[] Sorted(GradientAlphaKey[] keys)
        {
            var copy = (GradientAlphaKey[])(keys ?? new GradientAlphaKey[0]).Clone();
            Array.Sort(copy, (p, q) => p.time.CompareTo(q.time));
            return copy;
        }

        // Linear blend between the keys on either side of time; flat beyond the first and last key.
        public Color Evaluate(float time)
        {
            Color c = Color.white;
            if (m_ColorKeys.Length > 0)
            {
                int i = 0;
                while (i < m_ColorKeys.Length && m_ColorKeys[i].time < time) i++;
                if (i == 0) c = m_ColorKeys[0].color;
                else if (i == m_ColorKeys.Length) c = m_ColorKeys[i - 1].color;
                else
                {
                    var p = m_ColorKeys[i - 1]; var q = m_ColorKeys[i];
                    float span = q.time - p.time;
                    c = Color.Lerp(p.color, q.color, span > 0f ? (time - p.time) / span : 1f);
                }
            }
            float alpha = 1f;
            if (m_AlphaKeys.Length > 0)
            {
                int i = 0;
                while (i < m_AlphaKeys.Length && m_AlphaKeys[i].time < time) i++;
                if (i == 0) alpha = m_AlphaKeys[0].alpha;
                else if (i == m_AlphaKeys.Length) alpha = m_AlphaKeys[i - 1].alpha;
                else
                {
                    var p = m_AlphaKeys[i - 1]; var q = m_AlphaKeys[i];
                    float span = q.time - p.time;
                    alpha = Mathf.Lerp(p.alpha, q.alpha, span > 0f ? (time - p.time) / span : 1f);
                }
            }
            c.a = alpha;
            return c;
        }
    }
}
