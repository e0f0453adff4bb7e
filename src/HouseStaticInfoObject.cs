using System;
using LitJson;

/// <summary>
/// One level of one building type from the static sheet: what it costs to reach and what it
/// yields.
/// </summary>
[Serializable]
public class HouseStaticInfoObject
{
	public int type;
	public int level;
	public int requiredTribalLv;
	public int requiredWood;
	public int requiredStone;
	public float baseHP;
	public float hpMultiplier;
	public float baseAtk;
	public float atkMultiplier;
	public float atkSpeed;
	public float profitBasis;
	public int profitLimit;

	public HouseStaticInfoObject(JsonData json)
	{
		type = json.Int("type", Database.INVALID);
		level = json.Int("level", Database.INVALID);
		requiredTribalLv = json.Int("requiredTribalLv", 0);
		requiredWood = json.Int("requiredWood", 0);
		requiredStone = json.Int("requiredStone", 0);
		baseHP = json.Float("baseHP", 0f);
		hpMultiplier = json.Float("hpMultiplier", Database.NORMAL_MULTIPLIER);
		baseAtk = json.Float("baseAtk", 0f);
		atkMultiplier = json.Float("atkMultiplier", Database.NORMAL_MULTIPLIER);
		atkSpeed = json.Float("atkSpeed", 0f);
		profitBasis = json.Float("profitBasis", 0f);
		profitLimit = json.Int("profitLimit", 0);
	}
}
