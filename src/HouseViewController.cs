/*
 * Defines data holders that are built either from explicit values or from LitJson JsonData
 * objects, and most of them send both paths through one private init so the field assignments live
 * in one place. Most JSON constructors pass a fallback (often -1) for each key, and they build
 * nested arrays or lists only when the key is present, otherwise leaving them empty. The nation
 * war dynamic object also derives results from its per-row scores: for each row it works out which
 * nations lead, then ranks the three nations by rows led and then by total score. PvPSetInfoObject
 * gathers six JSON reward arrays into four lists, and fillinRewards can trim it according to its
 * PvP mode.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class MemberCashInfoObject
{
    public string itemId;
    public int num;

    public MemberCashInfoObject() { }
    public MemberCashInfoObject(string itemId, int num)
    {
        this.init(itemId, num);
    }
    public MemberCashInfoObject(LitJson.JsonData json)
    {
        // Passes an empty string and -1 as the fallbacks for itemId and num.
        init(LitJson.JsonToValue.String(json, "itemId", string.Empty), LitJson.JsonToValue.Int(json, "num", -1));
    }
    private void init(string itemId, int num)
    {
        this.itemId = itemId;
        this.num = num;
    }
}

/// <summary>
/// Mission record whose JSON keys do not all match the field names; the JSON constructor below
/// gives the mapping.
/// </summary>
[Serializable]
public class MissionStaticInfoObject
{
	public int taskID = 0;
	public int groupID = 0;
	public int groupSort = 0;
	public int groupType = 0;
	public int guideSort = 0;
	public int globalSort = 0;
	public int initCount = 0;
	public int maxCount = 0;
	public List<ItemInfoObject> rewards = new List<ItemInfoObject>();

    public MissionStaticInfoObject() { }
	public MissionStaticInfoObject(int taskID, int groupID, int groupSort, int groupType, int guideSort, int globalSort, int initCount, int maxCount, ItemInfoObject[] rewards)
    {
        this.init(taskID, groupID, groupSort, groupType, guideSort, globalSort, initCount, maxCount, rewards);
    }
    public MissionStaticInfoObject(LitJson.JsonData json)
    {
        ItemInfoObject[] itemInfoObjects;
        // Without a "gifts" key the mission gets an empty reward array rather than null, so
        // rewards is never null after construction.
        if (((System.Collections.IDictionary) json).Contains("gifts")) {
            itemInfoObjects = new ItemInfoObject[json["gifts"].Count];
            for (int i = 0; i < json["gifts"].Count; i++)
            {
                itemInfoObjects[i] = new ItemInfoObject(
                    LitJson.JsonToValue.Int(json["gifts"][i], "type", -1),
                    LitJson.JsonToValue.Int(json["gifts"][i], "amount", -1),
                    1f
                );
            }
        } else {
            itemInfoObjects = new ItemInfoObject[0];
        }

		// Key mapping: id to taskID, groupId to groupID, recommendSort to guideSort, init to
		// initCount and parameter to maxCount, each with -1 as its fallback.
		init(LitJson.JsonToValue.Int(json, "id", -1), LitJson.JsonToValue.Int(json, "groupId", -1), LitJson.JsonToValue.Int(json, "groupSort", -1), LitJson.JsonToValue.Int(json, "groupType", -1), LitJson.JsonToValue.Int(json, "recommendSort", -1), LitJson.JsonToValue.Int(json, "globalSort", -1), LitJson.JsonToValue.Int(json, "init", -1), LitJson.JsonToValue.Int(json, "parameter", -1), itemInfoObjects
        );
    }
	private void init(int taskID, int groupID, int groupSort, int groupType, int guideSort, int globalSort, int initCount, int maxCount, ItemInfoObject[] rewards)
    {
		this.taskID = taskID;
		this.groupID = groupID;
		this.groupSort = groupSort;
		this.groupType = groupType;
		this.guideSort = guideSort;
		this.globalSort = globalSort;
		this.initCount = initCount;
		this.maxCount = maxCount;
        // AddRange appends to the list made by the field initializer, so a single init call leaves
        // rewards holding exactly the given array.
        this.rewards.AddRange(rewards);
    }
}

[Serializable]
public class NationWarDymanicInfoObject
{
    /// <summary>
    /// One row per entry. Row 0 is left out of every tally in updateScoreResult. Rows from index 1
    /// on are read at indexes 0 to 2, one score for each of the three nations.
    /// </summary>
    public int[][] scores;

    public int nationWarTimes;
    public int wins;
    public int rankingPoints;
    public int standings;

    public NationWarDymanicInfoObject() { }

    public NationWarDymanicInfoObject(int[][] scores, int nationWarTimes, int wins, int rankingPoints, int standings)
    {
        init(scores, nationWarTimes, wins, rankingPoints, standings);
    }
    public NationWarDymanicInfoObject(LitJson.JsonData json)
    {
        int[][] scoreArray;
        if (((System.Collections.IDictionary) json).Contains ("nationScores")) {
            // Copies the JSON nested arrays into a jagged int array, keeping the length of each
            // row.
            scoreArray = new int[json ["nationScores"].Count][];
            for (int i = 0; i < json["nationScores"].Count; i++) {
                scoreArray[i] = new int[json["nationScores"][i].Count];
                for (int j = 0; j < json["nationScores"][i].Count; j++) {
                    scoreArray[i][j] = (int) json["nationScores"][i][j];
                }
            }
        } else {
            // With no "nationScores" key the array holds a single empty row, so Length is 1 and
            // updateScoreResult returns early, leaving every derived array zeroed.
            scoreArray = new int[1][];
            scoreArray[0] = new int[0];
        }

        // Logs each row from index 1 on as a comma-separated line, which matches the rows that
        // updateScoreResult tallies.
        if (GlobalSettings.debug) {
            for (int i = 1; i < scoreArray.Length; i++) {
                string a = string.Empty;
                for (int j = 0; j < scoreArray[i].Length; j++) {
                    a += scoreArray[i][j] + ", ";
                }
                Debug.Log(a);
            }
        }

        init(
            scoreArray,
            LitJson.JsonToValue.Int(json, "nationWarTimes", -1),
            LitJson.JsonToValue.Int(json, "wins", -1),
            LitJson.JsonToValue.Int(json, "rankingPoints", -1),
            LitJson.JsonToValue.Int(json, "standings", -1)
        );
    }

    /// <summary>
    /// One byte per score row, where bit j marks nation j as leading that row. It is 0 for row 0
    /// and for rows where all three nations tie.
    /// </summary>
    public byte[] dominate{ get; private set; }
    /// <summary>
    /// One-based standings for nations 0 to 2. Nations with equal ranking keys share a standing,
    /// and the next distinct key gets the next number.
    /// </summary>
    public int[] nationStandings{ get; private set; }
    public int[] nationTotalScores{ get; private set; }
    public int[] nationStationCount{ get; private set; }
    /// <summary>
    /// Calls updateScoreResult last, so the derived arrays always match the scores that were just
    /// stored.
    /// </summary>
    private void init(int[][] scores, int nationWarTimes, int wins, int rankingPoints, int standings)
    {
        this.scores = scores;
        this.nationWarTimes = nationWarTimes;
        this.wins = wins;
        this.rankingPoints = rankingPoints;
        this.standings = standings;
        updateScoreResult();
    }

    /// <summary>
    /// Rebuilds dominate, nationStandings, nationTotalScores and nationStationCount from scores. It
    /// is public so callers can recompute after changing scores in place. Each call allocates fresh
    /// arrays, so earlier references held by callers keep their old values.
    /// </summary>
    public void updateScoreResult ()
    {
        dominate = new byte[scores.Length];
        nationStandings = new int[3];
        nationTotalScores = new int[3];
        nationStationCount = new int[3];
        // Zero or one rows means no tallyable data, so the fresh zeroed arrays are kept as they
        // are.
        if (scores.Length <= 1) {
            return;
        }

        //calc dominate
        dominate[0] = 0;
        // First pass: fills in the lead bitmask for each row and adds up each nation's score
        // across rows 1 and up.
        for (int i = 1; i < scores.Length; i++) {
            dominate[i] = getDominate(scores[i]);
            for (int j = 0; j < 3; j++) {
                nationTotalScores[j] += scores[i][j];
            }
        }

        //standings
        List<Pair<int, float>> sortList = new List<Pair<int, float>>();
        for (int j = 0; j < 3; j++) {
            sortList.Add(new Pair<int, float>(j, 0));
            int score = 0;
            for (int i = 1; i < scores.Length; i++) {
                // Counts a row for nation j whenever its bit is set, so a row led jointly by two
                // nations counts for both.
                if ((dominate[i] & (1 << j)) > 0) {
                    sortList[j].second++;
                    nationStationCount[j]++;
                }
                score += scores[i][j];
            }
            // Ranking key = rows led × 1,000,000 + total score, so rows led decide the order
            // first. Example: 2 rows and 50 points gives 2,000,050, which outranks 1 row and 80
            // points (1,000,080).
            sortList[j].second = sortList[j].second * 1000000 + score;
        }

        // Sorts by the ranking key in descending order, so sortList[0] is the best nation.
        sortList.Sort(delegate(Pair<int, float> x, Pair<int, float> y) {
            return y.second.CompareTo(x.second);
        });

        // Dense ranking across the sorted three. Keys 2,000,050 / 1,000,080 / 1,000,080 give
        // standings 1, 2, 2. Keys A = B > C give 1, 1, 2.
        int standing = 1;
        nationStandings[sortList[0].first] = standing;
        if (sortList[0].second != sortList[1].second) {
            standing++;
        }
        nationStandings[sortList[1].first] = standing;
        if (sortList[1].second != sortList[2].second) {
            standing++;
        }
        nationStandings[sortList[2].first] = standing;
    }

    /// <summary>
    /// Returns a bitmask of the nation or nations with the highest score in one row. For example,
    /// [7,3,2] gives 1 and [5,9,9] gives (1&lt;&lt;1)+(1&lt;&lt;2)=6. If all three scores are
    /// equal, as in [4,4,4], it returns 0. When the top two tie, the sum is the same whichever
    /// order the sort leaves them in.
    /// </summary>
    byte getDominate(int[] stationScore)
    {
        List<Pair<int, int>> sortList = new List<Pair<int, int>>();
        sortList.Add(new Pair<int, int> (0, stationScore[0]));
        sortList.Add(new Pair<int, int> (1, stationScore[1]));
        sortList.Add(new Pair<int, int> (2, stationScore[2]));
        sortList.Sort(delegate(Pair<int, int> x, Pair<int, int> y) {
            return y.second.CompareTo(x.second);
        });
        if (sortList [0].second == sortList [1].second && sortList [1].second == sortList [2].second) {
            return 0;
        } else if (sortList[0].second == sortList[1].second) {
            return (byte)((1 << sortList[0].first) + (1 << sortList[1].first));
        } else {
            return (byte)(1 << sortList[0].first);
        }
    }
}

[Serializable]
public class NationWarStaticInfoObject
{
    /// <summary>
    /// 30 × 60 × 1000 = 1,800,000, which is thirty minutes in milliseconds.
    /// </summary>
    public const long resultingTime = 30 * 60 * 1000;

    public long startTime;
    public long endTime;
    public int mapID;
    public RankRewardInfoObject[] winRewards;
    /// <summary>
    /// Always four tiers, each of which may be empty.
    /// </summary>
    public RankRewardInfoObject[][] rewards;

    public NationWarStaticInfoObject() { }
    public NationWarStaticInfoObject(long startTime, long endTime, int mapID, RankRewardInfoObject[] winRewards, RankRewardInfoObject[][] rewards)
    {
        init(startTime, endTime, mapID, winRewards, rewards);
    }
    public NationWarStaticInfoObject(LitJson.JsonData json)
    {
        RankRewardInfoObject[] winRewards;
        if (((System.Collections.IDictionary) json).Contains("winRewards")) {
            winRewards = new RankRewardInfoObject[json["winRewards"].Count];
            for (int i = 0; i < json["winRewards"].Count; i++) {
                winRewards[i] = new RankRewardInfoObject(json["winRewards"][i]);
            }
        } else {
            winRewards = new RankRewardInfoObject[0];
        }

        // The outer array always has four entries, whether or not the JSON has a "rewards" key.
        RankRewardInfoObject[][] rewards = new RankRewardInfoObject[4][];
        if (((System.Collections.IDictionary) json).Contains("rewards")) {
            for (int i = 0; i < rewards.Length; i++) {
                // Reads the first four elements of the JSON "rewards" array, and each inner array
                // becomes one tier.
                rewards[i] = new RankRewardInfoObject[json["rewards"][i].Count];
                for (int j = 0; j < json["rewards"][i].Count; j++) {
                    rewards[i][j] = new RankRewardInfoObject(json["rewards"][i][j]);
                }
            }
        } else {
            // Without a "rewards" key every tier gets an empty array, so callers can index all
            // four tiers without null checks.
            for (int i = 0; i < rewards.Length; i++) {
                rewards[i] = new RankRewardInfoObject[0];
            }
        }

        init(LitJson.JsonToValue.Long(json, "startTime", -1), LitJson.JsonToValue.Long(json, "endTime", -1), LitJson.JsonToValue.Int(json, "mapID", -1), winRewards, rewards);
    }
    private void init(long startTime, long endTime, int mapID, RankRewardInfoObject[] winRewards, RankRewardInfoObject[][] rewards)
    {
        this.startTime = startTime;
        this.endTime = endTime;
        this.mapID = mapID;
        this.winRewards = winRewards;
        this.rewards = rewards;
    }
}

public class PvPHouseCoinInfoObject
{
    public int id;
    public int coin;
    public int profit;
    public PvPHouseCoinInfoObject()
    { }
    public PvPHouseCoinInfoObject(int id, int coin, int profit)
    {
        this.id = id;
        this.coin = coin;
        this.profit = profit;
    }
    public PvPHouseCoinInfoObject(LitJson.JsonData json)
    {
        id = LitJson.JsonToValue.Int(json, "id", -1);
        coin = LitJson.JsonToValue.Int(json, "coin", -1);
        profit = LitJson.JsonToValue.Int(json, "profit", -1);
    }
    /// <summary>
    /// Writes the same three keys that the JSON constructor reads, so an object written out and
    /// read back gets the same id, coin and profit.
    /// </summary>
    public LitJson.JsonData ToObject()
    {
        LitJson.JsonData data = new LitJson.JsonData();
        data["id"] = id;
        data["coin"] = coin;
        data["profit"] = profit;
        return data;
    }
}

/// <summary>
/// Pairs a cost with a string tag and does nothing more.
/// </summary>
public class PvpCostWithDialogTag
{
    public int cost;
    public string tag;
    public PvpCostWithDialogTag(int cost, string tag)
    {
        this.cost = cost;
        this.tag = tag;
    }
}

[Serializable]
public class PvPSetInfoObject
{
    public long id;
	public PvpModeSet pvpMode;

	public bool isPlus = true;//是否為特殊獎勵
	public bool isFbFriend;
	public string fbId;
	public string memberName;
	public string memberCountryName;
	public string img;

	public SoldierCombatDisplay.StaminaChoice soldier1StaminaChoice;
	public SoldierCombatDisplay.StaminaChoice soldier2StaminaChoice;

	public int winStandingsPoint = 0;
	public int loseStandingsPoint = 0;

	public int winExp = 0;
	public int loseExp = 0;

	public int maxCoin = 0;

	public int totemCoin = 0;
	public int deffSummonPoint = 0;
	public int systemSummonPoint = 0;
	public int summonGem;

    public List<PvPHouseCoinInfoObject> houseCoin = new List<PvPHouseCoinInfoObject>();

    public List<ItemInfoObject> extraWinRewards = new List<ItemInfoObject>();
    public List<ItemInfoObject> winRewards = new List<ItemInfoObject>();
    public List<ItemInfoObject> extraLossRewards = new List<ItemInfoObject>();
    public List<ItemInfoObject> lossRewards = new List<ItemInfoObject>();

    public PvPSetInfoObject() { }

    /// <summary>
    /// The id is taken as an int here and widened to long when init stores it.
    /// </summary>
    public PvPSetInfoObject(int id, int pvpMode, string memberName, string img, int atkWinRank, int atkLoseRank, int atkWinExp, int atkLoseExp, int maxCoin, int totemCoin,
        int deffSummonPoint,int systemSummonPoint,string memberCountryName, PvPHouseCoinInfoObject[] houseCoin, ItemInfoObject[] extraWinRewards, ItemInfoObject[] winRewards, ItemInfoObject[] extraLossRewards, ItemInfoObject[] lossRewards, bool isPlus)
    {            
        init(id, pvpMode, memberName, img, atkWinRank, atkLoseRank, atkWinExp, atkLoseExp, maxCoin, totemCoin,deffSummonPoint,systemSummonPoint,memberCountryName, houseCoin, extraWinRewards, winRewards, extraLossRewards, lossRewards, isPlus);
    }

    /// <summary>
    /// Copy constructor. The copy gets its own lists, but the house-coin and reward entries in them
    /// are the same objects that other holds.
    /// </summary>
    public PvPSetInfoObject(PvPSetInfoObject other)
    {
        init(other.id, (int)other.pvpMode, other.memberName, other.img, other.winStandingsPoint, other.loseStandingsPoint, other.winExp, other.loseExp, other.maxCoin, other.totemCoin, 
            other.deffSummonPoint, other.systemSummonPoint, other.memberCountryName, other.houseCoin.ToArray(), other.extraWinRewards.ToArray(), other.winRewards.ToArray(), other.extraLossRewards.ToArray(), other.lossRewards.ToArray(), other.isPlus);
    }

    public PvPSetInfoObject(LitJson.JsonData json)
    {
        // Stays null when the "houseCoin" key is missing; init then skips it and the list stays
        // empty.
        PvPHouseCoinInfoObject[] houseCoin = null;
        if (((System.Collections.IDictionary) json).Contains("houseCoin"))
        {
            houseCoin = new PvPHouseCoinInfoObject[json["houseCoin"].Count];
            for (int i = 0; i < json["houseCoin"].Count; i++)
            {
                houseCoin[i] = new PvPHouseCoinInfoObject(json["houseCoin"][i]);
            }
        }

        List<ItemInfoObject> extraWinRewards = new List<ItemInfoObject>();
        List<ItemInfoObject> winRewards = new List<ItemInfoObject>();
        List<ItemInfoObject> extraLossRewards = new List<ItemInfoObject>();
        List<ItemInfoObject> lossRewards = new List<ItemInfoObject>();

        // The JSON keys "firstGifts" and "plusWinReward" both feed extraWinRewards, and
        // "passGifts" and "normalWinReward" both feed winRewards. Entries keep the order in which
        // these blocks run.
        if (((System.Collections.IDictionary)json).Contains("firstGifts"))
        {
            for (int i = 0; i < json["firstGifts"].Count; i++)
            {
                int type = LitJson.JsonToValue.Int(json["firstGifts"][i], "type", -1);
                int amount = LitJson.JsonToValue.Int(json["firstGifts"][i], "amount", -1);
                extraWinRewards.Add(new ItemInfoObject(type, amount, 1));
            }
        }
        if (((System.Collections.IDictionary)json).Contains("passGifts"))
        {
            for (int i = 0; i < json["passGifts"].Count; i++)
            {
                int type = LitJson.JsonToValue.Int(json["passGifts"][i], "type", -1);
                int amount = LitJson.JsonToValue.Int(json["passGifts"][i], "amount", -1);
                winRewards.Add(new ItemInfoObject(type, amount, 1));
            }
        }

        if (((System.Collections.IDictionary)json).Contains("plusWinReward"))
        {
            for (int i = 0; i < json["plusWinReward"].Count; i++)
            {
                int type = LitJson.JsonToValue.Int(json["plusWinReward"][i], "type", -1);
                int amount = LitJson.JsonToValue.Int(json["plusWinReward"][i], "amount", -1);
                extraWinRewards.Add(new ItemInfoObject(type, amount, 1));
            }
        }
        if (((System.Collections.IDictionary)json).Contains("normalWinReward"))
        {
            for (int i = 0; i < json["normalWinReward"].Count; i++)
            {
                int type = LitJson.JsonToValue.Int(json["normalWinReward"][i], "type", -1);
                int amount = LitJson.JsonToValue.Int(json["normalWinReward"][i], "amount", -1);
                winRewards.Add(new ItemInfoObject(type, amount, 1));
            }
        }

        // The lose-side reward lists keep one JSON key each: "plusLoseReward" goes into
        // extraLossRewards and "normalLoseReward" goes into lossRewards.
        if (((System.Collections.IDictionary)json).Contains("plusLoseReward"))
        {
            for (int i = 0; i < json["plusLoseReward"].Count; i++)
            {
                int type = LitJson.JsonToValue.Int(json["plusLoseReward"][i], "type", -1);
                int amount = LitJson.JsonToValue.Int(json["plusLoseReward"][i], "amount", -1);
                extraLossRewards.Add(new ItemInfoObject(type, amount, 1));
            }
        }
        if (((System.Collections.IDictionary)json).Contains("normalLoseReward"))
        {
            for (int i = 0; i < json["normalLoseReward"].Count; i++)
            {
                int type = LitJson.JsonToValue.Int(json["normalLoseReward"][i], "type", -1);
                int amount = LitJson.JsonToValue.Int(json["normalLoseReward"][i], "amount", -1);
                lossRewards.Add(new ItemInfoObject(type, amount, 1));
            }
        }

        string memberCountryName;
        // When the key is missing the name is set directly to an empty string, so it never depends
        // on the fallback of the JSON reader.
        if (((System.Collections.IDictionary)json).Contains("memberCountryName"))
        {
            memberCountryName = LitJson.JsonToValue.String(json, "memberCountryName", string.Empty);
        }
        else
        {
            memberCountryName = string.Empty;
        }

        // The "isPvP" key sets pvpMode, and the atk-prefixed keys set the standings-point and exp
        // fields. Numeric stats fall back to 0, while id and mode fall back to -1, and "plus"
        // falls back to false.
        init(
            LitJson.JsonToValue.Long(json, "id", -1),
            LitJson.JsonToValue.Int(json, "isPvP", -1),
            LitJson.JsonToValue.String(json, "memberName", string.Empty),
            LitJson.JsonToValue.String(json, "img", string.Empty),
            LitJson.JsonToValue.Int(json, "atkWinRank", 0),
            LitJson.JsonToValue.Int(json, "atkLoseRank", 0),
            LitJson.JsonToValue.Int(json, "atkWinExp", 0),
            LitJson.JsonToValue.Int(json, "atkLoseExp", 0),
            LitJson.JsonToValue.Int(json, "maxCoin", 0),
            LitJson.JsonToValue.Int(json, "totemCoin", 0),
            LitJson.JsonToValue.Int(json, "deffSummonPoint", 0),
            LitJson.JsonToValue.Int(json, "systemSummonPoint", 0),
            memberCountryName,
            houseCoin,
            extraWinRewards.ToArray(),
			winRewards.ToArray(),
			extraLossRewards.ToArray(),
			lossRewards.ToArray(),
            LitJson.JsonToValue.Bool(json, "plus", false)
        );
    }
	private void init(long id, int pvpMode, string memberName, string img, int atkWinRank, int atkLoseRank, int atkWinExp, int atkLoseExp, int maxCoin, int totemCoin, int deffSummonPoint, int systemSummonPoint,
		string memberCountryName, PvPHouseCoinInfoObject[] houseCoin, ItemInfoObject[] extraWinRewards, ItemInfoObject[] winRewards, ItemInfoObject[] extraLossRewards, ItemInfoObject[] lossRewards,bool isPlus
    )
    {
        this.id = id;
        // The int is cast straight to PvpModeSet, so the mode value must match one of that enum's
        // members to be meaningful to isRaidMode and isRankMode.
        this.pvpMode = (PvpModeSet)pvpMode;
        this.memberName = memberName;
		this.memberCountryName = memberCountryName;
		this.img = img;

		this.winStandingsPoint = atkWinRank;
		this.loseStandingsPoint = atkLoseRank;

		this.winExp = atkWinExp;
		this.loseExp = atkLoseExp;

		this.maxCoin = maxCoin;

		this.totemCoin = totemCoin;
		this.deffSummonPoint = deffSummonPoint;
		this.systemSummonPoint = systemSummonPoint;

		if (houseCoin != null)
        {
            this.houseCoin.AddRange(houseCoin);
        }

        // The four reward lists are cleared first, so they hold exactly the arrays passed in.
        this.extraWinRewards.Clear();
        this.winRewards.Clear();
        this.extraLossRewards.Clear();
        this.lossRewards.Clear();
        this.extraWinRewards.AddRange(extraWinRewards);
		this.winRewards.AddRange(winRewards);
		this.extraLossRewards.AddRange(extraLossRewards);
		this.lossRewards.AddRange(lossRewards);
        this.isPlus = isPlus;
    }

    /// <summary>
    /// Changes target in place according to its mode. Raid modes get their standings points zeroed,
    /// rank modes lose their totem coin and house coin, and any other mode is left unchanged.
    /// </summary>
    public static void fillinRewards(PvPSetInfoObject target)
    {
        if (target.isRaidMode())
        {
            target.winStandingsPoint = 0;
            target.loseStandingsPoint = 0;
        }
        else if (target.isRankMode())
        {
            target.totemCoin = 0;
            target.houseCoin.Clear();
        }
    }

	/// <summary>
	/// Covers the three raid variants: plain, revenge and try-again. isRankMode covers the same
	/// three variants for rank.
	/// </summary>
	public bool isRaidMode()
	{
		return this.pvpMode == PvpModeSet.raid || this.pvpMode == PvpModeSet.raidRevenge || this.pvpMode == PvpModeSet.raidTryAgain;
	}
	public bool isRankMode()
	{
		return this.pvpMode == PvpModeSet.rank || this.pvpMode == PvpModeSet.rankRevenge || this.pvpMode == PvpModeSet.rankTryAgain;
	}
}

/// <summary>
/// Built only from JSON. Every setting falls back to -1, and the values are exposed through
/// read-only properties.
/// </summary>
public class PeopleCreateSetting
{
    public PeopleCreateSetting(LitJson.JsonData json)
    {
        init(
                LitJson.JsonToValue.Int(json, "id", -1),
                LitJson.JsonToValue.Int(json, "profession", -1),
                LitJson.JsonToValue.Int(json, "element", -1),
                LitJson.JsonToValue.Int(json, "ivHpMin", -1),
                LitJson.JsonToValue.Int(json, "ivHpMax", -1),
                LitJson.JsonToValue.Int(json, "ivHpDigits", -1),
                LitJson.JsonToValue.Int(json, "ivDpsMin", -1),
                LitJson.JsonToValue.Int(json, "ivDpsMax", -1),
                LitJson.JsonToValue.Int(json, "ivDpsDigits", -1),
                LitJson.JsonToValue.Int(json, "ivProdMin", -1),
                LitJson.JsonToValue.Int(json, "ivProdMax", -1),
                LitJson.JsonToValue.Int(json, "ivProdDigits", -1),
                LitJson.JsonToValue.Int(json, "ivLuckMin", -1),
                LitJson.JsonToValue.Int(json, "ivLuckMax", -1),
                LitJson.JsonToValue.Int(json, "ivLuckDigits", -1),
                LitJson.JsonToValue.Int(json, "staminaMin", -1),
                LitJson.JsonToValue.Int(json, "staminaMax", -1)
            );
    }

    public int id{ get; private set; }
    public int profession{ get; private set; }
    public int element{ get; private set; }
    public int ivHpMin{ get; private set; }
    public int ivHpMax{ get; private set; }
    public int ivHpDigits{ get; private set; }
    public int ivDpsMin{ get; private set; }
    public int ivDpsMax{ get; private set; }
    public int ivDpsDigits{ get; private set; }
    public int ivProdMin{ get; private set; }
    public int ivProdMax{ get; private set; }
    public int ivProdDigits{ get; private set; }
    public int ivLuckMin{ get; private set; }
    public int ivLuckMax{ get; private set; }
    public int ivLuckDigits{ get; private set; }
    public int staminaMin{ get; private set; }
    public int staminaMax{ get; private set; }

    private void init (int id, int profession, int element, int ivHpMin, int ivHpMax, int ivHpDigits, int ivDpsMin, int ivDpsMax, int ivDpsDigits, int ivProdMin, int ivProdMax, int ivProdDigits, int ivLuckMin, int ivLuckMax, int ivLuckDigits, int staminaMin, int staminaMax)
    {
        this.id = id;
        this.profession = profession;
        this.element = element;
        this.ivHpMin = ivHpMin;
        this.ivHpMax = ivHpMax;
        this.ivHpDigits = ivHpDigits;
        this.ivDpsMin = ivDpsMin;
        this.ivDpsMax = ivDpsMax;
        this.ivDpsDigits = ivDpsDigits;
        this.ivProdMin = ivProdMin;
        this.ivProdMax = ivProdMax;
        this.ivProdDigits = ivProdDigits;
        this.ivLuckMin = ivLuckMin;
        this.ivLuckMax = ivLuckMax;
        this.ivLuckDigits = ivLuckDigits;
        this.staminaMin = staminaMin;
        this.staminaMax = staminaMax;
    }
}

/**
 * People設備設定
 */
