/*
 * Holds one guild skill entry: an id, an exp value and a recommend flag. The JSON constructor
 * passes 0 for exp and false for recommend as third arguments, and there is no parameterless
 * constructor.
 */
using System;
using LitJson;

[Serializable]
public class GuildDetailSkillInfoObject
{
    public int id;
    public int exp;
    public bool recommend;

    public GuildDetailSkillInfoObject(int id, int exp, bool recommend)
    {
        init(id, exp, recommend);
    }
    
    public GuildDetailSkillInfoObject(JsonData json)
    {
        init(JsonToValue.Int(json, "id"), JsonToValue.Int(json, "exp", 0), JsonToValue.Bool(json, "recommend", false));
    }
    
    void init(int id, int exp, bool recommend)
    {
        this.id = id;
        this.exp = exp;
        this.recommend = recommend;
    }
}
