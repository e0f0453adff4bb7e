/*
 * Describes one ranking tier: a point threshold, a profit value, and defence and attack bonus
 * factors. These are set once through init and exposed as properties with private setters.
 */
using System;
using LitJson;

[Serializable]
public class RankingTierData
{
    public int point
    {
        get;
        private set;
    }
    public int profitSP
    {
        get;
        private set;
    }
    public float defBonus
    {
        get;
        private set;
    }
    public float atkBonus
    {
        get;
        private set;
    }
    public RankingTierData()
    {

    }

    public RankingTierData(int point, int profitSP, float defBonus, float atkBonus)
    {
        init(point, profitSP, defBonus, atkBonus);
    }

    public RankingTierData(JsonData json)
    {
        // "rank" fills point, "houseHp" fills defBonus and "houseDPS" fills atkBonus. Any missing
        // key falls back to Database.INVALID, including the two floats.
        init(JsonToValue.Int(json, "rank", Database.INVALID),
             JsonToValue.Int(json, "profitSp", Database.INVALID),
             JsonToValue.Float(json, "houseHp", Database.INVALID),
             JsonToValue.Float(json, "houseDPS", Database.INVALID));
    }

    private void init(int point, int profitSP, float defBonus, float atkBonus)
    {
        this.point = point;
        this.profitSP = profitSP;
        this.defBonus = defBonus;
        this.atkBonus = atkBonus;
    }
}
