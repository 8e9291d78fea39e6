// Stand-in for the Unity engine's TextAsset: a text resource with its UTF-8 bytes.
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        byte[] data;

        public TextAsset()
        {
        }

        public TextAsset(string text)
        {
            this.text = text;
        }

        public TextAsset(byte[] bytes)
        {
            this.bytes = bytes;
        }

        public string text
        {
            get { return data == null ? null : Encoding.UTF8.GetString(data); }
            set { data = value == null ? null : Encoding.UTF8.GetBytes(value); }
        }

        /// <summary>
        /// Settable here, whereas Unity's TextAsset.bytes can only be read.
        /// </summary>
        public byte[] bytes
        {
            get { return data; }
            set { data = value; }
        }

        public override string ToString()
        {
            return text;
        }
    }
}
