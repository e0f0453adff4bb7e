// Stand-in for the Unity engine: Shader (a name; property names map to stable ids).
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

        Shader() { }

        /// <summary>
        /// Any name gives a shader, made on first request and shared after; Unity returns null for
        /// a shader it does not have.
        /// </summary>
        public static Shader Find(string name)
        {
            Shader s;
            if (!shaders.TryGetValue(name ?? "", out s))
            {
                s = new Shader();
                s.name = name ?? "";
                shaders[s.name] = s;
            }
            return s;
        }

        public static int PropertyToID(string name)
        {
            lock (ids)
            {
                int id;
                if (!ids.TryGetValue(name, out id)) { id = ids.Count + 1; ids[name] = id; }
                return id;
            }
        }

        internal static string nameOf(int id)
        {
            lock (ids)
                foreach (var kv in ids) if (kv.Value == id) return kv.Key;
            return "#" + id;
        }
    }
}
