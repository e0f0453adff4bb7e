using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using GameServer;
using UnityEngine;
using Xunit;

// A signed-in game against a fresh game server stand-in, for job tests:
//   GameSession.start();                          // new member, recommended country
//   GameSession.run(GameSession.dbm.readTribal()); // runs frames until the coroutine ends
//   Assert.Equal(..., GameSession.dbm.tribeInfo...); Assert.Equal(..., GameSession.member.tribe[...]);
// start() resets the engine, uses a fresh data folder and a fresh server, builds the "Database"
// object as ConnectingScreen does, signs in as TitlePage does (phone sign-in, readGFMemberId,
// checkMemberId, register) and loads what ConnectingScreen loads. run() fails the test on a script
// exception or when the coroutine has not ended within maxFrames (e.g. waiting on an error dialog).
public static class GameSession
{
    public static DatabaseManager dbm;
    public static string serverUrl;
    static string dataDir;
    static readonly List<string> log = new List<string>();
    static bool listening;

    // The member the game signed in as, in the stand-in's state.
    public static Member member { get { return Server.state.find(dbm.id); } }

    // country 0: the one the server recommends (with the new member's gifts).
    public static void start(int country = 0)
    {
        Engine.reset();
        Input.reset();
        if (dataDir != null && Directory.Exists(dataDir)) Directory.Delete(dataDir, true);
        dataDir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        Application.persistentDataPath = dataDir;
        PlayerPrefs.DeleteAll();
        Phone.deviceId = null;
        Phone.install();
        log.Clear();
        if (!listening)
        {
            Application.logMessageReceived += (condition, stackTrace, type) => { lock (log) log.Add(type + ": " + condition); };
            listening = true;
        }
        if (serverUrl != null) Server.stop();
        serverUrl = Server.start(0);

        // GFManager outlives Engine.reset; its callback object does not.
        if (GameObject.Find("GFUnity") == null)
        {
            GameObject gf = new GameObject("GFUnity");
            gf.AddComponent<GFUnity>();
            UnityEngine.Object.DontDestroyOnLoad(gf);
        }

        GameObject db = new GameObject("Database");
        db.AddComponent<DatabaseManager>();
        db.AddComponent<PeopleAtlasManager>().initialize();
        db.AddComponent<NPCatlasManager>().initialize();
        db.AddComponent<SystemDialog>().initialize();
        UnityEngine.Object.DontDestroyOnLoad(db);
        dbm = db.GetComponent<DatabaseManager>();
        dbm.initialize();

        // Title: version check (points the game at the server), server list, phone sign-in.
        DBCommandBase.serverURL = serverUrl;
        bool versionOk = false;
        run(dbm.versionCheck(GlobalSettings.version, b => versionOk = b, s => { }));
        Assert.True(versionOk, "version check failed");
        run(dbm.readGameServerInfo());
        GFManager.Instance.init("minidk");
        GFManager.Instance.token = null;
        GFManager.Instance.login();
        runUntil(() => GFManager.Instance.token != null);
        bool signedIn = false;
        run(dbm.readGFMemberId(GFManager.Instance.token, r => signedIn = r));
        Assert.True(signedIn, "readGFMemberId failed");
        int recommend = 0;
        run(dbm.checkMemberId(dbm.id, c => recommend = c, i => { }));
        if (recommend != -1)
            run(dbm.register(country == 0 ? recommend : country, country == 0 || country == recommend));

        // Connecting: login and the member's data.
        run(dbm.login());
        run(dbm.readStaticData(100));
        dbm.createSocialHub();
        run(dbm.readMemberInfo());
        run(dbm.readTribal());
        run(dbm.readDinoList());
        run(dbm.readDinoBook());
        run(dbm.readFormulas());
        run(dbm.readPvpLogList());
        run(dbm.readFriendList());
        run(dbm.readAdvertisement());
        run(dbm.readStoreEventProgress());
        run(dbm.readCashItemList(Shop.GroupId.CashToSoulGam));
        run(dbm.readFBShareInfo());
        run(dbm.readGuildSummary());
        run(dbm.readDinoSkin());
        run(dbm.readAltarDevoteCloseBox());
        AssetBundleResources resources = AssetBundleResources.getRuntime();
        run(resources.initialize(dbm));
        if (!resources.isAllPreloadAssetBundleAtDisk())
            run(resources.preloadAssetBundles((current, total, progress) => { }));
        run(resources.loadLocaleData());
        run(resources.loadPvpBuffData());
    }

    // Starts the coroutine on dbm and runs frames until it ends.
    public static void run(IEnumerator routine, int maxFrames = 3000)
    {
        bool done = false;
        dbm.StartCoroutine(whole(routine, () => done = true));
        runUntil(() => done, maxFrames);
    }

    static IEnumerator whole(IEnumerator routine, Action finished)
    {
        yield return dbm.StartCoroutine(routine);
        finished();
    }

    // Runs frames until done() holds. A request times out after 29 s of frame time, so each frame
    // sleeps a little to give the server time to answer.
    public static void runUntil(Func<bool> done, int maxFrames = 3000)
    {
        for (int frame = 0; frame < maxFrames; frame++)
        {
            Engine.runFrame();
            if (Engine.scriptExceptions.Count > 0)
                Assert.Fail("script exception: " + Engine.scriptExceptions[0] + recentLog());
            if (done()) return;
            Thread.Sleep(3);
        }
        Assert.Fail("not done after " + maxFrames + " frames" + recentLog());
    }

    static string recentLog()
    {
        lock (log) return "\n" + string.Join("\n", log.GetRange(Math.Max(0, log.Count - 30), Math.Min(30, log.Count)));
    }
}
