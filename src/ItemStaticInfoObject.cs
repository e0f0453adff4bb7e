using System;
using LitJson;

/// <summary>
/// One item from the static sheet (runes, battle items, formulas...): its kind (type, a
/// DatabaseManager.ItemType), level and effect value.
/// </summary>
[Serializable]
public class ItemStaticInfoObject
{
	/// <summary>
	/// Item kinds whose parameter adds to a dino's stats.
	/// </summary>
	public enum ItemType
	{
		AttackRune = DatabaseManager.ItemType.runeOfClaw,
		HPRune = DatabaseManager.ItemType.runeOfScale
	}

	public int id;
	public int type;
	public int level;
	public float parameter;

	public ItemStaticInfoObject()
	{
		id = Database.INVALID;
		type = Database.INVALID;
		level = 0;
		parameter = 0f;
	}

	public ItemStaticInfoObject(JsonData json)
	{
		id = json.Int("id", Database.INVALID);
		type = json.Int("type", Database.INVALID);
		level = json.Int("level", 0);
		parameter = json.Float("parameter", 0f);
	}
}
