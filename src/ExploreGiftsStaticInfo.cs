/*
 * Lists the rewards tied to one explore id, built from a JSON object whose gifts array holds type
 * and amount pairs.
 */
using System;
using System.Collections.Generic;
using LitJson;

[Serializable]
public class ExploreGiftsStaticInfo
{
    public int exploreID;
    /// <summary>
    /// Created here so that init can append with AddRange; a missing gifts key leaves the list
    /// empty rather than null.
    /// </summary>
    public List<ItemInfoObject> rewards = new List<ItemInfoObject>();

    public ExploreGiftsStaticInfo()
    {
    }

    public ExploreGiftsStaticInfo(int discoveryID, ItemInfoObject[] rewards)
    {
        init(discoveryID, rewards);
    }

    public ExploreGiftsStaticInfo(JsonData json)
    {
        ItemInfoObject[] gifts;
        if (json.Contains("gifts"))
        {
            gifts = new ItemInfoObject[json["gifts"].Count];
            for (int i = 0; i < json["gifts"].Count; i++)
            {
                // Each gift becomes an ItemInfoObject with its type and amount, with
                // Consts.VALUE_ONE as the third argument.
                gifts[i] = new ItemInfoObject(JsonToValue.Int(json["gifts"][i], "type"),
                                              JsonToValue.Int(json["gifts"][i], "amount"), Consts.VALUE_ONE);
            }
        }
        else
        {
            gifts = new ItemInfoObject[0];
        }
        init(JsonToValue.Int(json, "id"), gifts);
    }

    void init(int discoveryID, ItemInfoObject[] rewards)
    {
        exploreID = discoveryID;
        this.rewards.AddRange(rewards);
    }
}