public class PeopleEquipmentSetting
{
    /// <summary>
    /// Allocates the four-slot bonus array. The other constructors chain here with :this() so that
    /// init can write into it.
    /// </summary>
    public PeopleEquipmentSetting()
    {
        bonus = new int[4];
    }

    public PeopleEquipmentSetting(DatabaseManager.ItemType id, People.Type classID, int level, Parts part, int hp, int dps, int prod, int luck):this()
    {
        init(id, classID, level, part, hp, dps, prod, luck);
    }

    public PeopleEquipmentSetting(LitJson.JsonData json):this()
    {
        // The JSON part value is shifted down by one before the cast, so 1, 2 and 3 map to head,
        // body and foot.
        init((DatabaseManager.ItemType) LitJson.JsonToValue.Int(json, "itemId", -1), (People.Type) LitJson.JsonToValue.Int(json, "classId", -1), LitJson.JsonToValue.Int(json, "level", -1),
            (Parts) (LitJson.JsonToValue.Int(json, "part", -1) - 1), LitJson.JsonToValue.Int(json, "hp", -1), LitJson.JsonToValue.Int(json, "dps", -1), LitJson.JsonToValue.Int(json, "prod", -1), LitJson.JsonToValue.Int(json, "luck", -1)
        );
    }
    public DatabaseManager.ItemType id{ get; private set; }

