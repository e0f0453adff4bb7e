/*
 * Holds a player profile as shown in friend lists: ids, country, tribal level, totem, names, guild
 * names, last connection time, rank, the FB fields and the clover send and ask times. Both value
 * constructors pass all seventeen values through init in one fixed order. Adding a field therefore
 * means extending the constructor, the JSON reader and init together. GuildMemberInfoObject
 * derives from this class and reuses its JSON constructor for the shared fields.
 */
using System;
using LitJson;

[Serializable]
public class FriendInfoObject
{
    public int memberId;
    public int showId;
    public int country;
    public int tribalLevel;
    public int totemId;
    public string name;
    public string countryName;
    public bool isFbFriend;
    public string guildName;
    public string guildShortName;
    public long lastConnectionTime;
    public int rank;
    public string fbId;
    public string fbName;
    public string fbImageURL;
    public long lastSendCloverTime;
    public long lastAskCloverTime;

    public FriendInfoObject()
    {
    }
    
    public FriendInfoObject(int memberId, int showId, int country, int tribalLevel, int totemId, string name, string countryName, bool isFbFriend, string guildName, string guildShortname, long lastConnectionTime, int rank, string fbId, string fbName, string fbImageURL, long lastSendCloverTime, long lastAskCloverTime)
    {
        init(memberId, showId, country, tribalLevel, totemId, name, countryName, isFbFriend, guildName, guildShortname, lastConnectionTime, rank, fbId, fbName, fbImageURL, lastSendCloverTime, lastAskCloverTime);
    }
    
    public FriendInfoObject(JsonData json)
    {
        // Several keys differ from the field names: totemId reads totem, guildName and
        // guildShortName read bandName and bandShortName, and fbImageURL reads img. Country is the
        // only field here given a third argument, 1.
        init(JsonToValue.Int(json, "memberId"), 
             JsonToValue.Int(json, "showId"), 
             JsonToValue.Int(json, "country", 1), 
             JsonToValue.Int(json, "tribalLevel"),
             JsonToValue.Int(json, "totem"),
             JsonToValue.String(json, "name"),
             JsonToValue.String(json, "countryName"),
             JsonToValue.Bool(json, "fbFriend"),
             JsonToValue.String(json, "bandName"),
             JsonToValue.String(json, "bandShortName"),
             JsonToValue.Long(json, "lastConnectionTime"),
             JsonToValue.Int(json, "rank"),
             JsonToValue.String(json, "fbId"),
             JsonToValue.String(json, "fbName"),
             JsonToValue.String(json, "img"),
             JsonToValue.Long(json, "lastSendCloverTime"),
             JsonToValue.Long(json, "lastAskCloverTime"));
    }
    
    void init(int memberId, int showId, int country, int tribalLevel, int totemId, string name, string countryName, bool isFbFriend, string guildName, string guildShortname, long lastConnectionTime, int rank, string fbId, string fbName, string fbImageURL, long lastSendCloverTime, long lastAskCloverTime)
    {
        this.memberId = memberId;
        this.showId = showId;
        this.country = country;
        this.tribalLevel = tribalLevel;
        this.totemId = totemId;
        this.name = name;
        this.countryName = countryName;
        this.isFbFriend = isFbFriend;
        this.guildName = guildName;
        // The parameter is spelled guildShortname and the field guildShortName, so no this. prefix
        // is needed to tell them apart.
        guildShortName = guildShortname;
        this.lastConnectionTime = lastConnectionTime;
        this.rank = rank;
        this.fbId = fbId;
        this.fbName = fbName;
        this.fbImageURL = fbImageURL;
        this.lastSendCloverTime = lastSendCloverTime;
        this.lastAskCloverTime = lastAskCloverTime;
    }
}
