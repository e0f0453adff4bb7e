/*
 * Holds one entry of a battle log between the player and an opponent. It covers participant ids,
 * the opponent's profile, the attack type, coin and rank changes for both sides, replay
 * availability and a list of float values. The JSON constructor maps server keys such as
 * "opnName", "atkType" and "ghostFires" onto init's parameters. init copies them into the fields,
 * casts the attack code to attackTypeSet and appends the float values. isRaidMode and isRankMode
 * then sort the entry by its attack type.
 */
using System;
using System.Collections.Generic;
using LitJson;

[Serializable]
public class PvPlogSummaryInfoObject
{
    /// <summary>
    /// Numeric attack codes. Values 1 to 3 are the raid variants and 4 to 6 the rank variants,
    /// which is exactly what isRaidMode and isRankMode test.
    /// </summary>
    public enum attackTypeSet : int
    {
        raidNormal = 1, 
        raidRevenge = 2,  
        raidTryAgain = 3,
        rankNormal = 4,
        rankRevenge = 5,
        rankTryAgain = 6,
        Friendy = 7,
    }
    public long pvpID;
    public int attackerID;
    public int defenderID;
    public string opponentName;
    public string opponentCountryName;
    public int opponentCountry;
    public int opponentLv;
    public string opponentImage;
    public int opponentTotemId;
    public string opponentGuildName;
    public attackTypeSet attackType;
    public int dinoSkinID;
    public int dinoLv;
    public int element;
    public int result;
    public long startTime;
    public int atkAddCoin;
    public int atkAddRank;
    public int defAddCoin;
    public int defAddRank;
    public int revengeCost;
    public bool canTryAgain;
    /// <summary>
    /// init overwrites haveReplay, but no constructor here touches isLoadReplayCorrect, so it stays
    /// true until other code changes it.
    /// </summary>
    public bool haveReplay = false;
    public bool isLoadReplayCorrect = true;
    /// <summary>
    /// Starts empty and is only ever appended to, so when init receives a null array the list stays
    /// empty rather than becoming null.
    /// </summary>
    public List <float> ghostfires = new List<float>();

    public PvPlogSummaryInfoObject()
    {

    }

    public PvPlogSummaryInfoObject(long pvpID, int attackerID, int defenderID, string opponentName, string opponentCountryName, string opponentImage, int opponentTotemId, int opponentCountry,
                                   int opponentLv, string opponentGuildName, int attackType, int dinoSkinID, int dinoLv, int result, long startTime, int atkAddCoin, int atkAddRank, int defAddCoin, int defAddRank, int revengeCost, bool canTryAgain, float[] ghostfires, bool haveReplay)
    {
        init(pvpID, attackerID, defenderID, opponentName, opponentCountryName, opponentImage, opponentTotemId, opponentCountry, opponentLv, opponentGuildName, attackType, dinoSkinID, dinoLv, element, result, startTime, atkAddCoin, atkAddRank, defAddCoin, defAddRank, revengeCost, canTryAgain, ghostfires, haveReplay);
    }

    public PvPlogSummaryInfoObject(JsonData json)
    {
        // Missing keys fall back to Database.INVALID for numbers, an empty string for text and
        // Database.NORMAL_BOOLEAN for flags. Two keys differ: "element" defaults to 0, and
        // "ghostFires" defaults to null, which init then skips.
        init(JsonToValue.Long(json, "id", Database.INVALID),
             JsonToValue.Int(json, "attackerId", Database.INVALID),
             JsonToValue.Int(json, "defendId", Database.INVALID),
             JsonToValue.String(json, "opnName", string.Empty),
             JsonToValue.String(json, "opnCountryName", string.Empty),
             JsonToValue.String(json, "opnImg", string.Empty),
             JsonToValue.Int(json, "opnTotem", Database.INVALID),
             JsonToValue.Int(json, "opnCountry", Database.INVALID),
             JsonToValue.Int(json, "opnTribalLv", Database.INVALID),
             JsonToValue.String(json, "opnBandName", string.Empty),
             JsonToValue.Int(json, "atkType", Database.INVALID),
             JsonToValue.Int(json, "skinId", Database.INVALID),
             JsonToValue.Int(json, "dinoLv", Database.INVALID),
             JsonToValue.Int(json, "element", 0),
             JsonToValue.Int(json, "result", Database.INVALID),
             JsonToValue.Long(json, "startTime", Database.INVALID),
             JsonToValue.Int(json, "attAddCoin", Database.INVALID),
             JsonToValue.Int(json, "attAddRank", Database.INVALID),
             JsonToValue.Int(json, "defAddCoin", Database.INVALID),
             JsonToValue.Int(json, "defAddRank", Database.INVALID),
             JsonToValue.Int(json, "revengeCost", Database.INVALID),
             JsonToValue.Bool(json, "canTryAgain", Database.NORMAL_BOOLEAN),
             JsonToValue.FloatArray(json, "ghostFires", null),
             JsonToValue.Bool(json, "replay", Database.NORMAL_BOOLEAN)
             );
    }

    private void init(long pvpID, int attackerID, int defenderID, string opponentName, string opponentCountryName, string opponentImage, int opponentTotemId, int opponentCountry,
                      int opponentLv, string opponentGuildName, int attackType, int dinoSkinID, int dinoLv, int element, int result, long startTime, int atkAddCoin, int atkAddRank, int defAddCoin, int defAddRank, int revengeCost, bool canTryAgain, float[] ghostfires, bool haveReplay)
    {
        this.pvpID = pvpID;
        this.attackerID = attackerID;
        this.defenderID = defenderID;
        this.opponentName = opponentName;
        this.opponentCountryName = opponentCountryName;
        this.opponentImage = opponentImage;
        this.opponentTotemId = opponentTotemId;
        this.opponentCountry = opponentCountry;
        this.opponentLv = opponentLv;
        this.opponentGuildName = opponentGuildName;
        // The cast does not validate its input. A code outside 1 to 7 is stored as an undefined
        // enum value, and both isRaidMode and isRankMode return false for it.
        this.attackType = (attackTypeSet)attackType;
        this.dinoSkinID = dinoSkinID;
        this.dinoLv = dinoLv;
        this.element = element;
        this.result = result;
        this.startTime = startTime;
        this.atkAddCoin = atkAddCoin;
        this.atkAddRank = atkAddRank;
        this.defAddCoin = defAddCoin;
        this.defAddRank = defAddRank;
        this.revengeCost = revengeCost;
        this.canTryAgain = canTryAgain;
        // JSON without "ghostFires" arrives here as null, and this check keeps AddRange from
        // throwing ArgumentNullException.
        if (ghostfires != null)
            this.ghostfires.AddRange(ghostfires);
        this.haveReplay = haveReplay;
    }
    public bool isRaidMode()
    {
        // True only for codes 1, 2 and 3. Friendy (7) belongs to neither mode, so an entry can
        // return false from both this check and isRankMode.
        return attackType == attackTypeSet.raidNormal || attackType == attackTypeSet.raidRevenge || attackType == attackTypeSet.raidTryAgain;
    }
    public bool isRankMode()
    {
        return attackType == attackTypeSet.rankNormal || attackType == attackTypeSet.rankRevenge || attackType == attackTypeSet.rankTryAgain;
    }
}
