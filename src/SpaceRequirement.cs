/*
 * Pairs a maximum position id with a required level and a resource value. All three are set once
 * through init and exposed as properties with private setters.
 */
using System;
using LitJson;

[Serializable]
public class SpaceRequirement
{
    public int maxPositionID
    {
        get;
        private set;
    }
    public int requiredlv
    {
        get;
        private set;
    }
    public int resource
    {
        get;
        private set;
    }

    public SpaceRequirement()
    {

    }

    public SpaceRequirement(int maxPositionID, int requiredlv, int resource)
    {
        init(maxPositionID, requiredlv, resource);
    }

    public SpaceRequirement(JsonData json)
    {
        // The key "tribalLv" fills requiredlv, and any missing key yields Database.INVALID.
        init(JsonToValue.Int(json, "maxPositionID", Database.INVALID),
             JsonToValue.Int(json, "tribalLv", Database.INVALID),
             JsonToValue.Int(json, "resource", Database.INVALID));
    }

    private void init(int maxPositionID, int requiredlv, int resource)
    {
        this.maxPositionID = maxPositionID;
        this.requiredlv = requiredlv;
        this.resource = resource;
    }
}
