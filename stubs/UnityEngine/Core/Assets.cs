// Stand-in for the Unity engine's simple assets (UnityEngine.TextAsset, Sprite, Texture, Texture2D): placeholders that keep their data.
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly string _text;

        public TextAsset() : this("") { }
        public TextAsset(string text) { _text = text ?? ""; }

        public string text => _text;
        public byte[] bytes => Encoding.UTF8.GetBytes(_text);
        public override string ToString() => _text;
    }

    public class Texture : Object
    {
    }

    public class Texture2D : Texture
    {
        public Texture2D() { }
    }

    public sealed class Sprite : Object
    {
        public Sprite() { }
    }
}
