using System;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// One dinosaur the tribe owns: the values the server keeps for it, read from and written back to
/// the same JSON keys. Slot lists use -1 for an empty slot and -2 for a locked one.
/// </summary>
[Serializable]
public class DinoDynamicInfoObject
{
	/// <summary>Soul exp needed per soul level: level n needs n times this.</summary>
	public const int soulExpPerSoulLevel = 1000;
	/// <summary>Levels per soul level: soul level n opens at level 10(n-1)+1.</summary>
	public const int levelsPerSoulLevel = 10;

	public int id;
	public string nickname;
	public int staticDataID;
	public int curSkin;
	public int dinoZooID;
	public bool isLocked;
	public int exp;
	public int discoverId;
	public long startDiscoverTime;
	public int level;
	public int curLevelCap;
	public int soulLevel;
	public int soulExp;
	public int staminaBase;
	public long startHealingTime;
	public List<int> runeID = new List<int>();
	public List<int> battleItems = new List<int>();
	public bool isEquipped;
	public long startEquipCDTime;
	public List<int> equipDinoIds = new List<int>();
	public bool isInHOC;
	public int gender;
	public float ivHp;
	public float ivDps;
	public Element element;
	public List<int> equipPeopleIds = new List<int>();

	/// <summary>Exp and soul exp that a gain could not use (set by Dino.gainExp, not saved).</summary>
	[NonSerialized] public int wasteExp;
	[NonSerialized] public int wasteSoulExp;

	static readonly int[] defaultRuneSlots = { -1, -1, -1, -1, -1 };
	static readonly int[] defaultBattleItemSlots = { -1, -2, -2 };
	static readonly int[] defaultEquipDinoSlots = { -1, -2, -2 };
	static readonly int[] defaultPeopleSlots = { -1, -1 };

	public DinoDynamicInfoObject(
		int id,
		string nickname,
		int staticDataID,
		int curSkin,
		int dinoZooID,
		bool isLocked,
		int exp,
		int discoverId,
		long startDiscoverTime,
		int level,
		int curLevelCap,
		int soulLevel,
		int soulExp,
		int staminaBase,
		long startHealingTime,
		int[] runeID,
		int[] battleItems,
		bool isEquipped,
		long startEquipCDTime,
		int[] equipDinoIds,
		bool isInHOC,
		int gender,
		float ivHp,
		float ivDps,
		Element element,
		int[] equipPeopleIds
		)
	{
		init(id, nickname, staticDataID, curSkin, dinoZooID, isLocked, exp, discoverId, startDiscoverTime, level, curLevelCap,
			soulLevel, soulExp, staminaBase, startHealingTime, runeID, battleItems, isEquipped, startEquipCDTime, equipDinoIds,
			isInHOC, gender, ivHp, ivDps, element, equipPeopleIds);
	}

	/// <summary>
	/// A copy whose slot lists are its own, so changing the copy leaves other unchanged.
	/// </summary>
	public DinoDynamicInfoObject(DinoDynamicInfoObject other)
	{
		init(other.id, other.nickname, other.staticDataID, other.curSkin, other.dinoZooID, other.isLocked, other.exp,
			other.discoverId, other.startDiscoverTime, other.level, other.curLevelCap, other.soulLevel, other.soulExp,
			other.staminaBase, other.startHealingTime, other.runeID.ToArray(), other.battleItems.ToArray(), other.isEquipped,
			other.startEquipCDTime, other.equipDinoIds.ToArray(), other.isInHOC, other.gender, other.ivHp, other.ivDps,
			other.element, other.equipPeopleIds.ToArray());
		wasteExp = other.wasteExp;
		wasteSoulExp = other.wasteSoulExp;
	}

