using System;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// One dinosaur species from the static sheet: stats from level 1 to maxLevel, its evolution,
/// abilities, skins and the building type its soul fits.
/// </summary>
[Serializable]
public class DinoStaticInfoObject
{
	/// <summary>
	/// Building types a dino soul can be equipped on (the same numbers as HouseType).
	/// </summary>
	public static class DefenseType
	{
		public const int Hut = (int)HouseType.voodooTower;
		public const int ArrowTower = (int)HouseType.arrowTower;
		public const int EggTower = (int)HouseType.eggTower;
		public const int Wall = (int)HouseType.wall;
	}

	public int id;
	public int starLevel;
	public int maxLevel;
	public int baseHP;
	public int maxHP;
	public int baseATK;
	public int maxATK;
	public float atkSpeed;
	public int dinoZooType;
	/// <summary>The species this one evolves into, -1 for none.</summary>
	public int evoID;
	/// <summary>The species that evolves into this one, -1 for none (set after the sheet loads).</summary>
	public int evoFromID { get; private set; }
	public int abilityID;
	public int passiveAbilityID;
	public int dinoAbilityId;
	public int discoverAbilityId;
	public int defenseAbilityId;
	public int equipDefenseType;
	public int defaultSkinId;
	public List<int> availableSkinIdList = new List<int>();

	public DinoStaticInfoObject(JsonData json)
	{
		id = json.Int("id", Database.INVALID);
		starLevel = json.Int("starLevel", 1);
		maxLevel = json.Int("maxLevel", 1);
		baseHP = json.Int("baseHP", 0);
		maxHP = json.Int("maxHP", 0);
		baseATK = json.Int("baseATK", 0);
		maxATK = json.Int("maxATK", 0);
		atkSpeed = json.Float("atkSpeed", 0f);
		dinoZooType = json.Int("dinoZooType", 1);
		evoID = json.Int("evoID", Database.INVALID);
		evoFromID = Database.INVALID;
		abilityID = json.Int("abilityID", Database.INVALID);
		passiveAbilityID = json.Int("passiveAbilityID", Database.INVALID);
		dinoAbilityId = json.Int("dinoAbilityId", Database.INVALID);
		discoverAbilityId = json.Int("discoverAbilityId", Database.INVALID);
		defenseAbilityId = json.Int("defenseAbilityId", Database.INVALID);
		equipDefenseType = json.Int("equipDefenseType", Database.INVALID);
		defaultSkinId = json.Int("defaultSkinId", Database.INVALID);
		// includes the default skin
		availableSkinIdList.AddRange(json.IntArray("availableSkinIdList"));
	}

	public void setEvoFromID(int evoFromID)
	{
		this.evoFromID = evoFromID;
	}
}
