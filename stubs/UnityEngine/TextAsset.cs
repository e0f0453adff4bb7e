// Stand-in for the Unity engine: TextAsset, a text or binary file loaded as an asset.
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] data;

        public TextAsset() : this("") { }
        public TextAsset(string text) { data = Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(string name, byte[] bytes) { this.name = name; data = bytes ?? new byte[0]; }

        public byte[] bytes { get { return data; } }

        public string text
        {
            get
            {
                // Unity drops a UTF-8 byte order mark.
                int skip = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(data, skip, data.Length - skip);
            }
        }

        public override string ToString() { return text; }
    }
}
