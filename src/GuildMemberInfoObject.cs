/*
 * Extends the friend profile with guild-only data: a member type, and devotion for battle and
 * skill exp, both current and total. The JSON constructor first runs the base constructor on the
 * same JSON to fill the shared profile fields, then reads the guild fields. sortByLoginTime is a
 * Comparison that orders members by a weighted login time.
 */
using System;
using LitJson;

[Serializable]
public class GuildMemberInfoObject : FriendInfoObject
{
    public int type;
    public int battleExpDevote;
    public int skillExpDevote;
    public int battleExpDevoteTotal;
    public int skillExpDevoteTotal;

    public GuildMemberInfoObject()
    {
    }
    
    public GuildMemberInfoObject(int memberId, int showId, int country, int tribalLevel, int totemId, string name, string countryName, bool isFbFriend, string guildName, string guildShortname, long lastConnectionTime, int rank, string fbId, string fbName, string fbImageURL, long lastSendCloverTime, long lastAskCloverTime, int type, int battleExpDevote, int skillExpDevote, int battleExpDevoteTotal, int skillExpDevoteTotal)
        : base(memberId, showId, country, tribalLevel, totemId, name, countryName, isFbFriend, guildName, guildShortname, lastConnectionTime, rank, fbId, fbName, fbImageURL, lastSendCloverTime, lastAskCloverTime)
    {
        init(type, battleExpDevote, skillExpDevote, battleExpDevoteTotal, skillExpDevoteTotal);
    }
    
    public GuildMemberInfoObject(JsonData json) : base(json)
    {
        // The four devotion values pass 0 as a third argument; type does not.
        init(JsonToValue.Int(json, "type"), 
             JsonToValue.Int(json, "battleExpDevote", 0), 
             JsonToValue.Int(json, "skillExpDevote", 0), 
             JsonToValue.Int(json, "battleExpDevoteTotal", 0), 
             JsonToValue.Int(json, "skillExpDevoteTotal", 0));
    }
    
    void init(int type, int battleExpDevote, int skillExpDevote, int battleExpDevoteTotal, int skillExpDevoteTotal)
    {
        this.type = type;
        this.battleExpDevote = battleExpDevote;
        this.skillExpDevote = skillExpDevote;
        this.battleExpDevoteTotal = battleExpDevoteTotal;
        this.skillExpDevoteTotal = skillExpDevoteTotal;
    }

    public static int sortByLoginTime(GuildMemberInfoObject x, GuildMemberInfoObject y)
    {
        // The weight is 3 minus type, and the multiplication widens the result to long. For
        // example, type 1 at time 1000 scores 2000 and type 2 at time 1500 scores 1500, so the
        // type 1 member sorts first. Type 3 scores 0.
        long priorityX = (3 - x.type) * x.lastConnectionTime;
        long priorityY = (3 - y.type) * y.lastConnectionTime;
        // Comparing Y to X gives descending order, highest score first.
        return priorityY.CompareTo(priorityX);
    }
}
