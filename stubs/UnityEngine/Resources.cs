// Stand-in for the Unity engine: Resources. A TextAsset reads the file under the "Resources" folder
// beside the built game (tried with .txt, .json, .bytes, .xml, .csv); art (Sprite, Texture, Material,
// AudioClip, Font) is a blank placeholder; a prefab is an empty placeholder GameObject, outside the
// scene, named after the last path segment, unless the host registered a builder for that path.
// An asset bundle's prefab is made by the builder registered under its asset name (AssetBundle).
// Each path and type loads the same object each time, as Unity's assets do.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly string[] textExtensions = { ".txt", ".json", ".bytes", ".xml", ".csv" };
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
        static readonly Dictionary<string, Func<GameObject>> prefabBuilders = new Dictionary<string, Func<GameObject>>();

        // Host setting: the folder that stands for Resources.
        public static string root = Path.Combine(AppContext.BaseDirectory, "Resources");

        // Host call: the prefab at this path is made by build (with Engine.createPrefab), not left empty.
        // Engine.reset: loaded objects die with the world; prefabs are built again on the next load.
        internal static void forgetLoaded() { loaded.Clear(); }

        public static void registerPrefab(string path, Func<GameObject> build)
        {
            prefabBuilders[normalize(path)] = build;
            // Loaded as any type (GameObject, Transform, a component), it is built again.
            string prefix = normalize(path).ToLowerInvariant() + "|";
            foreach (string k in new List<string>(loaded.Keys))
                if (k.StartsWith(prefix, StringComparison.Ordinal)) loaded.Remove(k);
        }

        static string normalize(string path) { return (path ?? "").Replace('\\', '/').Trim('/'); }
        static string key(string path, Type type) { return path.ToLowerInvariant() + "|" + type.FullName; }

        static string lastSegment(string path)
        {
            int slash = path.LastIndexOf('/');
            return slash < 0 ? path : path.Substring(slash + 1);
        }

        // The file for a path: exact name first, then ignoring case (Unity's asset paths ignore case).
        static string findFile(string path)
        {
            if (path.Length == 0) return null;
            string full = Path.Combine(root, path);
            foreach (string ext in textExtensions)
                if (File.Exists(full + ext)) return full + ext;
            string dir = Path.GetDirectoryName(full);
            string name = Path.GetFileName(full);
            if (!Directory.Exists(dir)) return null;
            foreach (string f in Directory.GetFiles(dir))
            {
                string ext = Path.GetExtension(f);
                if (Array.IndexOf(textExtensions, ext.ToLowerInvariant()) < 0) continue;
                if (string.Equals(Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase)) return f;
            }
            return null;
        }

        static TextAsset readText(string file)
        {
            return new TextAsset(Path.GetFileNameWithoutExtension(file), File.ReadAllBytes(file));
        }

        // A blank object of an asset type, named name (null for a type with no placeholder).
        internal static Object placeholder(Type type, string name)
        {
            if (type == typeof(Object)) type = typeof(GameObject);
            if (typeof(Sprite).IsAssignableFrom(type))
            {
                Texture2D tex = new Texture2D(100, 100);
                tex.name = name;
                Sprite s = Sprite.Create(tex, new Rect(0f, 0f, 100f, 100f), new Vector2(0.5f, 0.5f), 100f);
                s.name = name;
                return s;
            }
            if (type.IsAssignableFrom(typeof(Texture2D))) { Texture2D t = new Texture2D(100, 100); t.name = name; return t; }
            if (type == typeof(Material)) { Material m = new Material(Shader.Find("Sprites/Default")); m.name = name; return m; }
            if (type == typeof(AudioClip)) { AudioClip a = new AudioClip(); a.name = name; return a; }
            if (type == typeof(Font)) return new Font(name);
            if (type == typeof(TextAsset)) return null;
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
                return Engine.createPrefab(name);
            return null;
        }

        // The prefab the host's builder for this path makes; null when none is registered.
        internal static GameObject built(string path)
        {
            Func<GameObject> build;
            return prefabBuilders.TryGetValue(normalize(path), out build) ? build() : null;
        }

        static GameObject prefab(string path)
        {
            return built(path) ?? Engine.createPrefab(lastSegment(path));
        }

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static Object Load(string path, Type systemTypeInstance)
        {
            path = normalize(path);
            Type type = systemTypeInstance ?? typeof(Object);
            string k = key(path, type);
            Object found;
            if (loaded.TryGetValue(k, out found) && found != null) return found;

            found = null;
            if (type == typeof(Object) || type == typeof(TextAsset))
            {
                string file = findFile(path);
                if (file != null) found = readText(file);
            }
            if (found == null && type != typeof(TextAsset))
            {
                if (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
                {
                    GameObject go = prefab(path);
                    found = go;
                    if (typeof(Component).IsAssignableFrom(type))
                        found = go.GetComponent(type) ?? go.AddComponent(type);
                }
                else found = placeholder(type, lastSegment(path));
            }
            if (found != null) loaded[k] = found;
            return found;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            Object[] all = LoadAll(path, typeof(T));
            T[] result = new T[all.Length];
            for (int i = 0; i < all.Length; i++) result[i] = (T)all[i];
            return result;
        }

        public static Object[] LoadAll(string path) { return LoadAll(path, typeof(TextAsset)); }

        // Every text file under the folder (and its subfolders); art has no files here, so none.
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            List<Object> list = new List<Object>();
            if (systemTypeInstance != typeof(TextAsset) && systemTypeInstance != typeof(Object)) return list.ToArray();
            string dir = Path.Combine(root, normalize(path));
            if (!Directory.Exists(dir))
            {
                Object one = Load(path, typeof(TextAsset));
                if (one != null) list.Add(one);
                return list.ToArray();
            }
            string[] files = Directory.GetFiles(dir, "*", SearchOption.AllDirectories);
            Array.Sort(files, StringComparer.Ordinal);
            foreach (string f in files)
                if (Array.IndexOf(textExtensions, Path.GetExtension(f).ToLowerInvariant()) >= 0) list.Add(readText(f));
            return list.ToArray();
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            AsyncOperation op = new AsyncOperation();
            op.finished = true;
            return op;
        }

        public static void UnloadAsset(Object assetToUnload) { }
    }
}
