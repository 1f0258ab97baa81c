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

        public GradientColorKey[] colorKeys
        {
            get => (GradientColorKey[])_colorKeys.Clone();
            set => _colorKeys = Sorted(value);
        }

        public GradientAlphaKey[] alphaKeys
        {
            get => (GradientAlphaKey[])_alphaKeys.Clone();
            set => _alphaKeys = Sorted(value);
        }

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            _colorKeys = Sorted(colorKeys);
            _alphaKeys = Sorted(alphaKeys);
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
            if (_colorKeys.Length > 0)
            {
                int i = 0;
                while (i < _colorKeys.Length && _colorKeys[i].time < time) i++;
                if (i == 0) c = _colorKeys[0].color;
                else if (i == _colorKeys.Length) c = _colorKeys[i - 1].color;
                else
                {
                    var p = _colorKeys[i - 1]; var q = _colorKeys[i];
                    float span = q.time - p.time;
                    c = Color.Lerp(p.color, q.color, span > 0f ? (time - p.time) / span : 1f);
                }
            }
            float alpha = 1f;
            if (_alphaKeys.Length > 0)
            {
                int i = 0;
                while (i < _alphaKeys.Length && _alphaKeys[i].time < time) i++;
                if (i == 0) alpha = _alphaKeys[0].alpha;
                else if (i == _alphaKeys.Length) alpha = _alphaKeys[i - 1].alpha;
                else
                {
                    var p = _alphaKeys[i - 1]; var q = _alphaKeys[i];
                    float span = q.time - p.time;
                    alpha = Mathf.Lerp(p.alpha, q.alpha, span > 0f ? (time - p.time) / span : 1f);
                }
            }
            c.a = alpha;
            return c;
        }
    }
}