    public People.Type classID{ get; private set; }

    public int level{ get; private set; }

    public Parts part{ get; private set; }

    /// <summary>
    /// Bonus slots in order: 0 = hp, 1 = dps, 2 = prod, 3 = luck. The properties below read these
    /// slots.
    /// </summary>
    public int[] bonus{ get; private set; }

    public int hp
    {
        get
        {
            return bonus[0];
        }
    }

    public int dps
    {
        get
        {
            return bonus[1];
        }
    }

    public int prod
    {
        get
        {
            return bonus[2];
        }
    }

    public int luck
    {
        get
        {
            return bonus[3];
        }
    }

    private void init(DatabaseManager.ItemType id, People.Type classID, int level, Parts part, int hp, int dps, int prod, int luck)
    {
        this.id = id;
        this.classID = classID;
        this.level = level;
        this.part = part;
        this.bonus[0] = hp;
        this.bonus[1] = dps;
        this.bonus[2] = prod;
        this.bonus[3] = luck;
    }

    /// <summary>
    /// The order of these members matters, because the JSON constructor maps part numbers onto them
    /// by position after subtracting one.
    /// </summary>
    public enum Parts
    {
        head,
        body,
        foot,
    }

    /// <summary>
    /// Workers list their prod and luck bonuses; every other class lists hp and dps.
    /// </summary>
    public override string ToString()
    {
        string text = id.ToString() + " can be equipped to a " + classID.ToString() + "'s " + part.ToString() + " and provides ";
        if (classID == People.Type.worker)
        {
            text += "+" + prod.ToString() + "Prod +" + luck.ToString() + "Luck";
        } else
        {
            text += "+" + hp.ToString() + "HP +" + dps.ToString() + "DPS";
        }
        return text;
    }
}

