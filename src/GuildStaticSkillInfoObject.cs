using System;
using LitJson;

/// <summary>
/// One level of one guild skill from the static sheet: the guild level it needs, the exp to reach
/// the next level and its effect (e.g. 0.1 for 10% off).
/// </summary>
[Serializable]
public class GuildStaticSkillInfoObject
{
	public int id;
	public int level;
	public int groupId;
	public int guildLv;
	public int exp;
	public float effect;

	/// <summary>
	/// A skill not learnt: no effect.
	/// </summary>
	public GuildStaticSkillInfoObject()
	{
		id = Database.INVALID;
		level = 0;
		groupId = Database.INVALID;
		guildLv = 0;
		exp = 0;
		effect = 0f;
	}

	public GuildStaticSkillInfoObject(JsonData json)
	{
		id = json.Int("id", Database.INVALID);
		level = json.Int("level", 0);
		groupId = json.Int("groupId", Database.INVALID);
		guildLv = json.Int("guildLv", 0);
		exp = json.Int("exp", 0);
		effect = json.Float("effect", 0f);
	}

	/// <summary>
	/// The row of the guild's current level in the skill; a tribe without a guild, or a level the
	/// sheet lacks, gets the no-effect row.
	/// </summary>
	public static GuildStaticSkillInfoObject getGuildStaticSkillInfo(GuildSkillList skill, DatabaseManager dbm, GuildSummaryInfoObject guild)
	{
		int skillID = (int)skill;
		if (guild == null || guild.id <= 0 || dbm.guildSettings == null || guild.skillInfo == null || skillID >= guild.skillInfo.Length)
			return new GuildStaticSkillInfoObject();
		if (skillID >= dbm.guildSettings.skillInfo.Count)
			return new GuildStaticSkillInfoObject();
		int level = guild.skillInfo[skillID];
		var levels = dbm.guildSettings.skillInfo[skillID];
		if (level < 0 || level >= levels.Count || levels[level] == null)
			return new GuildStaticSkillInfoObject();
		return levels[level];
	}
}
