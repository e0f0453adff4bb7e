/*
 * Parses the static setup of a guild altar devotion event: its name, its start, end and account
 * times, the oneLottery and tenLottery values, the devotable items, the gift tiers and the close
 * box contents. The JSON constructor reads the three arrays in turn, reusing one key variable. It
 * then passes the built lists to init, which replaces the empty lists made by the field
 * initializers. The helper classes below hold the entries: limits per dino, gift tiers with their
 * devote ids and rewards, and close box amounts. GuildReceiveRewardInfoObject builds a reward list
 * from a key and a bare JSON array.
 */
using LitJson;
using System;
using System.Collections.Generic;

[Serializable]
public class GuildStaticAltarDevoteInfoObject
{
	public string name;
	public long startTime;
	public long endTime;
    public long accountTime;
    public int oneLottery;
    public int tenLottery;
    /// <summary>
    /// The parameterless constructor keeps these three empty lists, and the JSON constructor swaps
    /// them for the lists it builds, so neither path leaves them null.
    /// </summary>
    public List<GuildStaticAltarDevoteItemInfoObject> altarDevoteItems = new List<GuildStaticAltarDevoteItemInfoObject>();
    public List<GuildStaticAltarDevoteGifts> altarDevoteGifts = new List<GuildStaticAltarDevoteGifts>();
    public List<GuildStaticAltarCloseBox> altarDevoteCloseBox = new List<GuildStaticAltarCloseBox>();

	public GuildStaticAltarDevoteInfoObject()
	{
	}
		
	public GuildStaticAltarDevoteInfoObject(JsonData json)
	{
		string key = string.Empty;

		#region altarDevoteItems
        key = "staticAltarDevoteItems";

        List<GuildStaticAltarDevoteItemInfoObject> devoteItems = new List<GuildStaticAltarDevoteItemInfoObject>();
        if (json.Contains(key))
        {
            for (int i = 0; i < json[key].Count; i++)
            {
                // This uses the value constructor with the keys sn, dinoId and limits, the same
                // keys that GuildStaticAltarDevoteItemInfoObject reads from JSON.
                devoteItems.Add(new GuildStaticAltarDevoteItemInfoObject(
                                JsonToValue.Int(json[key][i], "sn"),
                                JsonToValue.Int(json[key][i], "dinoId"),
                                JsonToValue.Int(json[key][i], "limits")));
            }
        }
        #endregion
        #region altarDevoteGifts
        key = "staticAltarDevoteGifts";

        List<GuildStaticAltarDevoteGifts> devoteGifts = new List<GuildStaticAltarDevoteGifts>();
        if (json.Contains(key))
        {
            for (int i = 0; i < json[key].Count; i++)
            {
                // A gift tier's id is stored as sn in GuildStaticAltarDevoteGifts.
                int sn = JsonToValue.Int(json[key][i], "id");

                List<int> devoteIds = new List<int>();
                if (json[key][i].Contains("devoteIds"))
                {
                    for (int j = 0; j < json[key][i]["devoteIds"].Count; j++)
                    {
                        // Each devote id is cast directly from its JsonData element, with no
                        // JsonToValue lookup, because this array holds bare numbers rather than
                        // objects.
                        devoteIds.Add((int)json[key][i]["devoteIds"][j]);
                    }
                }
                List<ItemInfoObject> rewards = new List<ItemInfoObject>();
                if (json[key][i].Contains("gifts"))
                {
                    for (int j = 0; j < json[key][i]["gifts"].Count; j++)
                    {
                        rewards.Add(new ItemInfoObject(JsonToValue.Int(json[key][i]["gifts"][j], "type"),
                                                        JsonToValue.Int(json[key][i]["gifts"][j], "amount"), Consts.VALUE_ONE));
                    }
                }
                // A tier is added even when devoteIds or gifts is absent, with the missing list
                // left empty.
                devoteGifts.Add(new GuildStaticAltarDevoteGifts(sn, devoteIds, rewards));
            }
        }
        #endregion
        #region altarDevoteCloseBox
        key = "staticAltarDevoteCloseBox";

        List<GuildStaticAltarCloseBox> closeBox = new List<GuildStaticAltarCloseBox>();
        if (json.Contains(key))
        {
            for (int i = 0; i < json[key].Count; i++)
            {
                closeBox.Add(new GuildStaticAltarCloseBox(JsonToValue.Int(json[key][i], "dinoId"),
                                                          JsonToValue.Int(json[key][i], "amount")));
            }
        }
		#endregion
		init(JsonToValue.String(json, "name"),
		     JsonToValue.Long(json, "startTime"),
		     JsonToValue.Long(json, "endTime"),
		     JsonToValue.Long(json, "accountTime"),
		     JsonToValue.Int(json, "oneLottery"),
		     JsonToValue.Int(json, "tenLottery"),
		     devoteItems,
		     devoteGifts,
		     closeBox);
	}

