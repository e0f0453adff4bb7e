using System;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// Guild settings from the static sheet: the cost of founding a guild, the exp a donation gives
/// per coin or soul gem (more when the skill is rallied), and every guild skill's levels,
/// skillInfo[skill id][level].
/// </summary>
[Serializable]
public class GuildStaticInfoObject
{
	public int createGuildCoin;
	public int createGuildSoulgem;
	public int skillExpByCoinRate;
	public int skillExpBySoulGemRate;
	/// <summary>Extra share of exp for a rallied skill, e.g. 0.2.</summary>
	public float skillExpRalliedRate;
	public List<List<GuildStaticSkillInfoObject>> skillInfo = new List<List<GuildStaticSkillInfoObject>>();

	public GuildStaticInfoObject(JsonData json)
	{
		createGuildCoin = json.Int("createGuildCoin", 0);
		createGuildSoulgem = json.Int("createGuildSoulgem", 0);
		skillExpByCoinRate = json.Int("skillExpByCoinRate", 0);
		skillExpBySoulGemRate = json.Int("skillExpBySoulGemRate", 0);
		skillExpRalliedRate = json.Float("skillExpRalliedRate", 0f);

		for (int i = 0; i < (int)GuildSkillList.NumberOfSkills; i++)
			skillInfo.Add(new List<GuildStaticSkillInfoObject>());
		if (!json.Contains("skills"))
			return;
		for (int i = 0; i < json["skills"].Count; i++)
		{
			GuildStaticSkillInfoObject row = new GuildStaticSkillInfoObject(json["skills"][i]);
			if (row.id < 0 || row.level < 0)
				continue;
			while (skillInfo.Count <= row.id)
				skillInfo.Add(new List<GuildStaticSkillInfoObject>());
			List<GuildStaticSkillInfoObject> levels = skillInfo[row.id];
			while (levels.Count <= row.level)
				levels.Add(null);
			levels[row.level] = row;
		}
	}
}
