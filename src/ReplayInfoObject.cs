/*
 * Rebuilds a recorded battle for playback. It holds both sides' tribe data and guild summaries,
 * the random seed and random values, the recorded button presses, the attacking units' skins, and
 * two per-house dictionaries. Data arrives either as ready-made objects or as JSON; a JSON string
 * is parsed first. Both paths turn the serialized button log into ButtonSaveInfo entries through
 * setActionList. No constructor sets the player display info, so setAttacker and setDefender
 * supply it afterwards.
 */
using System;
using System.Collections.Generic;
using LitJson;

public class PvPReplayPlayerInfo
{
    public string memberName;
    public string memberCountryName;
    public string img;
    public int photoID_Totem;

    public PvPReplayPlayerInfo(String name, string countryName, string img, int photoID_Totem)
    {
        memberName = name;
        memberCountryName = countryName;
        this.img = img;
        this.photoID_Totem = photoID_Totem;
    }
}

public class ReplayInfoObject
{
    public long pvpid;
    public PvPReplayPlayerInfo attacker { get; private set; }
    public PvPReplayPlayerInfo defender { get; private set; }
    public TribalInfoObject defenseInfo;
    public GuildSummaryInfoObject defenseGuildSummary;
    public TribalInfoObject offensiveInfo;
    public GuildSummaryInfoObject offensiveGuildSummary;
    public GameResultInfo result;
    public int randomSeed;
    public List<int> offensDinoSkins = new List<int>();
    public List<ButtonSaveInfo> buttonActionList = new List<ButtonSaveInfo>();
    public List<int> randomList = new List<int>();
    /// <summary>
    /// Keyed by house id in text form. When JSON lacks the data, init puts 1 here for each defence
    /// tower, and houseDamageLevel gets 0.
    /// </summary>
    public Dictionary<string, float> houseStatusDown = new Dictionary<string, float>();
    public Dictionary<string, float> houseDamageLevel = new Dictionary<string, float>();
    /// <summary>
    /// Copies the skin list and both dictionaries entry by entry, so later changes to the caller's
    /// collections do not reach this object. The tribe, guild and result objects are kept by
    /// reference.
    /// </summary>
    public ReplayInfoObject(TribalInfoObject defenseInfo, TribalInfoObject offensiveInfo, int seed, string buttonAction, GameResultInfo result,
                            GuildSummaryInfoObject defenseGuildSummary, GuildSummaryInfoObject offensiveGuildSummary, List<int> offensDinoSkins,
                            Dictionary<string, float> houseStatusDown, Dictionary<string, float> houseDamageLevel
        )
    {
        this.defenseInfo = defenseInfo;
        this.offensiveInfo = offensiveInfo;
        this.result = result;
        this.randomSeed = seed;
        // buttonAction must be a JSON array string, and each of its elements becomes one appended
        // action.
        setActionList(buttonAction);

        this.defenseGuildSummary = defenseGuildSummary;
        this.offensiveGuildSummary = offensiveGuildSummary;
        this.offensDinoSkins.AddRange(offensDinoSkins);
        foreach (KeyValuePair<string, float> item in houseStatusDown)
        {
            this.houseStatusDown.Add(item.Key, item.Value);
        }
        foreach (KeyValuePair<string, float> item in houseDamageLevel)
        {
            this.houseDamageLevel.Add(item.Key, item.Value);
        }
    }

    public ReplayInfoObject(JsonData jData)
    {
        init(jData);
    }

    public ReplayInfoObject(string jString)
    {
        JsonData jData = JsonMapper.ToObject(jString);
        init(jData);
    }

