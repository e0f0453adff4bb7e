/*
 * Describes one game server entry: a shown id, a real id, a status code, a name and a host URL. It
 * is filled through init from arguments or from JSON keys that match the field names.
 */
using System;
using LitJson;

[Serializable]
public class GameServerInfoObject
{
    public int showId;
    /// <summary>
    /// This is kept separate from showId; the JSON supplies both, and nothing here links one to the
    /// other.
    /// </summary>
    public int realId;
    public int status;
    public string name;
    public string hostUrl;

    public GameServerInfoObject()
    {
    }
    
    public GameServerInfoObject(int showId, int realId, int status, string name, string hostUrl)
    {
        init(showId, realId, status, name, hostUrl);
    }
    
    public GameServerInfoObject(JsonData json)
    {
        init(JsonToValue.Int(json, "showId"), 
             JsonToValue.Int(json, "realId"), 
             JsonToValue.Int(json, "status"), 
             JsonToValue.String(json, "name"), 
             JsonToValue.String(json, "hostUrl"));
    }
    
    void init(int showId, int realId, int status, string name, string hostUrl)
    {
        this.showId = showId;
        this.realId = realId;
        this.status = status;
        this.name = name;
        this.hostUrl = hostUrl;
    }
}
