using System;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// One dino skin from the static sheet: its series (themeId, 0 for none), price in soul gems (0
/// for not sold), sale and discount windows, and the bonuses it gives once collected.
/// </summary>
[Serializable]
public class DinoSkinStaticInfoObject
{
	public int id;
	public int themeId;
	public int cost;
	/// <summary>Fraction taken off the cost while the discount runs, e.g. 0.25.</summary>
	public float discount;
	public long discountEndTime;
	public long sellEndTime;
	public List<DinoSkinSkillInfo> skills = new List<DinoSkinSkillInfo>();

	public DinoSkinStaticInfoObject(JsonData json)
	{
		id = json.Int("id", Database.INVALID);
		themeId = json.Int("themeId", 0);
		cost = json.Int("cost", 0);
		discount = json.Float("discount", 0f);
		discountEndTime = json.Long("discountEndTime", 0);
		sellEndTime = json.Long("sellEndTime", 0);
		if (json.Contains("skills"))
		{
			for (int i = 0; i < json["skills"].Count; i++)
				skills.Add(new DinoSkinSkillInfo(json["skills"][i]));
		}
	}

	/// <summary>
	/// The bonus of the given type and target that the collected skins of the dino's species add:
	/// the default skin always counts, others when owned (the player's own skins for the player's
	/// dinos, the attacker's skins of a replay for others).
	/// </summary>
	public static float getSkillsEffect(DinoDynamicInfoObject dino, DatabaseManager dbm, int target, DinoSkinSkillType type)
	{
		DinoStaticInfoObject species;
		if (dino == null || !dbm.dinoSettings.TryGetValue(dino.staticDataID, out species))
			return 0f;
		List<int> owned = (dbm.tribeInfo != null && dbm.tribeInfo.dinos.Contains(dino)) ? dbm.possessDinoSkinsList : dbm.backupDinoSkinsList;
		float sum = 0f;
		foreach (int skinID in species.availableSkinIdList)
		{
			DinoSkinStaticInfoObject skin;
			if (!dbm.dinoSkinsStatic.TryGetValue(skinID, out skin))
				continue;
			if (skinID != species.defaultSkinId && !owned.Contains(skinID))
				continue;
			foreach (DinoSkinSkillInfo skill in skin.skills)
			{
				if (skill.target == target && skill.type == type)
					sum += skill.value;
			}
		}
		return sum;
	}
}