    /// <summary>
    /// Only appends to collections created at declaration, so it expects a fresh object. A second
    /// call would duplicate list entries, and Dictionary.Add would throw on keys already present.
    /// </summary>
    public void init(JsonData jData)
    {
        if (jData.Keys.Contains("defenseInfo"))
        {
            // Nested objects are turned back into text with ToString and parsed again before
            // reaching their constructors.
            defenseInfo = new TribalInfoObject(JsonMapper.ToObject(jData["defenseInfo"].ToString()));
        }
        if (jData.Keys.Contains("offensiveInfo"))
        {
            offensiveInfo = new TribalInfoObject(JsonMapper.ToObject(jData["offensiveInfo"].ToString()));
        }
        if (jData.Keys.Contains("defenseGuildSummary"))
        {
            defenseGuildSummary = new GuildSummaryInfoObject(JsonMapper.ToObject(jData["defenseGuildSummary"].ToString()));
        }
        else
        {
            // A missing guild summary becomes an empty GuildSummaryInfoObject. The tribe and
            // result fields, by contrast, stay null when their keys are absent.
            defenseGuildSummary = new GuildSummaryInfoObject();
        }
        if (jData.Keys.Contains("offensiveGuildSummary"))
        {
            offensiveGuildSummary = new GuildSummaryInfoObject(JsonMapper.ToObject(jData["offensiveGuildSummary"].ToString()));
        }
        else
        {
            offensiveGuildSummary = new GuildSummaryInfoObject();
        }
        randomSeed = JsonToValue.Int(jData, "seed", Database.INVALID);
        if (jData.Keys.Contains("gameplay"))
        {
            setActionList(JsonToValue.String(jData, "gameplay", string.Empty));
        }
        if (jData.Keys.Contains("result"))
        {
            // "result" is read as a string that contains JSON, not as a nested object, and is then
            // parsed.
            result = new GameResultInfo(JsonMapper.ToObject(JsonToValue.String(jData, "result", string.Empty)));
        }
        if (jData.Keys.Contains("skinsList"))
        {
            JsonData jdataSkins = JsonMapper.ToObject(jData["skinsList"].ToString());
            for (int i = 0; i < jdataSkins.Count; i += 1)
            {
                offensDinoSkins.Add((int)jdataSkins[i]);
            }
        }
        if (jData.Keys.Contains("randomList"))
        {
            JsonData jdataRandomList = JsonMapper.ToObject(jData["randomList"].ToString());
            for (int i = 0; i < jdataRandomList.Count; i += 1)
            {
                randomList.Add((int)jdataRandomList[i]);
            }
        }
        if (jData.Keys.Contains("houseStatusDown"))
        {
            JsonData jdataStatusDown = JsonMapper.ToObject(jData["houseStatusDown"].ToString());
            foreach (string key in jdataStatusDown.Keys)
            {
                // Each value goes through its text form and Convert.ToSingle, so both integer and
                // decimal JSON numbers become floats.
                houseStatusDown.Add(key, Convert.ToSingle(jdataStatusDown[key].ToString()));
            }
        }
        else
        {
            // Gives each defending house that checkDefenceTowerType accepts the value 1. This
            // relies on "defenseInfo" having been present, so that defenseInfo is set, and a
            // repeated house id would make Add throw.
            for (int i = 0; i < this.defenseInfo.houses.Count; i++)
            {
                if (PVPHouseCreateManger.checkDefenceTowerType((HouseType)(this.defenseInfo.houses[i].type)))
                {
                    houseStatusDown.Add(this.defenseInfo.houses[i].id.ToString(), 1f);
                }
            }
        }
        if (jData.Keys.Contains("houseDamageLevel"))
        {
            JsonData jdataStatusDown = JsonMapper.ToObject(jData["houseDamageLevel"].ToString());
            foreach (string key in jdataStatusDown.Keys)
            {
                houseDamageLevel.Add(key, Convert.ToSingle(jdataStatusDown[key].ToString()));
            }
        }
        else
        {
            for (int i = 0; i < this.defenseInfo.houses.Count; i++)
            {
                if (PVPHouseCreateManger.checkDefenceTowerType((HouseType)(this.defenseInfo.houses[i].type)))
                {
                    houseDamageLevel.Add(this.defenseInfo.houses[i].id.ToString(), 0f);
                }
            }
        }
    }

    private void setActionList(string buttonAction)
    {
        JsonData jdataButton = JsonMapper.ToObject(buttonAction);
        for (int i = 0; i < jdataButton.Count; i += 1)
        {
            JsonData _data = jdataButton[i];
            // Accepts either the long key names or the short forms "bType", "bPT" and "bV". The
            // long name wins when both are present, and a value missing under both becomes 0. For
            // example, {"bType":2,"bPT":150} gives type 2, time 150 and value 0.
            int _type = _data.Keys.Contains("buttonType") ? JsonToValue.Int(_data, "buttonType", 0) : JsonToValue.Int(_data, "bType", 0);
            int _times = _data.Keys.Contains("buttonPressTime") ? JsonToValue.Int(_data, "buttonPressTime", 0) : JsonToValue.Int(_data, "bPT", 0);
            int _value1 = _data.Keys.Contains("buttonValueCount") ? JsonToValue.Int(_data, "buttonValueCount", 0) : JsonToValue.Int(_data, "bV", 0);
            // The integer is cast to ButtonSaveType without checking that it names a defined
            // member.
            ButtonSaveInfo action = new ButtonSaveInfo((ButtonSaveInfo.ButtonSaveType)_type, _times, _value1);
            buttonActionList.Add(action);
        }
    }

    public void setAttacker(String name, string countryName, string img, int phptoID_Totem)
    {
        // Replaces any earlier attacker info; setDefender does the same for the other side.
        attacker = new PvPReplayPlayerInfo(name, countryName, img, phptoID_Totem);
    }

    public void setDefender(String name, string countryName, string img, int phptoID_Totem)
    {
        defender = new PvPReplayPlayerInfo(name, countryName, img, phptoID_Totem);
    }
}
