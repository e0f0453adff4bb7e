/*
 * Loads and unloads Unity asset bundles for a game through the AssetBundles library's
 * AssetBundleManager, behind one lazily created singleton component. initialize must run first: it
 * points the manager at the download URL, loads the manifest and sorts every bundle name into a
 * Category by its path prefix. The later calls read those category lists to preload bundles to
 * disk, swap bundles when scenes change, and load locale, buff, background, audio and dino assets.
 * Dino instances are tracked per bundle so Update can unload bundles that no live object uses.
 * Every load goes through shared retry helpers that show a dialog and reboot after the last
 * failure.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using AssetBundles;

public class AssetBundleResources : MonoBehaviour
{
    /// <summary>
    /// Singleton created by getRuntime; the static coroutine helpers start their work on it.
    /// </summary>
    private static AssetBundleResources _instance;

    /// <summary>
    /// Set in initialize; later reads of locale, tutorial stage and tribe data go through it, so
    /// those methods need initialize to have run.
    /// </summary>
    private DatabaseManager dbManager;
    /// <summary>
    /// Bundle names from the manifest, grouped by the text before the first "/"; initialize fills
    /// it with one list per Category, possibly empty.
    /// </summary>
    private Dictionary<Category, List<string>> allAssetBundleNames;

    /// <summary>
    /// Maps dino bundle names to the scene objects built from them, so a bundle is unloaded only
    /// once its objects are gone.
    /// </summary>
    private ResourceUsing dinoResourceUsing;

    /// <summary>
    /// The host GameObject is marked DontDestroyOnLoad, so the one instance and its coroutines
    /// survive scene loads.
    /// </summary>
    public static AssetBundleResources getRuntime()
    {
        if (_instance == null)
        {
            GameObject obj = new GameObject("_AssetBundleResources");
            DontDestroyOnLoad(obj);
            _instance = obj.AddComponent<AssetBundleResources>();
        }
        return _instance;
    }

    /// <summary>
    /// Re-running this resets state: tracked dino bundles are released and every loaded bundle is
    /// unloaded before the name table is rebuilt.
    /// </summary>
    public IEnumerator initialize(DatabaseManager dbManager)
    {
        AssetBundleManager.BaseDownloadingURL = DBCommandBase.resourceURL + "AssetBundle/" + Utility.GetPlatformName() + "/";
        this.dbManager = dbManager;
        if (dinoResourceUsing == null)
            dinoResourceUsing = new ResourceUsing();
        else
            dinoResourceUsing.releaseAll();

        AssetBundleManager.UnloadAllAssetBundles();

        // The manifest is fetched only once; a later initialize reuses the one already held by
        // AssetBundleManager.
        if (AssetBundleManager.AssetBundleManifestObject == null)
        {
            yield return StartCoroutine(loadAssetAsync(() => { return AssetBundleManager.Initialize(); }, null));
        }
        var manifest = AssetBundleManager.AssetBundleManifestObject;

        allAssetBundleNames = new Dictionary<Category, List<string>>();
        // The cast from 0 to count-1 gives every Category a list only because the enum members
        // carry their default sequential values.
        int enumCount = Enum.GetNames(typeof(Category)).Length;
        for (int i = 0; i < enumCount; i++)
        {
            allAssetBundleNames.Add((Category)i, new List<string>());
        }
        if (manifest != null)
        {
            var assetBundleNames = manifest.GetAllAssetBundles();
            for (int i = 0; i < assetBundleNames.Length; i++)
            {
                // The category comes from the prefix before the first slash, e.g.
                // "dino/dinoskin_10770" gives "dino"; a name with no slash is used whole.
                int index = assetBundleNames[i].IndexOf("/");
                string categoryStr;
                if (index == -1)
                    categoryStr = assetBundleNames[i];
                else
                    categoryStr = assetBundleNames[i].Substring(0, index);
                Category category;
                // Enum.Parse is case-sensitive and throws on an unknown prefix, so any bundle
                // whose prefix matches no member is filed under others.
                try
                {
                    category = (Category)Enum.Parse(typeof(Category), categoryStr);
                }
                catch (Exception)
                {
                    category = Category.others;
                }
                allAssetBundleNames[category].Add(assetBundleNames[i]);
            }
        }
    }

    /// <summary>
    /// Returns true for an empty list; otherwise stops at the first preload bundle not yet on disk.
    /// </summary>
    public bool isAllPreloadAssetBundleAtDisk()
    {
        string[] preloadBundleNames = getPreloadAssetBundleNames();
        for (int i = 0; i < preloadBundleNames.Length; i++)
        {
            if (!AssetBundleManager.IsAssetBundleAtDisk(preloadBundleNames[i]))
                return false;
        }
        return true;
    }

    /// <summary>
    /// Gathers every category but dino first, then appends the dino bundles.
    /// </summary>
    public string[] getPreloadAssetBundleNames()
    {
        List<string> names = new List<string>();
        foreach (var category in allAssetBundleNames.Keys)
        {
            if (category == Category.dino)
                continue;
            names.AddRange(allAssetBundleNames[category]);
        }
        // While the tutorial stage is strictly between 1000 and 1034, only these seven dino skin
        // bundles are preloaded instead of the whole dino category.
        if (dbManager.missionCenter.getTutorialStage() > 1000 && dbManager.missionCenter.getTutorialStage() < 1034)
        {
            names.Add("dino/dinoskin_10770");
            names.Add("dino/dinoskin_10780");
            names.Add("dino/dinoskin_10460");
            names.Add("dino/dinoskin_19960");
            names.Add("dino/dinoskin_19970");
            names.Add("dino/dinoskin_19980");
            names.Add("dino/dinoskin_19990");
        }
        else
        {
            names.AddRange(allAssetBundleNames[Category.dino]);
        }
        return names.ToArray();
    }

    /// <summary>
    /// Keeps the list free of duplicates.
    /// </summary>
    private void add(List<int> list, int element)
    {
        if (!list.Contains(element))
        {
            list.Add(element);
        }
    }

    private void addRange(List<int> list, int[] elements)
    {
        for (int i = 0; i < elements.Length; i++)
        {
            add(list, elements[i]);
        }
    }

    /// <summary>
    /// Reports (current number, total, overall fraction). Each bundle owns an equal slice of the
    /// fraction: with 4 bundles, index 1 spans 0.25 to 0.5, so a download progress of 0.5 reports
    /// 0.375.
    /// </summary>
    public IEnumerator preloadAssetBundles(Action<int, int, float> loadingProgress)
    {
        string[] initLoadBundleNames = getPreloadAssetBundleNames();

        for (int i = 0; i < initLoadBundleNames.Length; i++)
        {
            float from = (float)i / initLoadBundleNames.Length;
            float to = (float)(i + 1) / initLoadBundleNames.Length;
            if (!AssetBundleManager.IsAssetBundleAtDisk(initLoadBundleNames[i]))
            {
                yield return StartCoroutine(loadAssetBundle(initLoadBundleNames[i], (float p) =>
                {
                    loadingProgress(i + 1, initLoadBundleNames.Length, Mathf.Lerp(from, to, p));
                }));
                // The bundle is dropped from memory right after the download, so preloading only
                // fills the disk cache.
                AssetBundleManager.UnloadAssetBundle(initLoadBundleNames[i]);
            }
            else
            {
                // A bundle already on disk is skipped and reported as its slice finished.
                loadingProgress(i + 1, initLoadBundleNames.Length, to);
            }
        }
    }

    /// <summary>
    /// Unloads before loading, so a move from PVPTest to PVPTest unloads ability and soldier
    /// bundles and then loads them again.
    /// </summary>
    public IEnumerator resourcesControllOnLoadingScene(string prvScene, string nxtScene)
    {
        // Background bundles are unloaded on every scene change.
        for (int i = 0; i < allAssetBundleNames[Category.background].Count; i++)
        {
            AssetBundleManager.UnloadAssetBundle(allAssetBundleNames[Category.background][i]);
        }

        if (nxtScene == "PVPTest")
        {
            TribalInfoObject tribalInfo;
            // A replay uses the backed-up tribe, so the kept skin is the one the replayed battle
            // shows.
            if (dbManager.pvpSetInfoObject.pvpMode == PvpModeSet.replay)
                tribalInfo = dbManager.tribeInfoBackup;
            else
                tribalInfo = dbManager.tribeInfo;
            List<string> exceptions = new List<string>();
            // The first dino's skin is formatted to at least three digits (7 becomes "007") to
            // build its bundle name; that bundle stays loaded while every other tracked dino
            // bundle is released.
            exceptions.Add(dinoAssetBundleName(tribalInfo.dinos[0].curSkin.ToString("000")));
            dinoResourceUsing.releaseAll(exceptions);
        }

        // Leaving PVPTest drops the ability and soldier bundles that entering it loaded.
        if (prvScene == "PVPTest")
        {
            for (int i = 0; i < allAssetBundleNames[Category.ability].Count; i++)
            {
                AssetBundleManager.UnloadAssetBundle(allAssetBundleNames[Category.ability][i]);
            }
            for (int i = 0; i < allAssetBundleNames[Category.soldier].Count; i++)
            {
                AssetBundleManager.UnloadAssetBundle(allAssetBundleNames[Category.soldier][i]);
            }
        }

        // SLG and PVE need soldier bundles only; PVPTest below loads soldier and ability bundles.
        if (nxtScene == "SLG")
        {
            for (int i = 0; i < allAssetBundleNames[Category.soldier].Count; i++)
            {
                yield return StartCoroutine(loadAssetBundle(allAssetBundleNames[Category.soldier][i], null));
            }
        }
        if (nxtScene == "PVE")
        {
            for (int i = 0; i < allAssetBundleNames[Category.soldier].Count; i++)
            {
                yield return StartCoroutine(loadAssetBundle(allAssetBundleNames[Category.soldier][i], null));
            }
        }
        if (nxtScene == "PVPTest")
        {
            for (int i = 0; i < allAssetBundleNames[Category.soldier].Count; i++)
            {
                yield return StartCoroutine(loadAssetBundle(allAssetBundleNames[Category.soldier][i], null));
            }
            for (int i = 0; i < allAssetBundleNames[Category.ability].Count; i++)
            {
                yield return StartCoroutine(loadAssetBundle(allAssetBundleNames[Category.ability][i], null));
            }
        }
    }

    /// <summary>
    /// The bundle is named from the locale in lower case; the three text assets are read one after
    /// another into the same request variable, then handed to the database manager together.
    /// </summary>
    public IEnumerator loadLocaleData()
    {
        string localeBundleName = "locale/" + dbManager.locale.ToLower();

        AssetBundleLoadAssetOperation request = null;

        yield return StartCoroutine(loadAssetAsync(() => { return AssetBundleManager.LoadAssetAsync(localeBundleName, "Locale_STR", typeof(TextAsset)); },
                                                   (r) => { request = r; }));
        // Reads the text before the next load replaces request.
        string Locale_STR = request.GetAsset<TextAsset>().text;

        yield return StartCoroutine(loadAssetAsync(() => { return AssetBundleManager.LoadAssetAsync(localeBundleName, "NPClines", typeof(TextAsset)); },
                                                   (r) => { request = r; }));
        string NPClines = request.GetAsset<TextAsset>().text;

        yield return StartCoroutine(loadAssetAsync(() => { return AssetBundleManager.LoadAssetAsync(localeBundleName, "Cutscenes", typeof(TextAsset)); },
                                                   (r) => { request = r; }));
        string Cutscenes = request.GetAsset<TextAsset>().text;

        dbManager.getLocaleData(Locale_STR, NPClines, Cutscenes);

        // The locale bundle is unloaded only after all three texts have been read.
        AssetBundleManager.UnloadAssetBundle(localeBundleName);
    }

    /// <summary>
    /// The asset name pads the id to two digits, e.g. 5 gives "Background_05" in bundle
    /// "background/background_05"; the instance is placed at origin and its Background component is
    /// handed to the callback.
    /// </summary>
    public static IEnumerator createBackground(int backgroundID, Vector3 origin, Action<Background> setBackground)
    {
        string assetName = "Background_" + backgroundID.ToString("00");
        string assetBundleName = "background/" + assetName.ToLower();

        AssetBundleLoadAssetOperation request = null;
        yield return getRuntime().StartCoroutine(loadAssetAsync(() => { return AssetBundleManager.LoadAssetAsync(assetBundleName, assetName, typeof(GameObject)); },
                                                                (r) => { request = r; }));

        GameObject backgroundObj = request.GetAsset<GameObject>();
        setBackground(((GameObject)Instantiate(backgroundObj, origin, Quaternion.identity)).GetComponent<Background>());
    }

    public static IEnumerator loadAudioBGM(Action<AudioClip[]> setAudioClips)
    {
        AssetBundleLoadAssetOperation request = null;
        // Loads every AudioClip in the single "audio/bgm" bundle and hands them over as an array.
        yield return getRuntime().StartCoroutine(loadAssetAsync(() => { return AssetBundleManager.LoadAllAssetsAsync("audio/bgm", typeof(AudioClip)); },
                                                                (r) => { request = r; }));

        setAudioClips(request.GetAllAssets<AudioClip>());
    }

    /// <summary>
    /// Reads the prefab through GetLoadedAsset and returns null when that gives null, so the
    /// ability bundle must already be loaded.
    /// </summary>
    public static Transform getAbilityPrefab(String abilityAssetName)
    {
        var obj = AssetBundleManager.GetLoadedAsset<GameObject>(getAbilityBundleName(abilityAssetName), abilityAssetName);
        if (obj == null)
            return null;
        return obj.transform;
    }

    public static string getAbilityBundleName(String abilityAssetName)
    {
        // The bundle name is the first 11 characters of the asset name in lower case; a name
        // shorter than 11 characters makes Substring throw.
        return "ability/" + abilityAssetName.Substring(0, 11).ToLower();
    }

    /// <summary>
    /// Asset "DinoSkin_&lt;id&gt;" is looked up in bundle "dino/dinoskin_&lt;id&gt;".
    /// </summary>
    public static IEnumerator loadDinoPrefab(string dinoSkinID, Action<GameObject> setDinoPrefab)
    {
        string assetName = "DinoSkin_" + dinoSkinID;
        string assetBundleName = dinoAssetBundleName(dinoSkinID);

        AssetBundleLoadAssetOperation request = null;

        yield return getRuntime().StartCoroutine(loadAssetAsync(() => { return AssetBundleManager.LoadAssetAsync(assetBundleName, assetName, typeof(GameObject)); },
                                                                (r) => { request = r; }));

        setDinoPrefab(request.GetAsset<GameObject>());
    }

    public static IEnumerator createDinoObject(string dinoSkinID, Vector3 position, Quaternion rotation, Action<GameObject> setDinoObj)
    {
        string assetBundleName = dinoAssetBundleName(dinoSkinID);

        GameObject prefab = null;
        // Waits for the prefab before instantiating, since the callback fills prefab only after
        // the load ends.
        yield return getRuntime().StartCoroutine(loadDinoPrefab(dinoSkinID, (obj) =>
        {
            prefab = obj;
        }));

        GameObject dinoObj = (GameObject)Instantiate(prefab, position, rotation);

        // Registering the instance keeps its bundle tracked; once the instance is destroyed,
        // Update may unload the bundle.
        getRuntime().dinoResourceUsing.addUsing(assetBundleName, dinoObj);

        setDinoObj(dinoObj);
    }

    public static Material loadDinoCutoffMaterial(string dinoSkinID)
    {
        string assetName = "dino_" + dinoSkinID + "_Material (Cutoff)";
        string assetBundleName = dinoAssetBundleName(dinoSkinID);
        return AssetBundleManager.GetLoadedAsset<Material>(assetBundleName, assetName);
    }

    private static string dinoAssetBundleName(string dinoSkinID)
    {
        return "dino/dinoskin_" + dinoSkinID;
    }

    /// <summary>
    /// Every soldier prefab, UI prefab and material comes from the single "soldier/soldier_all"
    /// bundle, which resourcesControllOnLoadingScene loads for the SLG, PVE and PVPTest scenes.
    /// </summary>
    public static Transform getSoldierPrefab(string soldierID)
    {
        string assetName = "Soldier_" + soldierID;
        string assetBundleName = "soldier/soldier_all";
        var obj = AssetBundleManager.GetLoadedAsset<GameObject>(assetBundleName, assetName);
        if (obj == null)
            return null;
        return obj.transform;
    }

    public static Transform getSoldierUIPrefab(string soldierID)
    {
        string assetName = "Soldier_" + soldierID + "_UI";
        string assetBundleName = "soldier/soldier_all";
        var obj = AssetBundleManager.GetLoadedAsset<GameObject>(assetBundleName, assetName);
        if (obj == null)
            return null;
        return obj.transform;
    }

    public static Material loadSoldierDefaultMaterial(string soldierID)
    {
        string assetName = soldierID + "_Material (Default)";
        string assetBundleName = "soldier/soldier_all";
        return AssetBundleManager.GetLoadedAsset<Material>(assetBundleName, assetName);
    }

    public static Material loadSoldierCutoffMaterial(string soldierID)
    {
        string assetName = soldierID + "_Material (Cutoff)";
        string assetBundleName = "soldier/soldier_all";
        return AssetBundleManager.GetLoadedAsset<Material>(assetBundleName, assetName);
    }

    /// <summary>
    /// Loads the buff text, hands it to the database manager to parse, then unloads the bundle.
    /// </summary>
    public IEnumerator loadPvpBuffData()
    {
        string bundleName = "data/pvpbuff";
        AssetBundleLoadAssetOperation request = null;

        yield return StartCoroutine(loadAssetAsync(() => { return AssetBundleManager.LoadAssetAsync(bundleName, "pvpbuff", typeof(TextAsset)); },
                                                   (r) => { request = r; }));

        string pvpBuff = request.GetAsset<TextAsset>().text;

        dbManager.parsePVPBuffData(pvpBuff);

        AssetBundleManager.UnloadAssetBundle(bundleName);
    }

    /// <summary>
    /// Runs each frame, allowing up to 10 tracked dino bundles to stay while none of their objects
    /// remain.
    /// </summary>
    void Update()
    {
        if(dinoResourceUsing != null)
        {
            dinoResourceUsing.releaseAllUnused(10);
        }
    }

    /// <summary>
    /// Reference table from bundle name to the objects built from it; the same object may be added
    /// twice.
    /// </summary>
    private class ResourceUsing
    {
        private Dictionary<string, List<UnityEngine.Object>> referenceTable = new Dictionary<string, List<UnityEngine.Object>>();

        public void addUsing(string bundleName, UnityEngine.Object refObj)
        {
            List<UnityEngine.Object> tmpObjList;
            if (referenceTable.ContainsKey(bundleName))
            {
                tmpObjList = referenceTable[bundleName];
            }
            else
            {
                tmpObjList = new List<UnityEngine.Object>();
                referenceTable.Add(bundleName, tmpObjList);
            }
            tmpObjList.Add(refObj);
        }

        /// <summary>
        /// Drops the table without unloading any bundle.
        /// </summary>
        public void clear()
        {
            referenceTable.Clear();
        }

        /// <summary>
        /// Destroyed Unity objects compare equal to null, so the first pass drops them. The size
        /// test uses the table size before any removal, so with 12 entries of which 5 are empty,
        /// all 5 are unloaded and 7 remain; with 10 entries nothing is unloaded.
        /// </summary>
        public void releaseAllUnused(int keepCount)
        {
            List<string> toRemove = null;
            foreach (string bundleName in referenceTable.Keys)
            {
                var objList = referenceTable[bundleName];
                for (int i = 0; i < objList.Count; i++)
                {
                    if (objList[i] == null)
                    {
                        objList.RemoveAt(i);
                        // Steps back so the element shifted into slot i is checked too.
                        i--;
                    }
                }
                if (objList.Count <= 0 && referenceTable.Count > keepCount)
                {
                    AssetBundleManager.UnloadAssetBundle(bundleName);
                    // Removal waits until after the loop because a Dictionary cannot change while
                    // its keys are enumerated.
                    if (toRemove == null)
                        toRemove = new List<string>();
                    toRemove.Add(bundleName);
                }
            }
            if (toRemove != null)
            {
                for (int i = 0; i < toRemove.Count; i++)
                {
                    referenceTable.Remove(toRemove[i]);
                }
            }
        }

        /// <summary>
        /// Unloads and forgets every tracked bundle except those named in exceptions, which keep
        /// their entries and object lists.
        /// </summary>
        public void releaseAll(List<string> exceptions=null)
        {
            List<string> toRemove = new List<string>();
            foreach (string bundleName in referenceTable.Keys)
            {
                if (exceptions == null || !exceptions.Contains(bundleName))
                {
                    AssetBundleManager.UnloadAssetBundle(bundleName);
                    toRemove.Add(bundleName);
                }
            }
            foreach (string bundleName in toRemove)
            {
                referenceTable.Remove(bundleName);
            }
        }
    }


    /// <summary>
    /// Makes up to four attempts: one plus three retries. An empty error string counts as success;
    /// after the fourth failure errorHandler runs and the loop ends.
    /// </summary>
    private static IEnumerator loadAssetBundle(string bundleName, Action<float> progress = null)
    {
        int retryCount = 3;
        while (true)
        {
            string error = string.Empty;
            // The error reaches this coroutine only through the callback, so the check runs after
            // the nested coroutine finishes.
            yield return getRuntime().StartCoroutine(AssetBundleManager.LoadAssetBundleToDiskAndMemory(bundleName, progress, (e) =>
            {
                error = e;
            }));
            if (!string.IsNullOrEmpty(error))
            {
                if (retryCount > 0)
                {
                    retryCount--;
                }
                else
                {
                    yield return getRuntime().StartCoroutine(errorHandler(error));
                    break;
                }
            }
            else
            {
                break;
            }
        }
    }

    /// <summary>
    /// Calls the factory afresh on each attempt, up to four in all. If the factory returns null, or
    /// every attempt fails, the coroutine ends without invoking setAsset, so the caller's request
    /// stays unset.
    /// </summary>
    private static IEnumerator loadAssetAsync(Func<AssetBundleLoadAssetOperation> loadAssetAsync, Action<AssetBundleLoadAssetOperation> setAsset)
    {
        int retryCount = 3;
        AssetBundleLoadAssetOperation request;
        while (true)
        {
            request = loadAssetAsync();
            if (request == null)
                yield break;
            // Yielding the operation waits until the load finishes.
            yield return request;

            string error = request.getErrorMessage();
            if (!string.IsNullOrEmpty(error))
            {
                if (retryCount > 0)
                {
                    retryCount--;
                }
                else
                {
                    yield return getRuntime().StartCoroutine(errorHandler(error));

                    yield break;
                }
            }
            else
            {
                break;
            }
        }
        if (setAsset != null)
        {
            setAsset(request);
        }
    }


    /// <summary>
    /// An empty error does nothing. Otherwise a localized system-error text plus "&lt;p&gt;" and
    /// the error is shown, and once the dialog is confirmed DatabaseManager.reboot is called.
    /// </summary>
    private static IEnumerator errorHandler(string error)
    {
        if (!string.IsNullOrEmpty(error))
        {
            DatabaseManager dbManager = DatabaseManager.getRuntime();
            string message = dbManager.localeString("connection", "systemError");
            message += "<p>" + error;

            yield return getRuntime().StartCoroutine(SystemDialog.confirmDialog(message));

            DatabaseManager.reboot();
        }
    }

    /// <summary>
    /// Member names must match the bundle path prefixes exactly, and initialize relies on their
    /// order running from 0 upwards.
    /// </summary>
    private enum Category
    {
        locale,
        background,
        audio,
        ability,
        dino,
        soldier,
        data,
        others
    };
}
