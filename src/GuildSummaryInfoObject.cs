using System;
using LitJson;

/// <summary>
/// A guild (band) as lists and other tribes see it. skillInfo holds the level of each guild skill,
/// indexed by GuildSkillList. A tribe without a guild has id -1 and an empty name.
/// </summary>
[Serializable]
public class GuildSummaryInfoObject
{
	public int id;
	public string outerBulletin;
	public string name;
	public string initials;
	public int level;
	public int exp;
	public int totalSkillLv;
	public int rank;
	public int population;
	/// <summary>Whether this tribe has applied to join the guild.</summary>
	public bool isApplied;
	public int[] skillInfo;

	public GuildSummaryInfoObject()
	{
		init(Database.INVALID, string.Empty, string.Empty, string.Empty, 0, 0, 0, 0, 0, false, null);
	}

	public GuildSummaryInfoObject(int id, string outerBulletin, string name, string initials, int level, int exp, int totalSkillLv,
		int rank, int population, bool isApplied, int[] skillInfo)
	{
		init(id, outerBulletin, name, initials, level, exp, totalSkillLv, rank, population, isApplied, skillInfo);
	}

	public GuildSummaryInfoObject(JsonData json)
	{
		init(
			json.Int("id", Database.INVALID),
			json.String("outerBulletin", string.Empty),
			json.String("name", string.Empty),
			json.String("shortName", string.Empty),
			json.Int("level", 0),
			json.Int("exp", 0),
			json.Int("totalSkillLv", 0),
			json.Int("rank", 0),
			json.Int("population", 0),
			json.Bool("isApplied", false),
			json.IntArray("skillInfo")
			);
	}

	void init(int id, string outerBulletin, string name, string initials, int level, int exp, int totalSkillLv, int rank,
		int population, bool isApplied, int[] skillInfo)
	{
		this.id = id;
		this.outerBulletin = outerBulletin;
		this.name = name;
		this.initials = initials;
		this.level = level;
		this.exp = exp;
		this.totalSkillLv = totalSkillLv;
		this.rank = rank;
		this.population = population;
		this.isApplied = isApplied;
		// one level per skill, 0 for skills not learnt
		this.skillInfo = new int[(int)GuildSkillList.NumberOfSkills];
		if (skillInfo != null)
			Array.Copy(skillInfo, this.skillInfo, Math.Min(skillInfo.Length, this.skillInfo.Length));
	}

	/// <summary>
	/// Writes the keys the JSON constructor reads.
	/// </summary>
	public JsonData ToObject()
	{
		JsonData json = new JsonData();
		json["id"] = id;
		json["outerBulletin"] = outerBulletin;
		json["name"] = name;
		json["shortName"] = initials;
		json["level"] = level;
		json["exp"] = exp;
		json["totalSkillLv"] = totalSkillLv;
		json["rank"] = rank;
		json["population"] = population;
		json["isApplied"] = isApplied;
		json["skillInfo"] = JsonMapper.ToObject(new JsonReader(JsonMapper.ToJson(skillInfo)));
		return json;
	}
}
