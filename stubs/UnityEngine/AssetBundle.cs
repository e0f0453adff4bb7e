// Stand-in for the Unity engine: AssetBundle. A bundle here is the bytes the resource server sent.
// An asset loads as a placeholder of the requested type, a prefab as the host's builder for its asset
// name makes it (Resources.registerPrefab); a TextAsset is the bundle's text, or, when
// that text is a JSON object of strings, the string under the asset's name (so one bundle can hold
// several texts).
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        readonly byte[] data;
        readonly Dictionary<string, string> texts;
        readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        AssetBundle(byte[] data)
        {
            this.data = data ?? new byte[0];
            texts = parseTexts(text);
        }

        string text
        {
            get
            {
                int skip = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(data, skip, data.Length - skip);
            }
        }

        static Dictionary<string, string> parseTexts(string s)
        {
            string t = s.TrimStart();
            if (!t.StartsWith("{")) return null;
            try
            {
                Dictionary<string, JsonElement> d = JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(t);
                Dictionary<string, string> result = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                foreach (var kv in d)
                {
                    if (kv.Value.ValueKind != JsonValueKind.String) return null;
                    result[kv.Key] = kv.Value.GetString();
                }
                return result;
            }
            catch (JsonException) { return null; }
        }

        public static AssetBundle LoadFromMemory(byte[] binary) { return new AssetBundle(binary); }

        public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary)
        {
            AssetBundleCreateRequest r = new AssetBundleCreateRequest();
            r.assetBundle = LoadFromMemory(binary);
            // The request is already finished when it is returned; in Unity it completes on a
            // later frame.
            r.finished = true;
            return r;
        }

        static string shortName(string name)
        {
            name = (name ?? "").Replace('\\', '/');
            int slash = name.LastIndexOf('/');
            if (slash >= 0) name = name.Substring(slash + 1);
            int dot = name.LastIndexOf('.');
            return dot > 0 ? name.Substring(0, dot) : name;
        }

        public bool Contains(string name) { return texts == null || texts.ContainsKey(shortName(name)); }

        public string[] GetAllAssetNames()
        {
            return texts == null ? new string[0] : new List<string>(texts.Keys).ToArray();
        }

        public Object mainAsset { get { return LoadAsset(name, typeof(TextAsset)); } }

        public Object LoadAsset(string name) { return LoadAsset(name, typeof(Object)); }
        public T LoadAsset<T>(string name) where T : Object { return LoadAsset(name, typeof(T)) as T; }

        public Object LoadAsset(string name, Type type)
        {
            string n = shortName(name);
            // An untyped load gives a text asset here, where Unity returns the named asset as
            // whatever type it is.
            if (type == null || type == typeof(Object)) type = typeof(TextAsset);
            string k = n.ToLowerInvariant() + "|" + type.FullName;
            Object found;
            // A prefab made in a world that Engine.reset ended is made again.
            if (loaded.TryGetValue(k, out found) && (ReferenceEquals(found, null) || found != null)) return found;
            found = null;
            if (type == typeof(TextAsset))
            {
                string s;
                if (texts == null) found = new TextAsset(n, data);
                else if (texts.TryGetValue(n, out s)) found = new TextAsset(n, Encoding.UTF8.GetBytes(s ?? ""));
            }
            else
            {
                if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type)) found = Resources.built(n);
                if (found == null) found = Resources.placeholder(type, n);
                if (found is GameObject && typeof(Component).IsAssignableFrom(type))
                    found = ((GameObject)found).GetComponent(type) ?? ((GameObject)found).AddComponent(type);
            }
            loaded[k] = found;
            return found;
        }

        // Text assets: one per text held (or the whole bundle); other types: none known by name.
        public Object[] LoadAllAssets() { return LoadAllAssets(typeof(Object)); }
        public T[] LoadAllAssets<T>() where T : Object
        {
            Object[] all = LoadAllAssets(typeof(T));
            T[] result = new T[all.Length];
            for (int i = 0; i < all.Length; i++) result[i] = (T)all[i];
            return result;
        }

        public Object[] LoadAllAssets(Type type)
        {
            List<Object> list = new List<Object>();
            if (type != typeof(Object) && type != typeof(TextAsset)) return list.ToArray();
            if (texts == null) list.Add(LoadAsset(name, typeof(TextAsset)));
            else foreach (string n in texts.Keys) list.Add(LoadAsset(n, typeof(TextAsset)));
            return list.ToArray();
        }

        public AssetBundleRequest LoadAssetAsync(string name) { return LoadAssetAsync(name, typeof(Object)); }
        public AssetBundleRequest LoadAssetAsync<T>(string name) { return LoadAssetAsync(name, typeof(T)); }

        public AssetBundleRequest LoadAssetAsync(string name, Type type)
        {
            AssetBundleRequest r = new AssetBundleRequest();
            Object a = LoadAsset(name, type);
            r.asset = a;
            r.allAssets = a == null ? new Object[0] : new[] { a };
            r.finished = true;
            return r;
        }

        public AssetBundleRequest LoadAllAssetsAsync() { return LoadAllAssetsAsync(typeof(Object)); }
        public AssetBundleRequest LoadAllAssetsAsync<T>() { return LoadAllAssetsAsync(typeof(T)); }

        public AssetBundleRequest LoadAllAssetsAsync(Type type)
        {
            AssetBundleRequest r = new AssetBundleRequest();
            r.allAssets = LoadAllAssets(type);
            r.asset = r.allAssets.Length > 0 ? r.allAssets[0] : null;
            r.finished = true;
            return r;
        }

        /// <summary>
        /// The argument is ignored: loaded assets are only forgotten, while Unity with true also
        /// destroys the objects loaded from the bundle.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            loaded.Clear();
            isDestroyed = true;
        }
    }
}
