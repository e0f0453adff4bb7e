/*
 * Records what a PvP match needs for replay and packs it into one JSON string. setTribeInfo and
 * the other setters fill snapshot fields before or during the match. recordSoldierTime,
 * buttonAction and ghostFiePostionMake append events as play goes on. creatActionJsonString then
 * calls createRePlayData, which turns each piece into its own JSON text under a fixed key, and
 * serializes that dictionary. The packing step reads the live PVPGameManager runtime and
 * DatabaseManager settings, so it must run while the match's dino and its create manager still
 * exist.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class SaveGamePlay : MonoBehaviour {


    public string gamePlayString;
    private string defenseInfoString;
    private string offensiveInfoString;
    private int randomSeed;
    private List<float> ghostFires = new List<float>();
    private TribalInfoObject defenseInfo;
    private TribalInfoObject offensiveInfo;
    private GuildSummaryInfoObject offensiveGuildSummaryInfoObject;
    private GuildSummaryInfoObject defenseGuildSummaryInfoObject;
    private List<ButtonSaveInfo> actionList = new List<ButtonSaveInfo>();
    private PvPresultInfoObject resultInfoObject;
    private GameResultInfo gameResultInfo;
    private List<int> skinsList = new List<int>();
    public string soldierDeadTimeRecord = string.Empty;
    private List<int> randomList = new List<int>();
    /// <summary>
    /// Both house dictionaries are replaced by fresh copies in setTribeInfo, so later edits to the
    /// caller's dictionaries do not reach the replay.
    /// </summary>
    private Dictionary<string, float> houseStatusDown = new Dictionary<string, float>();
    private Dictionary<string, float> houseDamageLevel = new Dictionary<string, float>();
    
	// Use this for initialization
	void Start () {
        
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
    /// <summary>
    /// Appends rather than replaces, so calling this twice stores both lists one after the other.
    /// </summary>
    public void setRandomList(List<int> list)
    {
        randomList.AddRange(list);
    }
    /// <summary>
    /// Builds trimmed snapshots of both tribes and serializes each to JSON at once, so the stored
    /// strings are fixed at call time. The guild summaries are kept as references and serialized
    /// only in createRePlayData. The defense side keeps people, houses, blessings and the dinos
    /// equipped in its houses. The offense side keeps only dinos[0], the dinos and people equipped
    /// on it, and dinoZoos[0], so both lists must be non-empty. Every field passed as a literal
    /// zero or empty array is left out of the replay. skinsList is appended to, not replaced.
    /// </summary>
    public void setTribeInfo(TribalInfoObject offensiveTribalInfo, TribalInfoObject defenseTribalInfo, GuildSummaryInfoObject offensiveGuildSummaryInfoObject, GuildSummaryInfoObject defenseGuildSummaryInfoObject, List<int> skinsList, Dictionary<string, float> houseStatusDownList, Dictionary<string, float> houseDamageLevelList) {
        List<DinoDynamicInfoObject> dinoList = new List<DinoDynamicInfoObject>();
        for (int i = 0; i < defenseTribalInfo.houses.Count; i++) {
            HouseDynamicInfoObject tempHouse = defenseTribalInfo.houses[i];
            List<int> equipDinosList = tempHouse.equipDinoIds;
            for (int k = 0; k < equipDinosList.Count; k++) {
                // Ids of zero or less mark empty equip slots and are skipped; an id with no
                // matching dino adds whatever Find returns.
                if (equipDinosList[k] > 0) {
                    DinoDynamicInfoObject tempDino = defenseTribalInfo.dinos.Find(x => x.id == equipDinosList[k]);
                    dinoList.Add(tempDino);
                }
            }
        }

        //後端紀錄，關於防守方建築的資訊
        defenseInfo = new TribalInfoObject(
        defenseTribalInfo.memberID,
        defenseTribalInfo.plus,
        defenseTribalInfo.country,
        defenseTribalInfo.receiveFriendlyPoint,
        defenseTribalInfo.devoteBandSkillByCoin,
        defenseTribalInfo.coin,
        defenseTribalInfo.vaultLimitLv,
        defenseTribalInfo.friendlyPoint,
        defenseTribalInfo.summonPoint,
        defenseTribalInfo.soulGem,
        defenseTribalInfo.clover,
        defenseTribalInfo.summonGem,
        defenseTribalInfo.freebieToken,
        defenseTribalInfo.hocPoint,
        defenseTribalInfo.meat,
        defenseTribalInfo.grass,
        defenseTribalInfo.fish,
        defenseTribalInfo.shell,
        defenseTribalInfo.wood,
        defenseTribalInfo.stone,
        defenseTribalInfo.honey,
        defenseTribalInfo.dinoLimit,
        defenseTribalInfo.gachaCounter,
        0,
        0L,
        0,
        0L,
        defenseTribalInfo.profitSPstartTime,
        defenseTribalInfo.profitSP,
        defenseTribalInfo.tribalLevel,
        defenseTribalInfo.tribalExp,
        defenseTribalInfo.rank,
        defenseTribalInfo.rankGroup,
        defenseTribalInfo.photoID_Background,
        defenseTribalInfo.photoID_Totem,
        0L,
        0,
        defenseTribalInfo.people.ToArray(),
        defenseTribalInfo.houses.ToArray(),
        new DinoZooInfoObject[0],
        dinoList.ToArray(),
        new Discovery[0],
        new ItemInfoObject[0],
        defenseTribalInfo.blessings.ToArray(),
        new EvoItemProductionInfo[0],
        new int[0],
        defenseTribalInfo.lastRaidDefTime,
        defenseTribalInfo.lastRankDefTime,
        new Dictionary<int, ProduceData>()
        );
        // ToArray already copied the defense dinos into defenseInfo, so the list can be emptied
        // and reused for the offense side.
        dinoList.Clear();
        defenseInfoString = JsonMapper.ToJson(defenseInfo.ToObject());
        this.defenseGuildSummaryInfoObject = defenseGuildSummaryInfoObject;

        //後端紀錄，關於攻擊方建築的資訊
        dinoList.Add(offensiveTribalInfo.dinos[0]);
        //主恐龍自己的裝備
        for (int k = 0; k < offensiveTribalInfo.dinos[0].equipDinoIds.Count; k++) {
            int dinoID = offensiveTribalInfo.dinos[0].equipDinoIds[k];
            if (dinoID > 0) {
                DinoDynamicInfoObject tempDino = offensiveTribalInfo.dinos.Find(x => x.id == dinoID);
                dinoList.Add(tempDino);
            }
        }
        List<People> peopleInformation = new List<People>();
        for (int k = 0; k < offensiveTribalInfo.dinos[0].equipPeopleIds.Count; k++) {
            People tempPeople = offensiveTribalInfo.people.Find(x => x.id == offensiveTribalInfo.dinos[0].equipPeopleIds[k]);
            // Equipped people ids with no match in the tribe's people list are dropped rather than
            // added.
            if (tempPeople != null) {
                peopleInformation.Add(tempPeople);
            }
        }
        offensiveInfo = new TribalInfoObject(
       offensiveTribalInfo.memberID,
       offensiveTribalInfo.plus,
       offensiveTribalInfo.country,
       offensiveTribalInfo.receiveFriendlyPoint,
       offensiveTribalInfo.devoteBandSkillByCoin,
       offensiveTribalInfo.coin,
       offensiveTribalInfo.vaultLimitLv,
       offensiveTribalInfo.friendlyPoint,
       offensiveTribalInfo.summonPoint,
       offensiveTribalInfo.soulGem,
       offensiveTribalInfo.clover,
       offensiveTribalInfo.summonGem,
       offensiveTribalInfo.freebieToken,
       offensiveTribalInfo.hocPoint,
       offensiveTribalInfo.meat,
       offensiveTribalInfo.grass,
       offensiveTribalInfo.fish,
       offensiveTribalInfo.shell,
       offensiveTribalInfo.wood,
       offensiveTribalInfo.stone,
       offensiveTribalInfo.honey,
       offensiveTribalInfo.dinoLimit,
       offensiveTribalInfo.gachaCounter,
       0,
       0L,
       0,
       0L,
       offensiveTribalInfo.profitSPstartTime,
       offensiveTribalInfo.profitSP,
       offensiveTribalInfo.tribalLevel,
       offensiveTribalInfo.tribalExp,
       offensiveTribalInfo.rank,
       offensiveTribalInfo.rankGroup,
       offensiveTribalInfo.photoID_Background,
       offensiveTribalInfo.photoID_Totem,
       0L,
       0,
       peopleInformation.ToArray(),
       new HouseDynamicInfoObject[0],
       new DinoZooInfoObject[] { offensiveTribalInfo.dinoZoos[0] },
       dinoList.ToArray(),
       new Discovery[0],
       new ItemInfoObject[0],
       offensiveTribalInfo.blessings.ToArray(),
       new EvoItemProductionInfo[0],
       new int[0],
       offensiveTribalInfo.lastRaidDefTime,
       offensiveTribalInfo.lastRankDefTime,
       new Dictionary<int, ProduceData>()
       );

        offensiveInfoString = JsonMapper.ToJson(offensiveInfo.ToObject());

        this.offensiveGuildSummaryInfoObject = offensiveGuildSummaryInfoObject;
        this.skinsList.AddRange(skinsList);

        this.houseStatusDown = new Dictionary<string, float>(houseStatusDownList);
        this.houseDamageLevel = new Dictionary<string,float>(houseDamageLevelList);
    }
    public void setresultInfo(GameResultInfo result) {
        this.gameResultInfo = result;
    }
    /// <summary>
    /// Seeds Unity's global random generator with a value that changes once every 100 seconds.
    /// DateTime.Now.Ticks counts 100 ns steps since year 1; as a TimeSpan that is about 6.38e10
    /// seconds, and dividing by 100 gives about 638,000,000, which fits in an int. The seed is
    /// stored so the replay can restore the same sequence.
    /// </summary>
    public void setRandomSeed() {
        System.TimeSpan unixTickTime =new System.TimeSpan(System.DateTime.Now.Ticks);
        randomSeed = (int)(unixTickTime.TotalSeconds / 100);
        Random.seed = randomSeed;
    }
    public void ghostFiePostionMake(float position) {
        ghostFires.Add(position);
    }

    /// <summary>
    /// Builds a comma-joined list of JSON-like fragments with no surrounding brackets, and
    /// soldierName is inserted without quotes. For example, ("3", 120) then ("5", 300) gives
    /// {"ID":3,"Time":120},{"ID":5,"Time":300}.
    /// </summary>
    public void recordSoldierTime(string soldierName, int deathFrame) {
        if (!string.IsNullOrEmpty(soldierDeadTimeRecord)) soldierDeadTimeRecord += ",";
        soldierDeadTimeRecord += "{\"ID\":" + soldierName + ",\"Time\":" + deathFrame + "}";
    }

    public void buttonAction(ButtonSaveInfo info) {
        actionList.Add(info);
    }

    /// <summary>
    /// Returns the runtime dino's x position, capped at 0, followed by the recorded ghost fire
    /// positions. For example, dino x = 2.5 gives 0 and dino x = -4 gives -4. The dino value stays
    /// first and is not sorted in with the others. ghostFires itself is sorted ascending in place,
    /// so the field stays sorted after any call.
    /// </summary>
    public List<float> getGhostFireList() {
        List<float> tempList = new List<float>();
        PVPDino dino = PVPGameManager.getRuntime().dino;
        if (dino != null) {
            float dinoPosition = dino.transform.position.x > 0 ? 0 : dino.transform.position.x;
            tempList.Add(dinoPosition);
        }
        ghostFires.Sort();
        tempList.AddRange(ghostFires);
        return tempList;
    }
    public string creatActionJsonString() {

        // Each dictionary value is already JSON text, so the result nests JSON documents as string
        // values.
        string tempString  = JsonMapper.ToJson(createRePlayData());
        saveRePlayData(tempString);
        return tempString;
    }
    /// <summary>
    /// Always adds GhostFires, seed, gameplay, randomList, both house dictionaries and the five
    /// runtime-check entries. defenseInfo, offensiveInfo, both guild summaries and result are added
    /// only when they were set, and skinsList only when non-empty. Each key is added once, so
    /// Dictionary.Add cannot hit a duplicate key here.
    /// </summary>
    public Dictionary<string, string> createRePlayData() {
        Dictionary<string, string> tempDicionary = new Dictionary<string, string>();
        string ghostFireString = JsonMapper.ToJson(getGhostFireList());
        tempDicionary.Add("GhostFires", ghostFireString);
        tempDicionary.Add("seed", this.randomSeed.ToString());
        if (defenseInfo != null) {
            tempDicionary.Add("defenseInfo", this.defenseInfoString);
        }
        if (this.defenseGuildSummaryInfoObject != null) {
            tempDicionary.Add("defenseGuildSummary", JsonMapper.ToJson(this.defenseGuildSummaryInfoObject.ToObject()));
        }
        if (offensiveInfo != null) {
            tempDicionary.Add("offensiveInfo", this.offensiveInfoString);
        }
        if (this.offensiveGuildSummaryInfoObject != null) {
            tempDicionary.Add("offensiveGuildSummary", JsonMapper.ToJson(this.offensiveGuildSummaryInfoObject.ToObject()));
        }
        string gameplayString = JsonMapper.ToJson(actionList);
        tempDicionary.Add("gameplay", gameplayString);
        if (gameResultInfo != null) {
            string result = gameResultInfo.ToObject().ToJson();
            tempDicionary.Add("result", result);
        }

        if (skinsList.Count != 0)
            tempDicionary.Add("skinsList", JsonMapper.ToJson(skinsList));
        tempDicionary.Add("randomList", JsonMapper.ToJson(randomList));
        tempDicionary.Add("houseStatusDown", JsonMapper.ToJson(houseStatusDown));
        tempDicionary.Add("houseDamageLevel", JsonMapper.ToJson(houseDamageLevel));

        // Unlike getGhostFireList, this part uses mgr.dino without a null check, so a dino must be
        // present when the replay is packed.
        PVPGameManager mgr = PVPGameManager.getRuntime();
        tempDicionary.Add("APC", mgr.dino.checkAngerPointHaveCheat().ToString());
        // Looks up the static settings of the dino made by pvpDinoCreateManager, then uses its
        // abilityID for the DSkillI entry below.
        DinoStaticInfoObject info = DatabaseManager.getRuntime().dinoSettings[mgr.pvpDinoCreateManager.dinoInfo.staticDataID];
        tempDicionary.Add("DIC", mgr.dino.checkDinoInfoHaveCheat().ToString());
        tempDicionary.Add("DHC", mgr.dino.checkDinoHpHaveCheat().ToString());
        tempDicionary.Add("DI", JsonMapper.ToJson(info));
        tempDicionary.Add("DSkillI", DatabaseManager.getRuntime().abilitySettings[info.abilityID].ToJsonString());
        return tempDicionary;
    }

    public void saveRePlayData(string dataList) {
    }
    
}
