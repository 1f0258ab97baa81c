// Stand-in for the Unity engine's 2D rectangle (UnityEngine.Rect).
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Rect
    {
        private float _x;
        private float _y;
        private float _width;
        private float _height;

        public Rect(float x, float y, float width, float height) { _x = x; _y = y; _width = width; _height = height; }

        /// <summary>
        /// Settable in Unity's Rect; read-only here.
        /// </summary>
        public float width => _width;
        public float height => _height;
        public float xMin => _x;
        public float yMin => _y;
        public float xMax => _x + _width;
        public float yMax => _y + _height;
        public Vector2 min => new Vector2(xMin, yMin);
        public Vector2 max => new Vector2(xMax, yMax);
    }
}