	void init(string name, long startTime, long endTime, long accountTime, int oneLottery, int tenLottery,
              List<GuildStaticAltarDevoteItemInfoObject> devoteItems, List<GuildStaticAltarDevoteGifts> devoteGifts,
              List<GuildStaticAltarCloseBox> closeBox)
	{
		this.name = name;
		this.startTime = startTime;
		this.endTime = endTime;
        this.accountTime = accountTime;
        this.oneLottery = oneLottery;
        this.tenLottery = tenLottery;

		// These lists are assigned rather than appended, unlike the AddRange pattern in
		// ExploreGiftsStaticInfo and GuildDetailInfoObject.
		altarDevoteItems = devoteItems;
		altarDevoteGifts = devoteGifts;
        altarDevoteCloseBox = closeBox;
	}
}

/// <summary>
/// One devotable entry: an sn, the dinoId it refers to and its limits value, taken from arguments
/// or from JSON.
/// </summary>
public class GuildStaticAltarDevoteItemInfoObject
{
    public int sn;
	public int dinoId;
    public int limits;

	public GuildStaticAltarDevoteItemInfoObject()
	{
	}

	public GuildStaticAltarDevoteItemInfoObject(int sn, int dinoId, int limits)
	{
        init(sn, dinoId,limits);
	}

	public GuildStaticAltarDevoteItemInfoObject(JsonData json)
	{
		init(JsonToValue.Int(json, "sn"), JsonToValue.Int(json, "dinoId"), JsonToValue.Int(json, "limits"));
	}

	void init(int sn, int dinoId, int limits)
	{
        this.sn = sn;
		this.dinoId = dinoId;
        this.limits = limits;
	}
}

/// <summary>
/// Stores the lists it is given by reference and has no JSON constructor; the parent object builds
/// it.
/// </summary>
public class GuildStaticAltarDevoteGifts
{
    public int sn;
    public List<int> devoteIds;
    public List<ItemInfoObject> rewards;

    public GuildStaticAltarDevoteGifts(int sn, List<int> devoteIds, List<ItemInfoObject> rewards)
    {
        this.sn = sn;
        this.devoteIds = devoteIds;
        this.rewards = rewards;
    }
}

/// <summary>
/// Same shape as GuildCloseBoxItemInfoObjec: a dinoId with an amount.
/// </summary>
public class GuildStaticAltarCloseBox
{
    public int dinoId;
    public int amount;

    public GuildStaticAltarCloseBox(int dinoId, int amount)
    {
        init(dinoId, amount);
    }

    public GuildStaticAltarCloseBox(JsonData json)
    {
        init(JsonToValue.Int(json, "dinoId"), JsonToValue.Int(json, "amount"));
    }

    void init(int dinoId, int amount)
    {
        this.dinoId = dinoId;
        this.amount = amount;
    }
}

public class GuildReceiveRewardInfoObject
{
    public int sn;
    public List<ItemInfoObject> rewards;

    public GuildReceiveRewardInfoObject()
    {
    }

    /// <summary>
    /// The JSON here is the gift array itself, not an object, and sn comes from the key string. For
    /// example, key 4 with two gift elements gives sn 4 and two rewards.
    /// </summary>
    public GuildReceiveRewardInfoObject(string key, JsonData json)
    {
        List<ItemInfoObject> gifts = new List<ItemInfoObject>();
        for (int i = 0; i < json.Count; i++)
        {
            gifts.Add(new ItemInfoObject(JsonToValue.Int(json[i], "type"), JsonToValue.Int(json[i], "amount"), Consts.VALUE_ONE));
        }
        // int.Parse throws FormatException on a non-numeric key and OverflowException when the
        // value is outside the int range.
        init(int.Parse(key), gifts);
    }

    void init(int sn, List<ItemInfoObject> rewards)
    {
        this.sn = sn;
        this.rewards = rewards;
    }
}
