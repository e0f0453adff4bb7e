using System;
using LitJson;

/// <summary>
/// A set of three dinos (by evolution group) whose souls, equipped together on a target of
/// targetType (0 a dino, else a HouseType), give the set ability.
/// </summary>
[Serializable]
public class DinoSetInfoObject
{
	public int id;
	public int[] dinoIds;
	public int abilityID;
	public int targetType;

	public DinoSetInfoObject(JsonData json)
	{
		id = json.Int("id", Database.INVALID);
		dinoIds = json.IntArray("dinoIds");
		abilityID = json.Int("abilityID", Database.INVALID);
		targetType = json.Int("targetType", 0);
	}
}
