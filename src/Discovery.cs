using System;
using LitJson;

/// <summary>
/// One of the tribe's exploration zones: its id, the level it has reached and the exp gathered
/// toward the next level.
/// </summary>
[Serializable]
public class Discovery
{
    public int id;
    public int level;
    public int exp;

    public Discovery(int id, int level, int exp)
    {
        this.id = id;
        this.level = level;
        this.exp = exp;
    }

    public Discovery(JsonData json)
        : this(JsonToValue.Int(json, "id", Database.INVALID),
               JsonToValue.Int(json, "level", 1),
               JsonToValue.Int(json, "exp", 0))
    {
    }

    /// <summary>
    /// Exp one exploration of the zone gives: one point per level of the exploring dino, e.g. 12
    /// for a level 12 dino.
    /// </summary>
    public static int getExploreExp(int dinoLevel, Discovery discovery)
    {
        return dinoLevel;
    }
}
