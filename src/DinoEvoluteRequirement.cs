using System;
using LitJson;

/// <summary>
/// The relics an evolution to star level starLv takes: relics[i] of item type 11 + i.
/// </summary>
[Serializable]
public class DinoEvoluteRequirement
{
	public int starLv;
	public int[] relics;

	public DinoEvoluteRequirement(JsonData json)
	{
		starLv = json.Int("starLv", Database.INVALID);
		relics = new int[(int)EvoluteItemType.enumMax];
		int[] amounts = json.IntArray("relics");
		for (int i = 0; i < relics.Length && i < amounts.Length; i++)
			relics[i] = amounts[i];
	}
}
