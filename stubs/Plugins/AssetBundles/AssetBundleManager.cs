// Stand-in for the asset bundle manager plug-in (namespace AssetBundles): downloads bundles over HTTP
// from BaseDownloadingURL through the engine stand-in's WWW, keeps a copy of each on disk (under the
// data folder, "AssetBundles/") and the loaded ones in memory.
// The manifest is the bundle named after the platform; its text lists the bundle names, one a line.
// The engine's AssetBundleManifest (namespace UnityEngine), read from that text, is declared here too.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace UnityEngine
{
    /// <summary>The bundle names the server's manifest lists.</summary>
    public class AssetBundleManifest
    {
        readonly string[] names;

        /// <summary>
        /// Built here from the lines of the manifest bundle's text. Unity's manifest is an asset
        /// loaded from that bundle, and it also carries each bundle's hash and dependencies, which
        /// this stub lacks.
        /// </summary>
        internal AssetBundleManifest(string[] names)
        {
            this.names = names;
        }

        public string[] GetAllAssetBundles()
        {
            return (string[])names.Clone();
        }
    }
}

namespace AssetBundles
{
    public static class Utility
    {
        public static string GetPlatformName()
        {
            switch (Application.platform)
            {
                case RuntimePlatform.Android: return "Android";
                case RuntimePlatform.IPhonePlayer: return "iOS";
                // Here any other platform gives its enum name. The plug-in instead maps
                // WindowsPlayer to "Windows" and OSXPlayer to "OSX".
                default: return Application.platform.ToString();
            }
        }
    }

    /// <summary>A load that a coroutine yields on; when it ends, the asset or the error is here.</summary>
    public class AssetBundleLoadAssetOperation : IEnumerator
    {
        readonly IEnumerator routine;
        internal string error;
        internal UnityEngine.Object[] assets = new UnityEngine.Object[0];

        internal AssetBundleLoadAssetOperation(Func<AssetBundleLoadAssetOperation, IEnumerator> work)
        {
            routine = work(this);
        }

        public object Current { get { return routine.Current; } }
        public bool MoveNext() { return routine.MoveNext(); }
        public void Reset() { }

        public string getErrorMessage()
        {
            return error;
        }

        public T GetAsset<T>() where T : UnityEngine.Object
        {
            return assets.Length > 0 ? assets[0] as T : null;
        }

        public T[] GetAllAssets<T>() where T : UnityEngine.Object
        {
            var list = new List<T>();
            foreach (UnityEngine.Object o in assets)
                if (o is T)
                    list.Add((T)o);
            return list.ToArray();
        }
    }

    public static class AssetBundleManager
    {
        static readonly Dictionary<string, AssetBundle> loaded = new Dictionary<string, AssetBundle>();

        public static string BaseDownloadingURL = string.Empty;
        public static AssetBundleManifest AssetBundleManifestObject { get; private set; }

        static string diskPath(string bundleName)
        {
            return Path.Combine(Application.persistentDataPath, "AssetBundles", bundleName);
        }

        public static bool IsAssetBundleAtDisk(string bundleName)
        {
            return File.Exists(diskPath(bundleName));
        }

        /// <summary>Loads the manifest bundle and reads the bundle names from it.</summary>
        public static AssetBundleLoadAssetOperation Initialize()
        {
            string manifestName = Utility.GetPlatformName();
            return new AssetBundleLoadAssetOperation(op => loadThen(op, manifestName, false, bundle =>
            {
                TextAsset list = bundle.LoadAsset<TextAsset>("AssetBundleManifest");
                string text = list == null ? string.Empty : list.text;
                AssetBundleManifestObject = new AssetBundleManifest(text.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries));
                UnloadAssetBundle(manifestName);
            }));
        }

        public static AssetBundleLoadAssetOperation LoadAssetAsync(string bundleName, string assetName, Type type)
        {
            return new AssetBundleLoadAssetOperation(op => loadThen(op, bundleName, true, bundle =>
            {
                UnityEngine.Object asset = bundle.LoadAsset(assetName, type);
                if (asset == null)
                    op.error = "There is no asset with name \"" + assetName + "\" in " + bundleName;
                else
                    op.assets = new[] { asset };
            }));
        }

        public static AssetBundleLoadAssetOperation LoadAllAssetsAsync(string bundleName, Type type)
        {
            return new AssetBundleLoadAssetOperation(op => loadThen(op, bundleName, true, bundle =>
            {
                op.assets = bundle.LoadAllAssets(type);
            }));
        }

        static IEnumerator loadThen(AssetBundleLoadAssetOperation op, string bundleName, bool keepOnDisk, Action<AssetBundle> use)
        {
            string error = null;
            yield return LoadAssetBundle(bundleName, keepOnDisk, null, e => error = e);
            AssetBundle bundle;
            if (!string.IsNullOrEmpty(error) || !loaded.TryGetValue(bundleName, out bundle))
            {
                op.error = string.IsNullOrEmpty(error) ? "Failed to load " + bundleName : error;
                yield break;
            }
            use(bundle);
        }

        /// <summary>Brings a bundle into memory, from the disk copy or else downloaded (and kept on disk).</summary>
        public static IEnumerator LoadAssetBundleToDiskAndMemory(string bundleName, Action<float> progress, Action<string> error)
        {
            return LoadAssetBundle(bundleName, true, progress, error);
        }

        static IEnumerator LoadAssetBundle(string bundleName, bool keepOnDisk, Action<float> progress, Action<string> error)
        {
            // This stub fetches only the named bundle. The plug-in first loads the dependencies
            // that the manifest lists for it.
            if (loaded.ContainsKey(bundleName))
            {
                if (progress != null)
                    progress(1);
                yield break;
            }
            byte[] bytes;
            string path = diskPath(bundleName);
            if (keepOnDisk && File.Exists(path))
            {
                bytes = File.ReadAllBytes(path);
            }
            else
            {
                WWW www = new WWW(BaseDownloadingURL + bundleName);
                while (!www.isDone)
                {
                    if (progress != null)
                        progress(www.progress);
                    yield return null;
                }
                if (!string.IsNullOrEmpty(www.error))
                {
                    if (error != null)
                        error(www.error + " (" + www.url + ")");
                    yield break;
                }
                bytes = www.bytes;
                if (keepOnDisk)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    File.WriteAllBytes(path, bytes);
                }
            }
            if (!loaded.ContainsKey(bundleName))
            {
                AssetBundle bundle = AssetBundle.LoadFromMemory(bytes);
                bundle.name = bundleName;
                loaded[bundleName] = bundle;
            }
            if (progress != null)
                progress(1);
        }

        /// <summary>An asset of a bundle already in memory; null when the bundle is not loaded.</summary>
        public static T GetLoadedAsset<T>(string bundleName, string assetName) where T : UnityEngine.Object
        {
            AssetBundle bundle;
            return loaded.TryGetValue(bundleName, out bundle) ? bundle.LoadAsset<T>(assetName) : null;
        }

        public static void UnloadAssetBundle(string bundleName)
        {
            AssetBundle bundle;
            if (loaded.TryGetValue(bundleName, out bundle))
            {
                // This stub unloads at once, with no reference count and no dependencies. The
                // plug-in unloads a bundle only when no load still references it.
                bundle.Unload(false);
                loaded.Remove(bundleName);
            }
        }

        public static void UnloadAllAssetBundles()
        {
            foreach (string name in new List<string>(loaded.Keys))
                UnloadAssetBundle(name);
        }
    }
}
