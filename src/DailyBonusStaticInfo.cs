using System;
using LitJson;

/// <summary>
/// The gift of one login day (num, from 1) of one month.
/// </summary>
[Serializable]
public class DailyBonusStaticInfo
{
	public int month;
	public int num;
	public ItemInfoObject bonus;

	public DailyBonusStaticInfo(JsonData json)
	{
		month = json.Int("month", Database.INVALID);
		num = json.Int("num", Database.INVALID);
		bonus = new ItemInfoObject(json.Int("type", Database.INVALID), json.Int("amount", 0));
	}
}