/**
 * ILvBonus設定
 */
public class PeopleILvBonusSetting
{
    /// <summary>
    /// Same layout as PeopleEquipmentSetting: the bonus array is allocated here before any init
    /// call through :this().
    /// </summary>
    public PeopleILvBonusSetting()
    {
        bonus = new int[4];
    }

    public PeopleILvBonusSetting(People.Type classID, int iLv, int hp, int dps, int prod, int luck):this()
    {
        init(classID, iLv, hp, dps, prod, luck);
    }

    public PeopleILvBonusSetting(LitJson.JsonData json):this()
    {
        init((People.Type) LitJson.JsonToValue.Int(json, "classId", -1), LitJson.JsonToValue.Int(json, "level", -1),
            LitJson.JsonToValue.Int(json, "hp", -1), LitJson.JsonToValue.Int(json, "dps", -1), LitJson.JsonToValue.Int(json, "prod", -1), LitJson.JsonToValue.Int(json, "luck", -1)
        );
    }

    public People.Type classID{ get; private set; }

    public int iLv{ get; private set; }

    /// <summary>
    /// Same slot order as the equipment bonus: hp, dps, prod, luck.
    /// </summary>
    public int[] bonus{ get; private set; }

    public int hp
    {
        get
        {
            return bonus[0];
        }
    }