	/// <summary>
	/// Missing ids read as -1 (none); missing slot lists give the slots of a new dino.
	/// </summary>
	public DinoDynamicInfoObject(JsonData json)
	{
		init(
			json.Int("id", Database.INVALID),
			json.String("nickname", "default"),
			json.Int("staticDataID", Database.INVALID),
			json.Int("curSkin", Database.INVALID),
			json.Int("dinoZooID", Database.INVALID),
			json.Bool("isLocked", false),
			json.Int("exp", 0),
			json.Int("discoverId", Database.INVALID),
			json.Long("startDiscoverTime", Database.INVALID),
			json.Int("level", 1),
			json.Int("curLevelCap", levelsPerSoulLevel),
			json.Int("soulLevel", 1),
			json.Int("soulExp", 0),
			json.Int("staminaBase", 0),
			json.Long("startHealingTime", Database.INVALID),
			json.IntArray("runeID", defaultRuneSlots),
			json.IntArray("battleItems", defaultBattleItemSlots),
			json.Bool("isEquipped", false),
			json.Long("startEquipCDTime", Database.INVALID),
			json.IntArray("equipDinoIds", defaultEquipDinoSlots),
			json.Bool("isInHOC", false),
			json.Int("gender", 1),
			json.Float("ivHp", Database.NORMAL_MULTIPLIER),
			json.Float("ivDps", Database.NORMAL_MULTIPLIER),
			(Element)json.Int("element", (int)Element.none),
			json.IntArray("equipPeopleIds", defaultPeopleSlots)
			);
	}

	void init(
		int id, string nickname, int staticDataID, int curSkin, int dinoZooID, bool isLocked, int exp, int discoverId,
		long startDiscoverTime, int level, int curLevelCap, int soulLevel, int soulExp, int staminaBase, long startHealingTime,
		int[] runeID, int[] battleItems, bool isEquipped, long startEquipCDTime, int[] equipDinoIds, bool isInHOC, int gender,
		float ivHp, float ivDps, Element element, int[] equipPeopleIds)
	{
		this.id = id;
		this.nickname = nickname;
		this.staticDataID = staticDataID;
		this.curSkin = curSkin;
		this.dinoZooID = dinoZooID;
		this.isLocked = isLocked;
		this.exp = exp;
		this.discoverId = discoverId;
		this.startDiscoverTime = startDiscoverTime;
		this.level = level;
		this.curLevelCap = curLevelCap;
		this.soulLevel = soulLevel;
		this.soulExp = soulExp;
		this.staminaBase = staminaBase;
		this.startHealingTime = startHealingTime;
		if (runeID != null) this.runeID.AddRange(runeID);
		if (battleItems != null) this.battleItems.AddRange(battleItems);
		this.isEquipped = isEquipped;
		this.startEquipCDTime = startEquipCDTime;
		if (equipDinoIds != null) this.equipDinoIds.AddRange(equipDinoIds);
		this.isInHOC = isInHOC;
		this.gender = gender;
		this.ivHp = ivHp;
		this.ivDps = ivDps;
		this.element = element;
		if (equipPeopleIds != null) this.equipPeopleIds.AddRange(equipPeopleIds);
	}

	/// <summary>
	/// Writes the keys the JSON constructor reads.
	/// </summary>
	public JsonData ToObject()
	{
		JsonData json = new JsonData();
		json["id"] = id;
		json["nickname"] = nickname;
		json["staticDataID"] = staticDataID;
		json["curSkin"] = curSkin;
		json["dinoZooID"] = dinoZooID;
		json["isLocked"] = isLocked;
		json["exp"] = exp;
		json["discoverId"] = discoverId;
		json["startDiscoverTime"] = startDiscoverTime;
		json["level"] = level;
		json["curLevelCap"] = curLevelCap;
		json["soulLevel"] = soulLevel;
		json["soulExp"] = soulExp;
		json["staminaBase"] = staminaBase;
		json["startHealingTime"] = startHealingTime;
		json["runeID"] = toArray(runeID);
		json["battleItems"] = toArray(battleItems);
		json["isEquipped"] = isEquipped;
		json["startEquipCDTime"] = startEquipCDTime;
		json["equipDinoIds"] = toArray(equipDinoIds);
		json["isInHOC"] = isInHOC;
		json["gender"] = gender;
		json["ivHp"] = (double)ivHp;
		json["ivDps"] = (double)ivDps;
		json["element"] = (int)element;
		json["equipPeopleIds"] = toArray(equipPeopleIds);
		return json;
	}

