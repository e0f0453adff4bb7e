/*
 * Test scene controller that boots client services and offers on-screen buttons to enter the
 * "PVPTest" scene with dummy or replayed battle data. Awake fixes the frame rate and initializes
 * the Database object's components and a sound-effects speaker. Start initializes the camera and
 * runs the update coroutine, which performs version check, server info, registration or id check,
 * login, static data and asset bundle loading strictly in turn. Each OnGUI button fills
 * DatabaseManager fields for tribes, guild summaries, replay and pvp setup before loading the
 * scene, or starts a server replay read that does so.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using LitJson;
using Debug = UnityEngine.Debug;

public class DummyPVPManager : MonoBehaviour
{
    /// <summary>
    /// Serializable so the lists can be edited in the Inspector; setPeopleInfo turns each entry
    /// into a People.Data.
    /// </summary>
    [Serializable]
    public class DummyPeopleInfo
    {
        public const int equipSlotCnt = 3;

        public int id;
        public People.Gender gender = People.Gender.male;
        public People.Profession profession;
        public int maxStamina;
        public int stamina;
        public long startRestTime;
        public Element element;
        public float ivHp;
        public float ivDps;
        public float ivProductivity;
        public float ivLuck;
        public int iLv;

        public int firstName = 1;
        public int lastName = 1;
    }

    /// <summary>
    /// Replay id sent to the server by loadReplay.
    /// </summary>
    public long pvpID = 0;

    private CameraControl cameraCtrl;
    private DatabaseManager dbm;
    private TribalManager tribalManager;
    /// <summary>
    /// Defense entries go into the enemy tribe and offence entries into the player's tribe.
    /// </summary>
    public List<DummyPeopleInfo> dummyDefensePeopleList = new List<DummyPeopleInfo>();
    public List<DummyPeopleInfo> dummyOfencePeopleList = new List<DummyPeopleInfo>();

    void Awake() 
    {
        Application.targetFrameRate = 30;
        initDatabase();
        initSFXspeaker();
    }

    void Start() 
    {
        cameraCtrl = GameObject.Find("CameraPivot").GetComponent<CameraControl>();
        cameraCtrl.initialize();
        StartCoroutine(update());
    }



    string findData(string entry)
    {
        string result = string.Empty;

        return result;
    }

    void initDatabase() 
    {
        GameObject DBobj = GameObject.Find("Database");
        // Keeps the Database object and the components added below alive across scene loads. A
        // Database object must exist in the scene, because Find returns null otherwise.
        DontDestroyOnLoad(DBobj);
        DBobj.AddComponent<PeopleAtlasManager>().initialize();
        DBobj.AddComponent<NPCatlasManager>().initialize();
        DBobj.AddComponent<SystemDialog>().initialize();
        dbm = DBobj.GetComponent<DatabaseManager>();
        dbm.initialize();
    }

    void initSFXspeaker()
    {
        GameObject sfxSpeaker = GameObject.Find("SFXspeaker");
        // A speaker is created only when none exists, and initialize runs in both cases.
        if (sfxSpeaker == null) 
        {
            sfxSpeaker = new GameObject();
            sfxSpeaker.name = "SFXspeaker";
            sfxSpeaker.AddComponent<SFXspeaker>();
            DontDestroyOnLoad(sfxSpeaker);
        }
        sfxSpeaker.GetComponent<SFXspeaker>().initialize();
    }

    private void Update() 
    {
    }

    private IEnumerator update()
    {
        // Set before any database call so every request goes to the proxy.
        DBCommandBase.serverURL = GlobalSettings.proxy;
        {
            bool versionResult = false;
            string updateLink = string.Empty;
            // Results arrive through the callbacks; a true result only logs the update link.
            yield return StartCoroutine(dbm.versionCheck(GlobalSettings.version,
                (bool b) =>
                {
                    versionResult = b;
                },
                (string c) =>
                {
                    updateLink = c;
                }));

            if (versionResult)
            {
                Debug.Log(updateLink);
            }
        }

        // game server
        {
            yield return StartCoroutine(dbm.readGameServerInfo());
        }

        // dev register
        {
            // An id of -1 triggers devRegister; any other id is checked with checkMemberId, whose
            // results are only logged.
            if (dbm.id == -1)
            {
                Debug.Log("dev register ...");
                yield return StartCoroutine(dbm.devRegister());
                Debug.Log("dev register ... ok");
            }
            else
            {
                // check id
                int back = 0;
                // Starts as an empty array so the log line has a value if the callback never runs.
                ItemInfoObject[] list = new ItemInfoObject[0] { };
                yield return StartCoroutine(dbm.checkMemberId(dbm.id, (int c) =>
                {
                    back = c;
                }
                , (ItemInfoObject[] i) =>
                {
                    list = i;
                }));
                Debug.Log("back " + back + " list " + list);
            }
        }
		
		Debug.Log("login ...");
		// Each step waits for the previous coroutine to finish, because it yields on
		// StartCoroutine.
		yield return StartCoroutine(dbm.login());
		Debug.Log("login ... ok");

        yield return null;

		Debug.Log("checking update ...");
        yield return StartCoroutine(dbm.readStaticData(8));
        Debug.Log("checking update ... ok");

        yield return null;
        {
            // The runtime asset bundles are initialized with dbm before PvP buff data is loaded
            // from them.
            yield return StartCoroutine(AssetBundleResources.getRuntime().initialize(dbm));
            yield return StartCoroutine(AssetBundleResources.getRuntime().loadPvpBuffData());
        }
        
        Debug.Log("download tribal data ...");
        
        Debug.Log("download tribal data ... ok");
        
        yield return null;
        // Replaces the guild summary with an empty object.
        dbm.guildSummary = new GuildSummaryInfoObject();

        Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }

    void setPeopleInfo()
    {
        // This one zero-filled array is shared by every People.Data created below.
        int[] materialSlots = new int[] { 0, 0, 0 };

        // Defenders join enemyTribeInfo with no dino and the enemy guild summary; offenders join
        // tribeInfo with its first dino. Each press appends again, because nothing clears the
        // lists first.
        for (int i = 0; i < dummyDefensePeopleList.Count; ++i)
        {
            DummyPeopleInfo tInfo = dummyDefensePeopleList[i];

            People.Data tData =
						new People.Data(tInfo.id, tInfo.gender, string.Empty, 
						tInfo.profession, tInfo.maxStamina, tInfo.stamina, tInfo.startRestTime,
						tInfo.element,
						tInfo.ivHp, tInfo.ivDps, tInfo.ivProductivity, tInfo.ivLuck,
						tInfo.iLv, materialSlots, new People.Data.Avatar(1, 1, 1));

            dbm.enemyTribeInfo.people.Add(new People(tData, dbm.enemyTribeInfo, null, dbm.enemyGuildSummary));
        }

        for (int i = 0; i < dummyOfencePeopleList.Count; ++i)
        {
            DummyPeopleInfo tInfo = dummyOfencePeopleList[i];

            People.Data tData =
                        new People.Data(tInfo.id, tInfo.gender, string.Empty,
                        tInfo.profession, tInfo.maxStamina, tInfo.stamina, tInfo.startRestTime,
                        tInfo.element,
                        tInfo.ivHp, tInfo.ivDps, tInfo.ivProductivity, tInfo.ivLuck,
                        tInfo.iLv, materialSlots, new People.Data.Avatar(1, 1, 1));

            dbm.tribeInfo.people.Add(new People(tData, dbm.tribeInfo, dbm.tribeInfo.dinos[0], dbm.guildSummary));
        }
    }

    void OnGUI()
    {
        // Quick Start builds people, three house coin entries and inventories, then loads the test
        // scene; the same tFrontInven array is passed three times.
        if (GUI.Button(new Rect(10, 10, 500, 300), "Quick Start"))
        {
            setPeopleInfo();

            List<PvPHouseCoinInfoObject> tEntry = new List<PvPHouseCoinInfoObject>();
            tEntry.Add(new PvPHouseCoinInfoObject(3, 1000, 1000));
            tEntry.Add(new PvPHouseCoinInfoObject(2, 1000, 1000));
            tEntry.Add(new PvPHouseCoinInfoObject(1, 1000, 1000));

            ItemInfoObject[] tFrontInven = new ItemInfoObject[] { new ItemInfoObject(1996, 3, 1),
                                                                    new ItemInfoObject(1, 3, 1),
                                                                    new ItemInfoObject(2, 3, 1),
                                                                    new ItemInfoObject(2, 3, 1) };

            ItemInfoObject[] tBackInven = new ItemInfoObject[] { new ItemInfoObject(1996, 3, 1) };

            dbm.pvpSetInfoObject = new PvPSetInfoObject(-1, 11, string.Empty, "-1", 0, 0, 0, 0, 1000, 1000, 0, 0, string.Empty, tEntry.ToArray(), tBackInven, tFrontInven, tFrontInven, tFrontInven, true
                );
            dbm.pvpSetInfoObject.soldier1StaminaChoice = new SoldierCombatDisplay.StaminaChoice(1, 1, 5);
            dbm.pvpSetInfoObject.soldier2StaminaChoice = new SoldierCombatDisplay.StaminaChoice(5, 5, 5);

            LoadingScreen.loadNextScene("PVPTest", string.Empty, null);
        }

        if (GUI.Button(new Rect(520, 10, 500, 300), "DummyReplay"))
        {
            // Builds replay state from a bundled text asset instead of the server.
            setGamepalyWithString(loadReplayData());
            LoadingScreen.loadNextScene("PVPTest", string.Empty, null);
        }

        if (GUI.Button(new Rect(10, 310, 500, 300), "Read Replay"))
        {
            // Reads the replay with id pvpID from the server, then loads the scene.
            StartCoroutine(loadReplay());
        }
    }

    IEnumerator loadReplay()
    {
        PvPlogSummaryInfoObject summaryInfo = new PvPlogSummaryInfoObject();
        summaryInfo.pvpID = pvpID;
        yield return StartCoroutine(dbm.readReplay(summaryInfo));

        // If the replay did not load correctly, the coroutine ends without changing scenes.
        if (summaryInfo.isLoadReplayCorrect == false)
        {
            yield break;
        }

        // The replay's offensive side goes into the backup fields and its defense side into the
        // enemy fields. The current user is then named as the attacker.
        dbm.tribeInfoBackup = dbm.replayInfo.offensiveInfo;
        dbm.backupGuildSummary = dbm.replayInfo.offensiveGuildSummary;
        dbm.enemyTribeInfo = dbm.replayInfo.defenseInfo;
        dbm.enemyGuildSummary = dbm.replayInfo.defenseGuildSummary;
        dbm.backupDinoSkinsList = new List<int>(dbm.replayInfo.offensDinoSkins);

        dbm.replayInfo.setAttacker(dbm.userInfo.name, dbm.userInfo.countryName, dbm.userInfo.fbImageURL, dbm.userInfo.totemId);
        dbm.replayInfo.setDefender(string.Empty, string.Empty, string.Empty, 1);

        LoadingScreen.loadNextScene("PVPTest", string.Empty, null);
    }

    string loadReplayData()
    {
        // If no TextAsset exists at this path, the cast gives null and reading text throws.
        TextAsset binAsset = Resources.Load("PVP/Replay") as TextAsset;
        return binAsset.text;
    }

    void setGamepalyWithString(string listString)
    {
        Debug.Log(listString);

        // defenseInfo and offensiveInfo must be present; guild summaries, skins, house status and
        // damage levels are optional and have defaults.
        JsonData logData = JsonMapper.ToObject(listString);

        TribalInfoObject defenseTribalInfo = new TribalInfoObject(JsonMapper.ToObject(logData["defenseInfo"].ToString()));
        TribalInfoObject offensiveTribalInfo = new TribalInfoObject(JsonMapper.ToObject(logData["offensiveInfo"].ToString()));

        GuildSummaryInfoObject defenseGuildSummaryInfo;
        if (logData.Keys.Contains("defenseGuildSummary") == true)
        {
            defenseGuildSummaryInfo = new GuildSummaryInfoObject(JsonMapper.ToObject(logData["defenseGuildSummary"].ToString()));
        }
        else
        {
            defenseGuildSummaryInfo = new GuildSummaryInfoObject();
        }

        GuildSummaryInfoObject offensiveGuildInfo;
        if (logData.Keys.Contains("offensiveGuildSummary") == true)
        {
            offensiveGuildInfo = new GuildSummaryInfoObject(JsonMapper.ToObject(logData["offensiveGuildSummary"].ToString()));
        }
        else
        {
            offensiveGuildInfo = new GuildSummaryInfoObject();
        }

        dbm.enemyTribeInfo = defenseTribalInfo;
        dbm.tribeInfoBackup = offensiveTribalInfo;
        dbm.enemyGuildSummary = defenseGuildSummaryInfo;
        dbm.backupGuildSummary = offensiveGuildInfo;

        List<int> offensDinoSkins = new List<int>();
        if (logData.Keys.Contains("skinsList") == true)
        {
            JsonData jsonDinoSkins = JsonMapper.ToObject(logData["skinsList"].ToString());
            for (int i = 0; i < jsonDinoSkins.Count; ++i)
            {
                // Each skin entry is cast straight to int.
                offensDinoSkins.Add((int)jsonDinoSkins[i]);
            }
        }

        Dictionary<string, float> houseStatusDown = new Dictionary<string, float>();
        if (logData.Keys.Contains("houseStatusDown") == true)
        {
            JsonData jsonStatusDown = JsonMapper.ToObject(logData["houseStatusDown"].ToString());
            // Values go through ToString and Convert.ToSingle, so both numbers and numeric strings
            // are accepted; a repeated key makes Add throw.
            foreach (string keyString in jsonStatusDown.Keys)
            {
                houseStatusDown.Add(keyString, System.Convert.ToSingle(jsonStatusDown[keyString].ToString()));
            }
        }
        else // 하위 호환성
        {
            // Without stored values, every defence tower house gets status 1, keyed by its id as a
            // string.
            for (int i = 0; i < defenseTribalInfo.houses.Count; ++i)
            {
                if (PVPHouseCreateManger.checkDefenceTowerType((HouseType)defenseTribalInfo.houses[i].type) == true)
                {
                    houseStatusDown.Add(defenseTribalInfo.houses[i].id.ToString(), 1f);
                }
            }
        }

        Dictionary<string, float> houseDamageLevel = new Dictionary<string, float>();
        if (logData.Keys.Contains("houseDamageLevel") == true)
        {
            JsonData damageLevel = JsonMapper.ToObject(logData["houseDamageLevel"].ToString());
            foreach (string keyString in damageLevel.Keys)
            {
                houseDamageLevel.Add(keyString, System.Convert.ToSingle(damageLevel[keyString].ToString()));
            }
        }
        else
        {
            // Likewise, every defence tower house gets damage level 0 by default.
            for (int i = 0; i < defenseTribalInfo.houses.Count; ++i)
            {
                if (PVPHouseCreateManger.checkDefenceTowerType((HouseType)defenseTribalInfo.houses[i].type) == true)
                {
                    houseDamageLevel.Add(defenseTribalInfo.houses[i].id.ToString(), 0);
                }
            }
        }


        dbm.backupDinoSkinsList = offensDinoSkins;

        // The full string is parsed again only for its result, whose coins, summon points and
        // house coins feed pvpSetInfoObject below.
        ReplayInfoObject serverReplayLog = new ReplayInfoObject(listString);

		// The seed defaults to -1 and gameplay to an empty string when absent.
		dbm.replayInfo = new ReplayInfoObject(defenseTribalInfo, offensiveTribalInfo, JsonToValue.Int(logData, "seed", -1), JsonToValue.String(logData, "gameplay", string.Empty), null, 
													  defenseGuildSummaryInfo, offensiveGuildInfo, offensDinoSkins, houseStatusDown, houseDamageLevel);

		// Both sides get empty names and id -1.
		dbm.replayInfo.setAttacker(string.Empty, string.Empty, string.Empty, -1);
		dbm.replayInfo.setDefender(string.Empty, string.Empty, string.Empty, -1);

        Debug.Log(dbm.replayInfo.ToString());
		
		dbm.pvpSetInfoObject = new PvPSetInfoObject(-1, 9, string.Empty, "-1", 0, 0, 0, 0, 
		                                    serverReplayLog.result.coin, serverReplayLog.result.coin, serverReplayLog.result.summonPoint, serverReplayLog.result.summonPoint, string.Empty, serverReplayLog.result.houseCoin.ToArray(), new ItemInfoObject[0], new ItemInfoObject[0], new ItemInfoObject[0], new ItemInfoObject[0], false);
    }
}
