// Stand-in for the Unity engine's material and property block (UnityEngine.Material, MaterialPropertyBlock): they keep the values set.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        private Dictionary<string, float> _floats = new Dictionary<string, float>();
        private Dictionary<string, Color> _colors = new Dictionary<string, Color>();
        /// <summary>
        /// Starts at 2000 because there is no shader here; in Unity the queue comes from the
        /// material's shader unless it is set.
        /// </summary>
        private int _renderQueue = 2000;

        /// <summary>
        /// Unity has no public constructor without a shader or source material; this one builds an
        /// empty material.
        /// </summary>
        public Material()
        {
        }

        public Material(Material source)
        {
            if (source == null) return;
            name = source.name;
            _floats = new Dictionary<string, float>(source._floats);
            _colors = new Dictionary<string, Color>(source._colors);
            _renderQueue = source._renderQueue;
        }

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }

        public int renderQueue { get => _renderQueue; set => _renderQueue = value; }

        public void SetColor(string name, Color value) => _colors[name] = value;

        // The main colour starts white, as a sprite shader's tint does.
        public Color GetColor(string name)
        {
            if (_colors.TryGetValue(name, out Color c)) return c;
            return name == "_Color" ? Color.white : new Color(0f, 0f, 0f, 0f);
        }
    }

    public sealed class MaterialPropertyBlock
    {
        private Dictionary<string, float> _floats = new Dictionary<string, float>();
        private Dictionary<string, Color> _colors = new Dictionary<string, Color>();

        public void SetColor(string name, Color value) => _colors[name] = value;

        public Color GetColor(string name) => _colors.TryGetValue(name, out Color c) ? c : new Color(0f, 0f, 0f, 0f);

        internal void CopyFrom(MaterialPropertyBlock other)
        {
            _floats.Clear();
            _colors.Clear();
            if (other == null) return;
            foreach (KeyValuePair<string, float> e in other._floats) _floats[e.Key] = e.Value;
            foreach (KeyValuePair<string, Color> e in other._colors) _colors[e.Key] = e.Value;
        }
    }
}
