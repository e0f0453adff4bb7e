// Stand-in for the Unity engine: Material. Keeps the properties set on it by name.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        internal readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        internal readonly Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();
        internal readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();

        public Shader shader;
        public int renderQueue = -1;

        public Material(Shader shader) { this.shader = shader; if (shader != null) name = shader.name; }

        public Material(Material source)
        {
            if (source == null) return;
            name = source.name;
            shader = source.shader;
            renderQueue = source.renderQueue;
            foreach (var kv in source.floats) floats[kv.Key] = kv.Value;
            foreach (var kv in source.vectors) vectors[kv.Key] = kv.Value;
            foreach (var kv in source.textures) textures[kv.Key] = kv.Value;
            foreach (var kv in source.offsets) offsets[kv.Key] = kv.Value;
        }

        internal Material() { }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }

        /// <summary>
        /// True only for names set on this material through its setters or copied from a source;
        /// Unity answers from the properties the shader declares, so a fresh material here has no
        /// properties at all.
        /// </summary>
        public bool HasProperty(string name) { return floats.ContainsKey(name) || vectors.ContainsKey(name) || textures.ContainsKey(name); }
        public bool HasProperty(int nameID) { return HasProperty(Shader.nameOf(nameID)); }

        public void SetFloat(string name, float value) { floats[name] = value; }
        public void SetFloat(int nameID, float value) { SetFloat(Shader.nameOf(nameID), value); }
        public float GetFloat(string name) { float v; return floats.TryGetValue(name, out v) ? v : 0f; }
        public float GetFloat(int nameID) { return GetFloat(Shader.nameOf(nameID)); }
        public void SetInt(string name, int value) { SetFloat(name, value); }
        public int GetInt(string name) { return (int)GetFloat(name); }

        public void SetVector(string name, Vector4 value) { vectors[name] = value; }
        public void SetVector(int nameID, Vector4 value) { SetVector(Shader.nameOf(nameID), value); }
        public Vector4 GetVector(string name) { Vector4 v; return vectors.TryGetValue(name, out v) ? v : Vector4.zero; }
        public Vector4 GetVector(int nameID) { return GetVector(Shader.nameOf(nameID)); }

        public void SetColor(string name, Color value) { vectors[name] = value; }
        public void SetColor(int nameID, Color value) { SetColor(Shader.nameOf(nameID), value); }
        public Color GetColor(string name) { Vector4 v; return vectors.TryGetValue(name, out v) ? (Color)v : Color.white; }
        public Color GetColor(int nameID) { return GetColor(Shader.nameOf(nameID)); }

        public void SetTexture(string name, Texture value) { textures[name] = value; }
        public void SetTexture(int nameID, Texture value) { SetTexture(Shader.nameOf(nameID), value); }
        public Texture GetTexture(string name) { Texture t; return textures.TryGetValue(name, out t) ? t : null; }
        public Texture GetTexture(int nameID) { return GetTexture(Shader.nameOf(nameID)); }

        public void SetTextureOffset(string name, Vector2 value) { offsets[name] = value; }
        public Vector2 GetTextureOffset(string name) { Vector2 v; return offsets.TryGetValue(name, out v) ? v : Vector2.zero; }
    }
}
