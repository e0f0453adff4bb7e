/*
 * Holds one soldier's type, attack type, health and attack buffs, and active and passive skill id
 * arrays. It can be read from JSON and written back by ToJsonString, which uses the same keys.
 */
using System;
using System.Collections.Generic;
using LitJson;

[Serializable]
public class SoldierInfoObject
{
    public int type;
    public int attackType;
    public float hpBuff;
    public float attackBuff;
    public int[] activeSkills;
    public int[] passiveSkills;

    public SoldierInfoObject()
    {
        // Gives empty skill arrays rather than null, so callers can iterate them without a check.
        init(0, 0, 0f, 0f, new int[0], new int[0]);
    }

    public SoldierInfoObject(int type, int attackType, float hpBuff, float attackBuff, int[] activeSkills, int[] passiveSkills)
    {
        init(type, attackType, hpBuff, attackBuff, activeSkills, passiveSkills);
    }

    public SoldierInfoObject(JsonData json)
    {
        // The key "id" fills type and "type" fills attackType. ToJsonString writes them back under
        // the same names, so the values survive a round trip.
        init(JsonToValue.Int(json, "id", Database.INVALID),
             JsonToValue.Int(json, "type", Database.INVALID),
             JsonToValue.Float(json, "hpBuff", Database.INVALID),
             JsonToValue.Float(json, "atkBuff", Database.INVALID),
             JsonToValue.IntArray(json, "activeSkills", new int[0]),
             JsonToValue.IntArray(json, "passiveSkills", new int[0]));
    }

    private void init(int type, int attackType, float hpBuff, float attackBuff, int[] activeSkills, int[] passiveSkills)
    {
        this.type = type;
        this.attackType = attackType;
        this.hpBuff = hpBuff;
        this.attackBuff = attackBuff;
        // The arrays are stored by reference, not copied, so later changes to the caller's arrays
        // show up here.
        this.activeSkills = activeSkills;
        this.passiveSkills = passiveSkills;
    }

    public string ToJsonString()
    {
        Dictionary<string, object> _soldier = new Dictionary<string, object>();
        _soldier.Add("id", type);
        _soldier.Add("type", attackType);
        _soldier.Add("hpBuff", hpBuff);
        _soldier.Add("atkBuff", attackBuff);
        _soldier.Add("activeSkills", activeSkills);
        _soldier.Add("passiveSkills", passiveSkills);
        return JsonMapper.ToJson(_soldier);
    }
}
