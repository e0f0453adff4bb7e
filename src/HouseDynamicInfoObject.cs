using System;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// One building of the tribe (house, tower, wall, space...): the values the server keeps for it,
/// read from and written back to the same JSON keys. type is a HouseType, profitType a
/// DatabaseManager.ProfitType.
/// </summary>
[Serializable]
public class HouseDynamicInfoObject
{
	public int id;
	public int type;
	public int level;
	public int positionID;
	public int profitType;
	public long profitStartTime;
	public int profit;
	public int photoID;
	public int livingAreaSize;
	/// <summary>Ids of the villagers living here.</summary>
	public List<int> peopleInHouse = new List<int>();
	/// <summary>Ids of the villagers defending here, in order.</summary>
	public List<int> defendedAreaPeopleSequence = new List<int>();
	/// <summary>Dino souls equipped here: -1 an empty slot, -2 a locked one.</summary>
	public List<int> equipDinoIds = new List<int>();
	public bool damaged;
	public long startDamagedTime;

	// An empty plot, as ExpandSign buys one: its soul slots locked.
	public HouseDynamicInfoObject()
	{
		init(Database.INVALID, (int)HouseType.space, 1, Database.INVALID, (int)DatabaseManager.ProfitType.nothing, Database.INVALID, 0, 1, 0,
			null, null, new int[] { -2, -2, -2 }, false, Database.INVALID);
	}

	public HouseDynamicInfoObject(int id, int type, int level, int positionID, int profitType, long profitStartTime, int profit,
		int photoID, int livingAreaSize, int[] peopleInHouse, int[] defendedAreaPeopleSequence, int[] equipDinoIds, bool damaged,
		long startDamagedTime)
	{
		init(id, type, level, positionID, profitType, profitStartTime, profit, photoID, livingAreaSize, peopleInHouse,
			defendedAreaPeopleSequence, equipDinoIds, damaged, startDamagedTime);
	}

	public HouseDynamicInfoObject(JsonData json)
	{
		init(
			json.Int("id", Database.INVALID),
			json.Int("type", Database.INVALID),
			json.Int("level", 1),
			json.Int("positionID", Database.INVALID),
			json.Int("profitType", (int)DatabaseManager.ProfitType.nothing),
			json.Long("profitStartTime", Database.INVALID),
			json.Int("profit", 0),
			json.Int("photoID", 1),
			json.Int("livingAreaSize", 0),
			json.IntArray("peopleInHouse"),
			json.IntArray("defendedAreaPeopleSequence"),
			json.IntArray("equipDinoIds"),
			json.Bool("damaged", false),
			json.Long("startDamagedTime", Database.INVALID)
			);
	}

	void init(int id, int type, int level, int positionID, int profitType, long profitStartTime, int profit, int photoID,
		int livingAreaSize, int[] peopleInHouse, int[] defendedAreaPeopleSequence, int[] equipDinoIds, bool damaged,
		long startDamagedTime)
	{
		this.id = id;
		this.type = type;
		this.level = level;
		this.positionID = positionID;
		this.profitType = profitType;
		this.profitStartTime = profitStartTime;
		this.profit = profit;
		this.photoID = photoID;
		this.livingAreaSize = livingAreaSize;
		if (peopleInHouse != null) this.peopleInHouse.AddRange(peopleInHouse);
		if (defendedAreaPeopleSequence != null) this.defendedAreaPeopleSequence.AddRange(defendedAreaPeopleSequence);
		if (equipDinoIds != null) this.equipDinoIds.AddRange(equipDinoIds);
		this.damaged = damaged;
		this.startDamagedTime = startDamagedTime;
	}

	/// <summary>
	/// Writes the keys the JSON constructor reads.
	/// </summary>
	public JsonData ToObject()
	{
		JsonData json = new JsonData();
		json["id"] = id;
		json["type"] = type;
		json["level"] = level;
		json["positionID"] = positionID;
		json["profitType"] = profitType;
		json["profitStartTime"] = profitStartTime;
		json["profit"] = profit;
		json["photoID"] = photoID;
		json["livingAreaSize"] = livingAreaSize;
		json["peopleInHouse"] = toArray(peopleInHouse);
		json["defendedAreaPeopleSequence"] = toArray(defendedAreaPeopleSequence);
		json["equipDinoIds"] = toArray(equipDinoIds);
		json["damaged"] = damaged;
		json["startDamagedTime"] = startDamagedTime;
		return json;
	}

	// Through JSON text, so an empty list still comes out as [].
	static JsonData toArray(List<int> list)
	{
		return JsonMapper.ToObject(new JsonReader(JsonMapper.ToJson(list)));
	}
}
