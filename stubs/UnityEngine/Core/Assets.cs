// Stand-in for the Unity engine's simple assets (UnityEngine.TextAsset, Sprite, Texture, Texture2D): placeholders that keep their data.
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly string m_Text;

        public TextAsset() : this("") { }
        public TextAsset(string text) { m_Text = text ?? ""; }

        public string text => m_Text;
        public byte[] bytes => Encoding.UTF8.GetBytes(m_Text);
        public override string ToString() => m_Text;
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
