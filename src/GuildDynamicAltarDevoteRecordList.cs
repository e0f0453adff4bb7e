/*
 * Parses a guild's altar devotion records: one list of (sn, amount) entries per member, and one
 * guild-wide list of the same entries. GuildDynamicAltarDevoteRecordList reads both arrays itself
 * and builds GuildAltarDevoteMemberRecordList and GuildAltarDevoteRecordElements through their
 * value constructors. It does this even though those classes have JSON constructors that read the
 * same keys. The item and rank classes at the end are plain holders filled by callers.
 */
using LitJson;
using System;
using System.Collections.Generic;

[Serializable]
public class GuildDynamicAltarDevoteRecordList
{
    public List<GuildAltarDevoteMemberRecordList> memberRecordList;
    public List<GuildAltarDevoteRecordElements> guildRecordList;

	public GuildDynamicAltarDevoteRecordList(JsonData json)
	{
		string key = string.Empty;
		#region PlayerList
		List<GuildAltarDevoteMemberRecordList> recordList = new List<GuildAltarDevoteMemberRecordList>();
		key = "altarDevoteMemberRecordList";
		// A missing altarDevoteMemberRecordList key leaves the member list empty, not null.
		if (json.Contains(key))
		{
			for (int i = 0; i < json[key].Count; i++)
			{
                int memberId = JsonToValue.Int(json[key][i], "memberId");
                List<GuildAltarDevoteRecordElements> elementsList = new List<GuildAltarDevoteRecordElements>();
                // A member with no recordList key is still added with an empty list, so the member
                // count always equals the array length.
                if (json[key][i].Contains("recordList"))
                {
                    for (int j = 0; j < json[key][i]["recordList"].Count; j++)
                    {
                        GuildAltarDevoteRecordElements element = new GuildAltarDevoteRecordElements(
                            JsonToValue.Int(json[key][i]["recordList"][j], "sn"),
                            JsonToValue.Int(json[key][i]["recordList"][j], "amount"));
                        elementsList.Add(element);
                    }
                }
                GuildAltarDevoteMemberRecordList playerInfo = new GuildAltarDevoteMemberRecordList(memberId, elementsList);
				recordList.Add(playerInfo);
			}
		}
		#endregion
		#region Guild
	    List<GuildAltarDevoteRecordElements> guildRecord = new List<GuildAltarDevoteRecordElements>();
		// The same key variable is reused here. The guild-wide records come from
		// altarDevoteBandRecordList and are flat, with no memberId level.
		key = "altarDevoteBandRecordList";
		if (json.Contains(key))
		{
		    for (int j = 0; j < json[key].Count; j++)
		    {
		        GuildAltarDevoteRecordElements element = new GuildAltarDevoteRecordElements(
		            JsonToValue.Int(json[key][j], "sn"),
		            JsonToValue.Int(json[key][j], "amount"));
                guildRecord.Add(element);
		    }
		}
		#endregion
        init(recordList, guildRecord);
	}

    void init(List<GuildAltarDevoteMemberRecordList> recordList, List<GuildAltarDevoteRecordElements> guildRecordList)
    {
        memberRecordList = recordList;
        this.guildRecordList = guildRecordList;
    }
}

public class GuildAltarDevoteMemberRecordList
{
    public int memberId;
    public List<GuildAltarDevoteRecordElements> recordList;

    public GuildAltarDevoteMemberRecordList(int memberId, List<GuildAltarDevoteRecordElements> recordList)
    {
        init(memberId, recordList);
    }

    public GuildAltarDevoteMemberRecordList(JsonData json)
    {
        string key = string.Empty;

        List<GuildAltarDevoteRecordElements> recordList = new List<GuildAltarDevoteRecordElements>();
        key = "recordList";
        // This reads the same recordList shape as the inline loop in
        // GuildDynamicAltarDevoteRecordList, so any change to the entry format must be made in
        // both places.
        if (json.Contains(key))
        {
            for (int j = 0; j < json[key].Count; j++)
            {
                GuildAltarDevoteRecordElements element = new GuildAltarDevoteRecordElements(
                    JsonToValue.Int(json[key][j], "sn"),
                    JsonToValue.Int(json[key][j], "amount"));
                recordList.Add(element);
            }
        }

        init(JsonToValue.Int(json, "memberId"), recordList);
    }

    void init(int memberId, List<GuildAltarDevoteRecordElements> recordList)
    {
        this.memberId = memberId;
        this.recordList = recordList;
    }
}

/// <summary>
/// One devotion record: an sn with an amount, taken from arguments or from the JSON keys sn and
/// amount.
/// </summary>
public class GuildAltarDevoteRecordElements
{
    public int sn;
    public int amount;

    public GuildAltarDevoteRecordElements(int sn, int amount)
    {
        init(sn, amount);
    }

    public GuildAltarDevoteRecordElements(JsonData json)
    {
        init(JsonToValue.Int(json, "sn"), JsonToValue.Int(json, "amount"));
    }

    void init(int sn, int amount)
    {
        this.sn = sn;
        this.amount = amount;
    }
}

/// <summary>
/// A plain holder set only through its constructor; unlike its neighbours, it has no init and no
/// JSON constructor.
/// </summary>
public class GuildAltarDevoteItemInfoObject
{
	public int sn;
	public int itemId;
	public int amount;
    public int limit;

	public GuildAltarDevoteItemInfoObject(int sn, int itemId, int amount, int limit)
	{
		this.sn = sn;
		this.itemId = itemId;
		this.amount = amount;
        this.limit = limit;
	}
}

/// <summary>
/// Holds a member name and a count for each star rating from five down to one. It has no
/// constructor, so callers assign each field.
/// </summary>
public class GuildAltarRankInfoObject
{
    public string memberName;
    public int fiveStars;
    public int fourStars;
    public int threeStars;
    public int twoStars;
    public int oneStar;
}
