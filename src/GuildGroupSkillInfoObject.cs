using System;

/// <summary>
/// A guild skill as the skill list shows it: its level (from the guild summary) with the exp
/// donated toward the next level and whether it is rallied (from the guild detail).
/// </summary>
[Serializable]
public class GuildGroupSkillInfoObject
{
	public int id;
	public int level;
	public int exp;
	public bool recommend;

	public GuildGroupSkillInfoObject(int id, int level, int exp, bool recommend)
	{
		this.id = id;
		this.level = level;
		this.exp = exp;
		this.recommend = recommend;
	}
}