    public int dps
    {
        get
        {
            return bonus[1];
        }
    }

	public int prod
	{
		get
		{
			return bonus[2];
		}
	}

	public int luck
	{
		get
		{
			return bonus[3];
		}
	}

	private void init(People.Type classID, int iLv, int hp, int dps, int prod, int luck)
	{
		this.classID = classID;
		this.iLv = iLv;
		this.bonus[0] = hp;
		this.bonus[1] = dps;
		this.bonus[2] = prod;
		this.bonus[3] = luck;
	}

	public override string ToString()
	{
		return string.Format("[PeopleILvBonusSetting: classID={0}, iLv={1}, hp+{2}, dps+{3}, prod+{4}, luck+{5}]", classID, iLv, hp, dps, prod, luck);
	}
}

/**
 * Produce生產資料
 */
public class ProduceData
{
    /// <summary>
    /// Links a produce id to a people id and records when production started, in the same long form
    /// the JSON gives.
    /// </summary>
    public int produceID;
    public int peopleID;
    public long startProduceTime;

    public ProduceData(LitJson.JsonData json)
    {
        init(
            LitJson.JsonToValue.Int(json, "produceId", -1),
            LitJson.JsonToValue.Int(json, "peopleId", -1),
            LitJson.JsonToValue.Long(json, "startProduceTime", -1)
        );
    }

