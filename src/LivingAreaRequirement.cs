using System;
using LitJson;

/// <summary>
/// What unlocking one more living slot of a building type costs. earlyAccessRequiredSoulgem is the
/// price to unlock it before the tribe level is reached, -1 when that is not offered.
/// </summary>
[Serializable]
public class LivingAreaRequirement
{
	public HouseType type;
	public int slotID;
	public int requiredTribalLv;
	public int requiredWood;
	public int requiredStone;
	public int requiredSoulgem;
	public int earlyAccessRequiredSoulgem;

	public LivingAreaRequirement(JsonData json)
	{
		type = (HouseType)json.Int("type", Database.INVALID);
		slotID = json.Int("slotID", Database.INVALID);
		requiredTribalLv = json.Int("requiredTribalLv", 0);
		requiredWood = json.Int("requiredWood", 0);
		requiredStone = json.Int("requiredStone", 0);
		requiredSoulgem = json.Int("requiredSoulgem", 0);
		earlyAccessRequiredSoulgem = json.Int("earlyAccessRequiredSoulgem", Database.INVALID);
	}
}
