/*
 * Holds one player's row on a ranking board. The row covers member id, name, country name, guild
 * full and short names, level, country, totem, standings point, rank position, a social-network
 * friend flag, and image and account fields. The JSON constructor maps server keys onto init's
 * parameters, and init copies each one into the matching public field.
 */
using System;
using LitJson;

[Serializable]
public class RankingInfoObject
{
    public int memeberID;
    public string name;
    public string countryName;
    public string guildFullName;
    public string guildShortName;
    public int tribalLevel;
    public int country;
    public int totem;
    public int standingsPoint;
    public int ranking;
    public bool fbFriend;
	public string imgURL;
    public string fbId;
    public string fbName;
    
    /// <summary>
    /// Sets nothing, so strings stay null and numbers stay zero, unlike the JSON path, which fills
    /// every string.
    /// </summary>
    public RankingInfoObject()
    {

    }

    public RankingInfoObject(int memeberID, string name, string countryName, string guildFullName, string guildShortName, int tribalLevel, int country, int totem,
                             int standingsPoint, int ranking, bool fbFriend, string imgURL, string fbId, string fbName)
    {
        init(memeberID, name, countryName, guildFullName, guildShortName, tribalLevel, country, totem, standingsPoint, ranking, fbFriend, imgURL, fbId, fbName);
    }

    /// <summary>
    /// Several key names differ from the fields: "memberId" fills memeberID, "bandName" and
    /// "bandShortName" fill the two guild names, "rank" fills ranking and "img" fills imgURL.
    /// </summary>
    public RankingInfoObject(JsonData json)
    {
        // A missing text key becomes an empty string, a missing number becomes Database.INVALID
        // and a missing "fbFriend" becomes Database.NORMAL_BOOLEAN.
        init(JsonToValue.Int(json, "memberId", Database.INVALID),
             JsonToValue.String(json, "name", string.Empty),
             JsonToValue.String(json, "countryName", string.Empty),
             JsonToValue.String(json, "bandName", string.Empty),
             JsonToValue.String(json, "bandShortName", string.Empty),
             JsonToValue.Int(json, "tribalLevel", Database.INVALID),
             JsonToValue.Int(json, "country", Database.INVALID),
             JsonToValue.Int(json, "totem", Database.INVALID),
             JsonToValue.Int(json, "standingsPoint", Database.INVALID),
             JsonToValue.Int(json, "rank", Database.INVALID),
             JsonToValue.Bool(json, "fbFriend", Database.NORMAL_BOOLEAN),
             JsonToValue.String(json, "img", string.Empty),
             JsonToValue.String(json, "fbId", string.Empty),
             JsonToValue.String(json, "fbName", string.Empty));
    }

    private void init(int memeberID, string name, string countryName, string guildFullName, string guildShortName, int tribalLevel, int country, int totem,
                      int standingsPoint, int ranking, bool fbFriend, string imgURL, string fbId, string fbName)
    {
        this.memeberID = memeberID;
        this.name = name;
        this.countryName = countryName;
        this.guildFullName = guildFullName;
        this.guildShortName = guildShortName;
        this.tribalLevel = tribalLevel;
        this.country = country;
        this.totem = totem;
        this.standingsPoint = standingsPoint;
        this.ranking = ranking;
        this.fbFriend = fbFriend;
        this.imgURL = imgURL;
        this.fbId = fbId;
        this.fbName = fbName;
    }
}
