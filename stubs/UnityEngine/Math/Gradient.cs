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
        private GradientColorKey[] _colorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        private GradientAlphaKey[] _alphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        /// <summary>
        /// Read-only here; Unity's colorKeys and alphaKeys can also be set directly.
        /// </summary>
        public GradientColorKey[] colorKeys => (GradientColorKey[])_colorKeys.Clone();

        public GradientAlphaKey[] alphaKeys => (GradientAlphaKey[])_alphaKeys.Clone();

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            _colorKeys = Sorted(colorKeys, k => k.time);
            _alphaKeys = Sorted(alphaKeys, k => k.time);
        }

        private static T[] Sorted<T>(T[] keys, Func<T, float> timeOf)
        {
            var copy = (T[])(keys ?? new T[0]).Clone();
            Array.Sort(copy, (p, q) => timeOf(p).CompareTo(timeOf(q)));
            return copy;
        }

        // Linear blend between the keys on either side of time; flat beyond the first and last key.
        public Color Evaluate(float time)
        {
            // Unity's fixed gradient mode is absent; keys always blend.
            Color c = Blend(_colorKeys, k => k.time, k => k.color, Color.Lerp, time, Color.white);
            c.a = Blend(_alphaKeys, k => k.time, k => k.alpha, Mathf.Lerp, time, 1f);
            return c;
        }

        private static V Blend<T, V>(T[] keys, Func<T, float> timeOf, Func<T, V> valueOf, Func<V, V, float, V> lerp, float time, V none)
        {
            if (keys.Length == 0) return none;
            int i = 0;
            while (i < keys.Length && timeOf(keys[i]) < time) i++;
            if (i == 0) return valueOf(keys[0]);
            if (i == keys.Length) return valueOf(keys[i - 1]);
            float from = timeOf(keys[i - 1]);
            float span = timeOf(keys[i]) - from;
            return lerp(valueOf(keys[i - 1]), valueOf(keys[i]), span > 0f ? (time - from) / span : 1f);
        }
    }
}