	// Through JSON text, so an empty list still comes out as [].
	static JsonData toArray(List<int> list)
	{
		return JsonMapper.ToObject(new JsonReader(JsonMapper.ToJson(list)));
	}

	/// <summary>The villagers riding with this dino (people ids), -1 when the slot is empty.</summary>
	public int soldier1ID { get { return equipPeopleIds.Count > 0 ? equipPeopleIds[0] : -1; } }
	public int soldier2ID { get { return equipPeopleIds.Count > 1 ? equipPeopleIds[1] : -1; } }

	/// <summary>
	/// The highest soul level the dino's level allows: 1 up to level 10, 2 up to 20, and so on,
	/// at most Dino.maxSoulLevel.
	/// </summary>
	public int getSoulLevelLimit()
	{
		int limit = (level - 1) / levelsPerSoulLevel + 1;
		if (limit > Dino.maxSoulLevel) limit = Dino.maxSoulLevel;
		return limit < 0 ? 0 : limit;
	}

	/// <summary>Soul exp that fills the current soul level.</summary>
	public int getSoulExpLimit()
	{
		return soulLevel * soulExpPerSoulLevel;
	}

	/// <summary>
	/// True when exp can no longer raise the level: it has reached the dino's growth cap, the
	/// tribe level or the species' maximum.
	/// </summary>
	public bool isLevelLocked()
	{
		DatabaseManager dbm = DatabaseManager.getRuntime();
		int cap = curLevelCap;
		if (dbm.tribeInfo != null && dbm.tribeInfo.tribalLevel < cap) cap = dbm.tribeInfo.tribalLevel;
		DinoStaticInfoObject staticData;
		if (dbm.dinoSettings.TryGetValue(staticDataID, out staticData) && staticData.maxLevel < cap) cap = staticData.maxLevel;
		return level >= cap;
	}

	/// <summary>
	/// True when the soul can't grow until the dino levels: its soul level is above what the level
	/// allows, or it is at that limit with full soul exp.
	/// </summary>
	public bool isSoulLevelLocked()
	{
		int limit = getSoulLevelLimit();
		return soulLevel > limit || (soulLevel == limit && soulExp >= getSoulExpLimit());
	}

	/// <summary>True when other dinos are equipped on this one as souls.</summary>
	public bool isEquipping()
	{
		return equipDinoIds.Exists(x => x > 0);
	}

	public bool isEquippingRuneBattleItem()
	{
		return runeID.Exists(x => x > 0) || battleItems.Exists(x => x > 0);
	}

	/// <summary>
	/// Frees the souls equipped on this dino: each becomes unequipped and its slot empty.
	/// </summary>
	public void releaseSoul()
	{
		TribalInfoObject tribe = DatabaseManager.getRuntime().tribeInfo;
		for (int i = 0; i < equipDinoIds.Count; i++)
		{
			if (equipDinoIds[i] <= 0) continue;
			int soulID = equipDinoIds[i];
			DinoDynamicInfoObject soul = tribe.dinos.Find(x => x.id == soulID);
			if (soul != null) soul.isEquipped = false;
			equipDinoIds[i] = -1;
		}
	}

	/// <summary>
	/// Sends the villagers riding this dino home: they no longer guard it and their slots empty.
	/// </summary>
	public void releaseVillager()
	{
		TribalInfoObject tribe = DatabaseManager.getRuntime().tribeInfo;
		for (int i = 0; i < equipPeopleIds.Count; i++)
		{
			if (equipPeopleIds[i] <= 0) continue;
			int peopleID = equipPeopleIds[i];
			People p = tribe.people.Find(x => x.id == peopleID);
			if (p != null) p.updateDino(null);
			equipPeopleIds[i] = -1;
		}
	}
}
