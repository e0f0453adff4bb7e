/*
 * Describes one rank reward: a rank group, a ranking point value, a standings value and the
 * attached gifts. The JSON constructor turns each "gifts" entry into an ItemInfoObject built from
 * type, amount and NORMAL_MULTIPLIER. It then passes these with the scalar values to init, which
 * sets the privately settable properties and appends the gifts.
 */
using System;
using System.Collections.Generic;
using LitJson;

[Serializable]
public class RankRewardInfoObject
{
    public int rankGroup
    {
        get;
        private set;
    }
    public int rankingPoint
    {
        get;
        private set;
    }
    public int standings
    {
        get;
        private set;
    }
    public List <ItemInfoObject>gifts = new List<ItemInfoObject>();

    public RankRewardInfoObject()
    {

    }

    public RankRewardInfoObject(int rankGroup, int rankingPoint, int standings, ItemInfoObject[] gifts)
    {
        init(rankGroup, rankingPoint, standings, gifts);
    }

    public RankRewardInfoObject(JsonData json)
    {
        ItemInfoObject[] gifts;
        // Without a "gifts" key the array is empty, so the gift list stays empty.
        if (json.Contains("gifts"))
        {
            gifts = new ItemInfoObject[json["gifts"].Count];
            for (int i = 0; i < json["gifts"].Count; i += 1)
            {
                gifts[i] = new ItemInfoObject(JsonToValue.Int(json["gifts"][i], "type", Database.INVALID),
                                              JsonToValue.Int(json["gifts"][i], "amount", Database.INVALID),
                                              Database.NORMAL_MULTIPLIER);
            }
        }
        else
        {
            gifts = new ItemInfoObject[0];
        }
        // "rankGroup" defaults to 0, while the other two default to Database.INVALID. The key
        // "rank" fills rankingPoint and "standingsPoint" fills standings.
        init(JsonToValue.Int(json, "rankGroup", 0), 
             JsonToValue.Int(json, "rank", Database.INVALID), 
             JsonToValue.Int(json, "standingsPoint", Database.INVALID), 
             gifts);
    }

    private void init(int rankGroup, int rankingPoint, int standings, ItemInfoObject[] gifts)
    {
        this.rankGroup = rankGroup;
        this.rankingPoint = rankingPoint;
        this.standings = standings;
        this.gifts.AddRange(gifts);
    }
}
