using System;
using LitJson;

/// <summary>
/// The tribe level that opens one defender slot of a tower type.
/// </summary>
[Serializable]
public class DefenseAreaRequirement
{
	public HouseType type;
	public int slotID;
	public int requiredTribalLv;

	public DefenseAreaRequirement(JsonData json)
	{
		type = (HouseType)json.Int("type", Database.INVALID);
		slotID = json.Int("slotID", Database.INVALID);
		requiredTribalLv = json.Int("requiredTribalLv", 0);
	}
}