    public ProduceData(int produceID, int peopleID, long startProduceTime)
    {
        init(produceID, peopleID, startProduceTime);
    }

    private void init(int produceID, int peopleID, long startProduceTime)
    {
        this.produceID = produceID;
        this.peopleID = peopleID;
        this.startProduceTime = startProduceTime;
    }
}

/**
 * 生產的裝備
 */
public class ProduceEquipmentSetting
{
    public int produceId;
    public int itemId;

    /// <summary>
    /// Maps a produce id to an item id, with -1 as the fallback for both.
    /// </summary>
    public ProduceEquipmentSetting(LitJson.JsonData json)
    {
        init(
            LitJson.JsonToValue.Int(json, "produceId", -1),
            LitJson.JsonToValue.Int(json, "itemId", -1)
        );
    }

    private void init(int produceId, int itemId)
    {
        this.produceId = produceId;
        this.itemId = itemId;
    }
}

/**
 * 生產倍率設定
 */
[Serializable]
public class ProductionMultiplesSetting
{
    public long startTime;
    public long endTime;
    public int houseType;
    public float rate;

    public ProductionMultiplesSetting(LitJson.JsonData json)
    {
        // Missing times fall back to DatabaseManager.now, and a missing houseType or rate falls
        // back to 13 or 1.5.
        init(LitJson.JsonToValue.Long(json, "startTime", DatabaseManager.now),
            LitJson.JsonToValue.Long(json, "endTime", DatabaseManager.now),
            LitJson.JsonToValue.Int(json, "houseType", 13),
            LitJson.JsonToValue.Float(json, "rate", 1.5f));
    }

