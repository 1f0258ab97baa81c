// Stand-in for the Unity engine's 2D rectangle (UnityEngine.Rect).
using System;
using System.Globalization;

namespace UnityEngine
{
    [Serializable]
    public struct Rect : IEquatable<Rect>
    {
        private float _xMin;
        private float _yMin;
        private float _width;
        private float _height;

        public Rect(float x, float y, float width, float height) { _xMin = x; _yMin = y; _width = width; _height = height; }

        public float x { get => _xMin; set => _xMin = value; }
        public float y { get => _yMin; set => _yMin = value; }
        public float width { get => _width; set => _width = value; }
        public float height { get => _height; set => _height = value; }

        public Vector2 size { get => new Vector2(_width, _height); set { _width = value.x; _height = value.y; } }
        public Vector2 min => new Vector2(xMin, yMin);
        public Vector2 max => new Vector2(xMax, yMax);

        public float xMin { get => _xMin; set { float old = xMax; _xMin = value; _width = old - _xMin; } }
        public float yMin { get => _yMin; set { float old = yMax; _yMin = value; _height = old - _yMin; } }
        public float xMax { get => _xMin + _width; set => _width = value - _xMin; }
        public float yMax { get => _yMin + _height; set => _height = value - _yMin; }

        public static bool operator ==(Rect a, Rect b) => a.x == b.x && a.y == b.y && a.width == b.width && a.height == b.height;
        public static bool operator !=(Rect a, Rect b) => !(a == b);
        public bool Equals(Rect other) => this == other;
        public override bool Equals(object other) => other is Rect r && this == r;
        public override int GetHashCode() => x.GetHashCode() ^ (width.GetHashCode() << 2) ^ (y.GetHashCode() >> 2) ^ (height.GetHashCode() >> 1);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", x, y, width, height);
    }
}
