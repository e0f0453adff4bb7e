/*
 * Maps a guild level lv to the exp it requires, set once through init from arguments or the JSON
 * keys lv and requireExp; the private setters keep it read-only outside the class.
 */
using System;
using LitJson;

[Serializable]
public class GuildExpLimit
{
    public int lv { get; private set; }
    public int requireExp { get; private set; }

    public GuildExpLimit()
    {
    }

    public GuildExpLimit(int lv, int requireExp)
    {
        init(lv, requireExp);
    }

    public GuildExpLimit(JsonData json)
    {
        init(JsonToValue.Int(json, "lv"), JsonToValue.Int(json, "requireExp"));
    }

    void init(int lv, int requireExp)
    {
        this.lv = lv;
        this.requireExp = requireExp;
    }
}
