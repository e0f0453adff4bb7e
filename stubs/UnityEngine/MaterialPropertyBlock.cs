// Stand-in for the Unity engine: MaterialPropertyBlock, per-renderer shader values (kept, not drawn).
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class MaterialPropertyBlock
    {
        internal readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        internal readonly Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();
        internal readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

        public bool isEmpty { get { return floats.Count == 0 && vectors.Count == 0 && textures.Count == 0; } }

        public void Clear() { floats.Clear(); vectors.Clear(); textures.Clear(); }

        public void SetFloat(string name, float value) { floats[name] = value; }
        public float GetFloat(string name) { float v; return floats.TryGetValue(name, out v) ? v : 0f; }
        public void SetVector(string name, Vector4 value) { vectors[name] = value; }
        public Vector4 GetVector(string name) { Vector4 v; return vectors.TryGetValue(name, out v) ? v : Vector4.zero; }
        public void SetColor(string name, Color value) { vectors[name] = value; }
        public Color GetColor(string name) { Vector4 v; return vectors.TryGetValue(name, out v) ? (Color)v : Color.clear; }
        public void SetTexture(string name, Texture value) { textures[name] = value; }
        public Texture GetTexture(string name) { Texture t; return textures.TryGetValue(name, out t) ? t : null; }

        internal void copyFrom(MaterialPropertyBlock other)
        {
            Clear();
            if (other == null) return;
            foreach (var kv in other.floats) floats[kv.Key] = kv.Value;
            foreach (var kv in other.vectors) vectors[kv.Key] = kv.Value;
            foreach (var kv in other.textures) textures[kv.Key] = kv.Value;
        }
    }
}