    public ProductionMultiplesSetting()
    {
        // The default window runs from five hours before now to five hours after it. With now =
        // 100,000,000 ms, that is 82,000,000 to 118,000,000.
        long fiveHoursMs = (long) TimeSpan.FromHours(5).TotalMilliseconds;
        init(DatabaseManager.now - fiveHoursMs, DatabaseManager.now + fiveHoursMs, 13, 1.5f);
    }

    private void init(long startTime, long endTime, int houseType, float rate)
    {
        this.startTime = startTime;
        this.endTime = endTime;
        this.houseType = houseType;
        this.rate = rate;
    }
}

/**
 * 生產比例設定
 */
[Serializable]
public class ProductionRateSetting
{
    /// <summary>
    /// One production option: its stamina cost and the rate that goes with it.
    /// </summary>
    public int staminaCost;
    public float rate;

    public ProductionRateSetting(int staminaCost, float rate)
    {
        this.staminaCost = staminaCost;
        this.rate = rate;
    }
}

[Serializable]
public class ProduceSetting
{
    public int element;
    public int tribalLv;
    public int coinCost;
    public long produceTime;
    public List<ProductionRateSetting> productRates;

    public ProduceSetting(LitJson.JsonData json)
    {
        List<ProductionRateSetting> productionRateSetting = new List<ProductionRateSetting>();
        // Each "products" entry becomes one ProductionRateSetting, with the JSON key
        // "resourceRate" going into rate. A missing key leaves the list empty.
        if (((System.Collections.IDictionary) json).Contains("products"))
        {
            for (int i = 0; i < json["products"].Count; i++)
            {
                productionRateSetting.Add(new ProductionRateSetting(LitJson.JsonToValue.Int(json["products"][i], "staminaCost", -1),
                                                                    LitJson.JsonToValue.Float(json["products"][i], "resourceRate", -1f)));
            }
        }

        init(LitJson.JsonToValue.Int(json, "element", -1),
            LitJson.JsonToValue.Int(json, "tribalLv", -1),
            LitJson.JsonToValue.Int(json, "coinCost", -1),
            LitJson.JsonToValue.Long(json, "produceTime", -1L),
            productionRateSetting
        );
    }

    private void init(int element, int tribalLv, int coinCost, long produceTime, List<ProductionRateSetting> productRates)
    {
        this.element = element;
        this.tribalLv = tribalLv;
        this.coinCost = coinCost;
        this.produceTime = produceTime;
        // Stores the list passed in rather than a copy of it.
        this.productRates = productRates;
    }
}
