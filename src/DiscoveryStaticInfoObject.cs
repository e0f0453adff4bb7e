using System;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// One level of one exploration zone from the static sheet: the tribe level that opens it, how
/// long an exploration takes (ms), the exp and soul gem cost of the next level, and the possible
/// rewards with their probabilities.
/// </summary>
[Serializable]
public class DiscoveryStaticInfoObject
{
	public int id;
	public int level;
	public int requireTribalLV;
	public long productTime;
	public int exp;
	public int requireCost;
	public List<ItemInfoObject> gifts = new List<ItemInfoObject>();

	public DiscoveryStaticInfoObject(JsonData json)
	{
		id = json.Int("id", Database.INVALID);
		level = json.Int("level", Database.INVALID);
		requireTribalLV = json.Int("requireTribalLV", 0);
		productTime = json.Long("productTime", 0);
		exp = json.Int("exp", 0);
		requireCost = json.Int("requireCost", 0);
		if (json.Contains("gifts"))
		{
			for (int i = 0; i < json["gifts"].Count; i++)
				gifts.Add(new ItemInfoObject(json["gifts"][i]));
		}
	}
}
