/*
 * Holds the fixed base stats for one soldier kind: id, attack type, base and maximum health and
 * attack, health and damage multipliers, and skill id arrays. The explicit and JSON constructors
 * both pass their values to init. ToJsonString serializes the same fields under the keys the JSON
 * constructor reads, so its output can be parsed back into an equal object.
 */
using System;
using System.Collections.Generic;
using LitJson;

[Serializable]
public class SoldierStaticInfoObject
{
    public int id;
    public int attackType;
    public int baseHP;
    public int baseATK;
    public int maxATK;
    public int maxHP;
    public float hpMultiplier;
    public float dpsMultiplier;
    public int[] activeSkills;
    public int[] passiveSkills;

    /// <summary>
    /// Leaves the skill arrays null, unlike the JSON path, which defaults them to empty arrays.
    /// </summary>
    public SoldierStaticInfoObject()
    {

    }

    /// <summary>
    /// The parameters put maxHP before maxATK, the reverse of the field order, so positional
    /// callers must follow this parameter list.
    /// </summary>
    public SoldierStaticInfoObject(int id, int attackType, int baseHP, int baseATK, int maxHP, int maxATK,
                                   float hpMultiplier, float dpsMultiplier, int[] activeSkills, int[] passiveSkills)
    {
        init(id, attackType, baseHP, baseATK, maxHP, maxATK, hpMultiplier, dpsMultiplier, activeSkills, passiveSkills);
    }

    public SoldierStaticInfoObject(JsonData json)
    {
        // Missing multipliers default to Database.NORMAL_MULTIPLIER, missing integers to
        // Database.INVALID, and missing skill lists to empty arrays.
        init(JsonToValue.Int(json, "id", Database.INVALID),
             JsonToValue.Int(json, "type", Database.INVALID),
             JsonToValue.Int(json, "baseHP", Database.INVALID),
             JsonToValue.Int(json, "baseATK", Database.INVALID),
             JsonToValue.Int(json, "maxHP", Database.INVALID),
             JsonToValue.Int(json, "maxATK", Database.INVALID),
             JsonToValue.Float(json, "hpMultiplier", Database.NORMAL_MULTIPLIER),
             JsonToValue.Float(json, "dpsMultiplier", Database.NORMAL_MULTIPLIER),
             JsonToValue.IntArray(json, "activeSkills", new int[0]),
             JsonToValue.IntArray(json, "passiveSkills", new int[0]));
    }

    private void init(int id, int attackType, int baseHP, int baseATK, int maxHP, int maxATK,
                      float hpMultiplier, float dpsMultiplier, int[] activeSkills, int[] passiveSkills)
    {
        this.id = id;
        this.attackType = attackType;
        this.baseHP = baseHP;
        this.baseATK = baseATK;
        this.maxHP = maxHP;
        this.maxATK = maxATK;
        this.hpMultiplier = hpMultiplier;
        this.dpsMultiplier = dpsMultiplier;
        this.activeSkills = activeSkills;
        this.passiveSkills = passiveSkills;
    }

    public string ToJsonString()
    {
        Dictionary<string, object> _soldier = new Dictionary<string, object>();
        _soldier.Add("id", id);
        _soldier.Add("type", attackType);
        _soldier.Add("baseHP", baseHP);
        _soldier.Add("baseATK", baseATK);
        _soldier.Add("maxHP", maxHP);
        _soldier.Add("maxATK", maxATK);
        _soldier.Add("hpMultiplier", hpMultiplier);
        _soldier.Add("dpsMultiplier", dpsMultiplier);
        _soldier.Add("activeSkills", activeSkills);
        _soldier.Add("passiveSkills", passiveSkills);
        return JsonMapper.ToJson(_soldier);
    }
}
