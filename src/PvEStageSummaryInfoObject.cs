/*
 * Builds a stage summary that holds a stage identifier and two reward lists: one for the first
 * clear of the stage and one for every clear. Every constructor with arguments passes its values
 * to init, which appends the given arrays to the lists created at declaration. The JSON
 * constructor first turns each entry of "firstGiftList" and "passGiftList" into an ItemInfoObject
 * built from that entry's "type" and "amount".
 */
using System;
using System.Collections.Generic;
using LitJson;

[Serializable]
public class PvEStageSummaryInfoObject
{
    public string stage;
    public List <ItemInfoObject>firstTimeGiftList = new List <ItemInfoObject>();
    public List <ItemInfoObject>giftList = new List<ItemInfoObject>();
    public PvEStageSummaryInfoObject()
    {

    }
    public PvEStageSummaryInfoObject(string stage, ItemInfoObject[] firstTimeGiftList, ItemInfoObject[] giftList)
    {
        init(stage, firstTimeGiftList, giftList);
    }
    
    public PvEStageSummaryInfoObject(JsonData json)
    {
        //first time pass ,this stage is new,give it first gift.
        ItemInfoObject[] firstTimeGifts;
        // If "firstGiftList" is missing, the result is an empty array rather than null, so init
        // can append it without a check and the list stays empty.
        if (json.Contains("firstGiftList"))
        {
            firstTimeGifts = new ItemInfoObject[json["firstGiftList"].Count];
            for (int i = 0; i < json["firstGiftList"].Count; i += 1)
            {
                // A missing "type" or "amount" in an entry falls back to Database.INVALID, and
                // every gift gets Database.NORMAL_MULTIPLIER.
                firstTimeGifts[i] = new ItemInfoObject(JsonToValue.Int(json["firstGiftList"][i], "type", Database.INVALID),
                                                    JsonToValue.Int(json["firstGiftList"][i], "amount", Database.INVALID),
                                                    Database.NORMAL_MULTIPLIER);
            }
        }
        else
        {
            firstTimeGifts = new ItemInfoObject [0];
        }
        //every stage when pass,would give the gift if it had.
        ItemInfoObject[] gifts;
        if (json.Contains("passGiftList"))
        {
            gifts = new ItemInfoObject[json["passGiftList"].Count];
            for (int i = 0; i < json["passGiftList"].Count; i += 1)
            {
                gifts[i] = new ItemInfoObject(JsonToValue.Int(json["passGiftList"][i], "type", Database.INVALID),
                                                    JsonToValue.Int(json["passGiftList"][i], "amount", Database.INVALID),
                                                    Database.NORMAL_MULTIPLIER);
            }
        }
        else
        {
            gifts = new ItemInfoObject [0];
        }
        init(JsonToValue.String(json, "stage", string.Empty), firstTimeGifts, gifts);
    }

    /// <summary>
    /// init appends rather than replaces, so the lists match the arguments only because each
    /// constructor calls it once on fresh lists.
    /// </summary>
    private void init(string stage, ItemInfoObject[] firstTimeGiftList, ItemInfoObject[] giftList)
    {
        this.stage = stage;
        this.firstTimeGiftList.AddRange(firstTimeGiftList);
        this.giftList.AddRange(giftList);
    }	
}
