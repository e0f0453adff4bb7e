/*
 * Holds one player's tribe state: counters, timestamps, and the lists of villagers, houses, dinos,
 * items and other owned objects. The field-by-field, copy and JSON constructors all end in init.
 * Init copies scalars, appends array contents to the field lists, indexes evolution-item
 * production by id, and then links each dino to its equipped villagers. ToObject writes the state
 * back to JsonData under the keys the JSON constructor reads, so shared keys survive a round trip.
 * The remaining helpers count and search the lists, and addFriendlyPoint applies a daily cap read
 * from the runtime DatabaseManager.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;

[Serializable]
public class TribalInfoObject
{
	public const int gachaBonus = 30;

	public long memberID;
	public int country;
	public bool plus;
	public int coin;
	public int vaultLimitLv;
	public int friendlyPoint;
	public int summonPoint;
	public int soulGem;
	public int clover;
	public int summonGem;
	public int freebieToken;
	public int hocPoint;
	public int meat;
	public int grass;
	public int fish;
	public int shell;
	public int wood;
	public int stone;
	public int honey;
	public int dinoLimit;
	/// <summary>
	/// These collections start empty and init appends to them with AddRange rather than replacing
	/// them, so each constructor fills fresh lists. produceDataList is the exception: init replaces
	/// it by reference.
	/// </summary>
	public List<People> people = new List<People>();
	public List<HouseDynamicInfoObject> houses = new List<HouseDynamicInfoObject>();
	public List<DinoZooInfoObject> dinoZoos = new List<DinoZooInfoObject>();
	public List<DinoDynamicInfoObject> dinos = new List<DinoDynamicInfoObject>();
	public List<Discovery> discovery = new List<Discovery>();
	public List<ItemInfoObject> backpack = new List<ItemInfoObject>();
	public List<BlessingDynamicInfoObject> blessings = new List<BlessingDynamicInfoObject>();
	public Dictionary<int, EvoItemProductionInfo> evoItemProductionInfos = new Dictionary<int, EvoItemProductionInfo>();
	public List<int> pveProgress = new List<int>();
	/// <summary>
	/// ghostfires and hocMemberInfo keep their initial values under every constructor and are not
	/// written by ToObject.
	/// </summary>
	public List<float> ghostfires = new List<float>();
	public HouseOfChiefsMemberInfoObject hocMemberInfo = new HouseOfChiefsMemberInfoObject();

	/// <summary>
	/// Read from and written to the JSON key soulGemNum, not gachaCounter.
	/// </summary>
	public int gachaCounter;
	public int pvpRaidTimes;
	public int pvpRankTimes;
	public long pvpRaidLastAddTime;
	public long pvpRankLastAddTime;
	public long profitSPstartTime;
	public int profitSP;
	public int receiveFriendlyPoint;
	public int devoteBandSkillByCoin;

	public int tribalLevel;
	public int tribalExp;
	public int rank;
	public int photoID_Background;
	/// <summary>
	/// Carried in JSON under the key totem.
	/// </summary>
	public int photoID_Totem;
	
	/// <summary>
	/// Both daily-login values are 0 when the JSON has no dailyLogin object, and -1 when that
	/// object lacks the field.
	/// </summary>
	public long dailyBonusLastDate;
	public int dailyBonusTimes;
	
	public long lastRaidDefTime;
	public long lastRankDefTime;
	public int rankGroup;
	/// <summary>
	/// Keyed by each entry's produceId. Init stores the dictionary it receives, so the copy
	/// constructor shares one instance with its source.
	/// </summary>
	public Dictionary<int, ProduceData> produceDataList = new Dictionary<int, ProduceData>();

	
	/// <summary>
	/// Leaves every number at zero and every collection empty; init is not called, so no
	/// dino-to-villager linking happens.
	/// </summary>
	public TribalInfoObject() {}

	/// <summary>
	/// Arguments are positional and forwarded unchanged to init. Their order differs from the field
	/// declarations, for example pvpRaidLastAddTime comes before pvpRankTimes, and vaultLimit lands
	/// in vaultLimitLv.
	/// </summary>
	public TribalInfoObject(
		long memberID,
		bool plus,
		int country,
		int receiveFriendlyPoint,
		int devoteBandSkillByCoin,
		int coin,
		int vaultLimit,
		int friendlyPoint,
		int summonPoint,
		int soulGem,
		int clover,
		int summonGem,
		int freebieToken,
		int hocPoint,
		int meat,
		int grass,
		int fish,
		int shell,
		int wood,
		int stone,
		int honey,
		int dinoLimit,
		int gachaCounter,
		int pvpRaidTimes,
		long pvpRaidLastAddTime,
		int pvpRankTimes,
		long pvpRankLastAddTime,
		long profitSPstartTime,
		int profitSP,
		int tribalLevel,
		int tribalExp,
		int rank,
		int rankGroup,
		int photoID_Background,
		int photoID_Totem,
		long dailyBonusLastDate,
		int dailyBonusTimes,
		People[] people,
		HouseDynamicInfoObject[] houses,
		DinoZooInfoObject[] dinoZoos,
		DinoDynamicInfoObject[] dinos,
		Discovery[] discoveries,
		ItemInfoObject[] backpack,
		BlessingDynamicInfoObject[] blessings,
		EvoItemProductionInfo[] evoItemProductionInfo,
		int[] pveProgress,
		long lastRaidDefTime,
		long lastRankDefTime,
		Dictionary<int,ProduceData> produceData
		) {
		init(memberID, plus, country, receiveFriendlyPoint, devoteBandSkillByCoin, coin, vaultLimit, friendlyPoint, summonPoint, soulGem, clover, summonGem, freebieToken, hocPoint, meat, grass, fish, shell, wood, stone, honey, dinoLimit, gachaCounter,
			pvpRaidTimes, pvpRaidLastAddTime, pvpRankTimes, pvpRankLastAddTime, profitSPstartTime, profitSP, tribalLevel, tribalExp, rank, rankGroup, photoID_Background, photoID_Totem, dailyBonusLastDate, dailyBonusTimes,
			people, houses, dinoZoos, dinos, discoveries, backpack, blessings, evoItemProductionInfo, pveProgress, lastRaidDefTime, lastRankDefTime, produceData
			);
	}

	/// <summary>
	/// Builds new lists, but their elements (villagers, houses, dinos, items and so on) are the
	/// same objects as in other, and produceDataList is the same dictionary. The evolution
	/// dictionary is flattened to an array so init can rebuild it keyed by id. Because init relinks
	/// roles, each shared villager gets updateDino called again.
	/// </summary>
	public TribalInfoObject(TribalInfoObject other) {
		EvoItemProductionInfo[] info = new EvoItemProductionInfo[other.evoItemProductionInfos.Count];
		int i = 0;
		foreach (KeyValuePair<int, EvoItemProductionInfo> kvp in other.evoItemProductionInfos) {
			info[i] = kvp.Value;
			i++;
		}
		init(other.memberID, other.plus, other.country, other.receiveFriendlyPoint, other.devoteBandSkillByCoin, other.coin, other.vaultLimitLv, other.friendlyPoint, other.summonPoint, other.soulGem, other.clover, other.summonGem, other.freebieToken, other.hocPoint,
			other.meat, other.grass, other.fish, other.shell, other.wood, other.stone, other.honey, other.dinoLimit, other.gachaCounter,
			other.pvpRaidTimes, other.pvpRaidLastAddTime, other.pvpRankTimes, other.pvpRankLastAddTime, other.profitSPstartTime, other.profitSP, other.tribalLevel, other.tribalExp, other.rank, other.rankGroup, other.photoID_Background, other.photoID_Totem,
			other.dailyBonusLastDate, other.dailyBonusTimes, other.people.ToArray(), other.houses.ToArray(), other.dinoZoos.ToArray(), other.dinos.ToArray(), other.discovery.ToArray(), other.backpack.ToArray(), other.blessings.ToArray(), info,
			other.pveProgress.ToArray(), other.lastRaidDefTime, other.lastRankDefTime, other.produceDataList
		);
	}

	/// <summary>
	/// Builds the state from server JSON. Each absent array key yields an empty array, so the lists
	/// end up empty rather than null. Villagers are built with this object as their owner before
	/// init runs.
	/// </summary>
	public TribalInfoObject(JsonData json) {
		People[] people;
		if (((IDictionary)json).Contains("people")) {
			people = new People[json["people"].Count];
			for(int j = 0; j < json["people"].Count; j++) {
				people[j] = new People(new People.Data(json["people"][j]), this, null, null);
			}
		} else
			people = new People[0];

		HouseDynamicInfoObject[] houses;
		if (((IDictionary)json).Contains("houses")) {
			houses = new HouseDynamicInfoObject[json["houses"].Count];
			for(int j = 0; j < json["houses"].Count; j++) {
				houses[j] = new HouseDynamicInfoObject(json["houses"][j]);
			}
		} else 
			houses = new HouseDynamicInfoObject[0];
		
		DinoZooInfoObject[] dinoZoos;
		if (((IDictionary)json).Contains("dinoZoos")) {
			dinoZoos = new DinoZooInfoObject[json["dinoZoos"].Count];
			for(int j = 0; j < json["dinoZoos"].Count; j++) {
				dinoZoos[j] = new DinoZooInfoObject(json["dinoZoos"][j]);
			}
		} else
			dinoZoos = new DinoZooInfoObject[0];
		
		DinoDynamicInfoObject[] dinos;
		if (((IDictionary)json).Contains("dinos")) {
			dinos = new DinoDynamicInfoObject[json["dinos"].Count];
			for(int j = 0; j < json["dinos"].Count; j++) {
				dinos[j] = new DinoDynamicInfoObject(json["dinos"][j]);
			}
		} else
			dinos = new DinoDynamicInfoObject[0];
		
		Discovery[] discovery;
		if (((IDictionary)json).Contains("discovery")) {
			discovery = new Discovery[json["discovery"].Count];
			for(int j = 0; j < json["discovery"].Count; j++) {
				discovery[j] = new Discovery(json["discovery"][j]);
			}
		} else
			discovery = new Discovery[0];
		
		ItemInfoObject[] backpack;
		if (((IDictionary)json).Contains("backpack")) {
			backpack = new ItemInfoObject[json["backpack"].Count];
			for(int j = 0; j < json["backpack"].Count; j++) {
				backpack[j] = new ItemInfoObject(json["backpack"][j]);
			}
		} else
			backpack = new ItemInfoObject[0];
		
		BlessingDynamicInfoObject[] blessings;
		if (((IDictionary)json).Contains("blessings")) {
			blessings = new BlessingDynamicInfoObject[json["blessings"].Count];
			for(int j = 0; j < json["blessings"].Count; j++) {
				blessings[j] = new BlessingDynamicInfoObject(json["blessings"][j]);
			}
		} else
			blessings = new BlessingDynamicInfoObject[0];

		EvoItemProductionInfo[] evoItemInfo;
		if (((IDictionary)json).Contains("evoItem")) {
			evoItemInfo = new EvoItemProductionInfo[json["evoItem"].Count];
			for(int j = 0; j < json["evoItem"].Count; j++) {
				evoItemInfo[j] = new EvoItemProductionInfo(json["evoItem"][j]);
			}
		} else
			evoItemInfo = new EvoItemProductionInfo[0];

		
		long dailyBonusLastDate = 0;
		int dailyBonusTimes = 0;
		if(((IDictionary)json).Contains("dailyLogin")) {
			JsonData dailyLogin = json["dailyLogin"];
			// The -1 defaults mark a dailyLogin object missing these fields, distinct from the 0
			// left when dailyLogin is absent altogether.
			dailyBonusLastDate	= JsonToValue.Long(dailyLogin, "receiveTime", -1);
			dailyBonusTimes 	= JsonToValue.Int( dailyLogin, "num", -1);
		}

		int[] pveProgress = JsonToValue.IntArray(json, "pveStages", null);

		Dictionary<int, ProduceData> produceData = new Dictionary<int, ProduceData>();
		// Entries are keyed by produceId, or -1 if absent. Dictionary.Add throws on a repeated
		// key, so two entries with the same produceId, or two without one, abort construction.
		if (((IDictionary)json).Contains("produceResource")) {
			for(int j = 0; j < json["produceResource"].Count; j++) {
				int produceID  = JsonToValue.Int(json["produceResource"][j], "produceId", -1);
				produceData.Add(produceID, new ProduceData(json["produceResource"][j]));
			}
		}

		// Several JSON keys differ from field names: soulGemNum feeds gachaCounter, totem feeds
		// photoID_Totem, and vaultLimitLv feeds the vaultLimit argument.
		init(
			JsonToValue.Long (json, "memberId"),
			JsonToValue.Bool (json, "plus"),
			JsonToValue.Int (json, "country"),
			JsonToValue.Int (json, "receiveFriendlyPoint"),
			JsonToValue.Int (json, "devoteBandSkillByCoin"),
			JsonToValue.Int (json, "coin"),
			JsonToValue.Int (json, "vaultLimitLv"),
			JsonToValue.Int (json, "friendlyPoint"),
			JsonToValue.Int (json, "summonPoint"),
			JsonToValue.Int (json, "soulGem"),
			JsonToValue.Int (json, "clover"),
			JsonToValue.Int (json, "summonGem"),
			JsonToValue.Int (json, "freebieToken"),
			JsonToValue.Int (json, "hocPoint"),
			JsonToValue.Int (json, "meat"),
			JsonToValue.Int (json, "grass"),
			JsonToValue.Int (json, "fish"),
			JsonToValue.Int (json, "shell"),
			JsonToValue.Int (json, "wood"),
			JsonToValue.Int (json, "stone"),
			JsonToValue.Int (json, "honey"),
			JsonToValue.Int (json, "dinoLimit"),
			JsonToValue.Int (json, "soulGemNum"),
			JsonToValue.Int (json, "pvpRaidNum"),
			JsonToValue.Long(json, "pvpRaidNumLastAddTime"),
			JsonToValue.Int (json, "pvpRankNum"),
			JsonToValue.Long(json, "pvpRankNumLastAddTime"),
			JsonToValue.Long(json, "profitSpStartTime"),
			JsonToValue.Int (json, "profitSp"),
			JsonToValue.Int (json, "tribalLevel"),
			JsonToValue.Int (json, "tribalExp"),
			JsonToValue.Int (json, "rank"),
			JsonToValue.Int (json, "rankGroup"),
			JsonToValue.Int (json, "photoID_Background"),
			JsonToValue.Int (json, "totem"),
			dailyBonusLastDate,
			dailyBonusTimes,
			people, houses, dinoZoos, dinos, discovery, backpack, blessings, evoItemInfo,
			pveProgress,
			JsonToValue.Long(json, "lastRaidDefTime"),
			JsonToValue.Long(json, "lastRankDefTime"),
			produceData
		);
	}

	/// <summary>
	/// Final step shared by every filling constructor. Scalars are assigned first, then the
	/// collections. The dino equipment slots are reconciled last, because that step needs both
	/// people and dinos already populated.
	/// </summary>
	void init(
		long memberID,
		bool plus,
		int country,
		int receiveFriendlyPoint,
		int devoteBandSkillByCoin,
		int coin,
		int vaultLimitLv,
		int friendlyPoint,
		int summonPoint,
		int soulGem,
		int clover,
		int summonGem,
		int freebieToken,
		int hocPoint,
		int meat,
		int grass,
		int fish,
		int shell,
		int wood,
		int stone,
		int honey,
		int dinoLimit,
		int gachaCounter,
		int pvpRaidTimes,
		long pvpRaidLastAddTime,
		int pvpRankTimes,
		long pvpRankLastAddTime,
		long profitSPstartTime,
		int profitSP,
		int tribalLevel,
		int tribalExp,
		int rank,
		int rankGroup,
		int photoID_Background,
		int photoID_Totem,
		long dailyBonusLastDate,
		int dailyBonusTimes,
		People[] people,
		HouseDynamicInfoObject[] houses,
		DinoZooInfoObject[] dinoZoos,
		DinoDynamicInfoObject[] dinos,
		Discovery[] discoveries,
		ItemInfoObject[] backpack,
		BlessingDynamicInfoObject[] blessings,
		EvoItemProductionInfo[] evoItemProduction,
		int[] pveProgress,
		long lastRaidDefTime,
		long lastRankDefTime,
		Dictionary<int,ProduceData> produceData
		) {

		this.memberID			= memberID;
		this.plus				= plus;
		this.country			= country;
		this.coin				= coin;
		this.vaultLimitLv		= vaultLimitLv;
		this.friendlyPoint		= friendlyPoint;
		this.summonPoint		= summonPoint;
		this.soulGem			= soulGem;
		this.clover				= clover;
		this.summonGem			= summonGem;
		this.freebieToken		= freebieToken;
		this.hocPoint			= hocPoint;
		this.meat				= meat;
		this.grass				= grass;
		this.fish				= fish;
		this.shell				= shell;
		this.wood				= wood;
		this.stone				= stone;
		this.honey				= honey;
		this.dinoLimit			= dinoLimit;
		this.gachaCounter		= gachaCounter;
		this.pvpRaidTimes		= pvpRaidTimes;
		this.pvpRaidLastAddTime	= pvpRaidLastAddTime;
		this.pvpRankTimes		= pvpRankTimes;
		this.pvpRankLastAddTime	= pvpRankLastAddTime;
		this.profitSPstartTime	= profitSPstartTime;
		this.profitSP			= profitSP;
		this.tribalLevel		= tribalLevel;
		this.tribalExp			= tribalExp;
		this.rank				= rank;
		this.rankGroup			= rankGroup;
		this.photoID_Background	= photoID_Background;
		this.photoID_Totem		= photoID_Totem;
		this.receiveFriendlyPoint = receiveFriendlyPoint;
		this.devoteBandSkillByCoin = devoteBandSkillByCoin;
		this.dailyBonusLastDate = dailyBonusLastDate;
		this.dailyBonusTimes = dailyBonusTimes;
		this.people.AddRange(people);
		this.houses.AddRange(houses);
		this.dinoZoos.AddRange(dinoZoos);
		this.dinos.AddRange(dinos);
		this.discovery.AddRange(discoveries);
		this.backpack.AddRange(backpack);
		this.blessings.AddRange(blessings);
		for(int j=0; j < evoItemProduction.Length; j++) {
			// Keyed by each entry's id; a repeated id makes Dictionary.Add throw.
			this.evoItemProductionInfos.Add(evoItemProduction[j].id, evoItemProduction[j]);
		}
		this.pveProgress.AddRange(pveProgress);
		this.lastRaidDefTime	= lastRaidDefTime;
		this.lastRankDefTime	= lastRankDefTime;
		this.produceDataList	= produceData;


		// set roles

		foreach(DinoDynamicInfoObject dino in this.dinos) {
			// Only slots holding a positive villager id are looked up in people; zero or negative
			// slots count as empty and are skipped.
			for (int i=0; i < dino.equipPeopleIds.Count; i++) {
				if(dino.equipPeopleIds[i] > 0) {
					People p = this.people.Find(x => (x.id == dino.equipPeopleIds[i]));
					if(p == null) {
						// A dangling id is cleared to -1 in place, which changes the dino object
						// itself, including one shared with a copy source.
						Debug.LogWarning("TribalInfoObject: Villager with ID"+dino.equipPeopleIds[i]+" (on Dino#"+dino.id+") not found.");
						dino.equipPeopleIds[i] = -1;
					}
					else {
						// updateDino is applied once for every slot that matches this villager.
						p.updateDino(dino);
					}
				}
			}
		}
	}

	/// <summary>
	/// Writes the state under the keys the JSON constructor reads. discovery and produceDataList
	/// get no entry here, so a round trip through the JSON constructor leaves them empty.
	/// </summary>
	public JsonData ToObject()
	{
		JsonData json = new JsonData();
		
		json["memberId"]					= memberID;
		json["plus"]						= plus;
		json["country"]						= country;
		json["receiveFriendlyPoint"]		= receiveFriendlyPoint;
		json["devoteBandSkillByCoin"]		= devoteBandSkillByCoin;
		json["coin"]						= coin;
		json["vaultLimitLv"]				= vaultLimitLv;
		json["friendlyPoint"]				= friendlyPoint;
		json["summonPoint"]					= summonPoint;
		json["soulGem"]						= soulGem;
		json["clover"]						= clover;
		json["summonGem"]					= summonGem;
		json["freebieToken"]				= freebieToken;
		json["hocPoint"]					= hocPoint;
		json["meat"]						= meat;
		json["grass"]						= grass;
		json["fish"]						= fish;
		json["shell"]						= shell;
		json["wood"]						= wood;
		json["stone"]						= stone;
		json["honey"]						= honey;
		json["dinoLimit"]					= dinoLimit;
		json["soulGemNum"]					= gachaCounter;
		json["pvpRaidNum"]					= pvpRaidTimes;
		json["pvpRaidNumLastAddTime"]		= pvpRaidLastAddTime;
		json["pvpRankNum"]					= pvpRankTimes;
		json["pvpRankNumLastAddTime"]		= pvpRankLastAddTime;
		json["profitSpStartTime"]			= profitSPstartTime;
		json["profitSp"]					= profitSP;
		json["tribalLevel"]					= tribalLevel;
		json["tribalExp"]					= tribalExp;
		json["rank"]						= rank;
		json["rankGroup"]					= rankGroup;
		json["photoID_Background"]			= photoID_Background;
		json["totem"]						= photoID_Totem;
		
		json["dailyLogin"] = new JsonData();
		json["dailyLogin"]["receiveTime"]	= dailyBonusLastDate;
		json["dailyLogin"]["num"] 	        = dailyBonusTimes;

		// A bare JsonData becomes an array only once Add is called. Each empty collection
		// therefore gets an array parsed from the serialized empty list instead.
		string emptyArrayJson = JsonMapper.ToJson(new List<int>());
		if (people.Count == 0) {
			json["people"] = JsonMapper.ToObject(new JsonReader(emptyArrayJson));
		} else {
			json["people"] = new JsonData();
			foreach(People p in people) {
				json["people"].Add(p.ToObject());
			}
		}
		
		if (houses.Count == 0) {
			json["houses"] = JsonMapper.ToObject(new JsonReader(emptyArrayJson));
		} else {
			json["houses"] = new JsonData();
			foreach(HouseDynamicInfoObject house in houses) {	
				json["houses"].Add(house.ToObject());
			}
		}
		
		if (dinoZoos.Count == 0) {
			json["dinoZoos"] = JsonMapper.ToObject(new JsonReader(emptyArrayJson));
		} else {
			json["dinoZoos"] = new JsonData();
			foreach(DinoZooInfoObject dinoZoo in dinoZoos) {	
				json["dinoZoos"].Add(dinoZoo.ToObject());
			}
		}
		
		if (dinos.Count == 0) {
			json["dinos"] = JsonMapper.ToObject(new JsonReader(emptyArrayJson));
		} else {
			json["dinos"] = new JsonData();
			foreach(DinoDynamicInfoObject dino in dinos) {	
				json["dinos"].Add(dino.ToObject());
			}
		}

		if (backpack.Count==0) {
			json["backpack"] = JsonMapper.ToObject(new JsonReader(emptyArrayJson));
		} else {
			json["backpack"] = new JsonData();
			foreach(ItemInfoObject item in backpack) {	
				json["backpack"].Add(item.ToObject());
			}
		}

		if (blessings.Count==0) {
			json["blessings"] = JsonMapper.ToObject(new JsonReader(emptyArrayJson));
		} else {
			json["blessings"] = new JsonData();
			foreach(BlessingDynamicInfoObject blessing in blessings) {	
				json["blessings"].Add(blessing.ToObject());
			}
		}

		if (evoItemProductionInfos.Count==0) {
			json["evoItem"] = JsonMapper.ToObject(new JsonReader(emptyArrayJson));
		} else {
			json["evoItem"] = new JsonData();
			// Only the dictionary values are written; the keys are their ids, which init rebuilds
			// on read.
			foreach(KeyValuePair<int,EvoItemProductionInfo> kvp in evoItemProductionInfos) {
				json["evoItem"].Add(kvp.Value.ToObject());
			}
		}

		// The list is serialized to text and parsed back to obtain a JsonData array, which also
		// covers the empty case.
		json["pveStages"] = JsonMapper.ToObject(new JsonReader(JsonMapper.ToJson(pveProgress)));

		json["lastRaidDefTime"]	= lastRaidDefTime;
		json["lastRankDefTime"]	= lastRankDefTime;
		
		return json;
	}
	
	
	/*
	----------------------------
	------------------------------ Static methods
	----------------------------
	*/
	
	public static int houseCount(TribalInfoObject target) {
		// Counts houses except those of type 6, 5 or 9 and those still constructing. For houses of
		// types 1, 5 and 2, with the type-2 house constructing, the result is 1.
		int count = 0;

		foreach(HouseDynamicInfoObject house in target.houses) {
			if(house.type != 6 && house.type != 5 && house.type != 9 && house.profitType != (int)DatabaseManager.ProfitType.constructing ) {
				count ++;
			}
		}

		return count;
	}
	
	/// <summary>
	/// Counts by type: arrow, egg and voodoo towers plus walls. getTowerCount counts by position
	/// instead, so the two can differ.
	/// </summary>
	public static int towerCount(TribalInfoObject target) {
		int count = 0;

		foreach(HouseDynamicInfoObject house in target.houses) {
			if(house.type == (int)HouseType.arrowTower || house.type == (int)HouseType.eggTower || house.type == (int)HouseType.voodooTower || house.type == (int)HouseType.wall) {
				count ++;
			}
		}
	
		return count;
	}
	
	/// <summary>
	/// Each blessing's id is looked up in blessingSettings until one has the requested effect type.
	/// That setting's parameter at paramID is returned; with no match, defaultValue is returned.
	/// </summary>
	public static float getBlessingParameter(TribalInfoObject target, DatabaseManager dbManager, DatabaseManager.BlessingEffect type, int paramID=0, float defaultValue=0.0f)
	{
		float result = defaultValue;		
		BlessingDynamicInfoObject theblessing = target.blessings.Find(x=> (dbManager.blessingSettings[x.id].type == type));
		
		if(theblessing != null) {
			result = dbManager.blessingSettings[theblessing.id].parameter[paramID];
		}
	
		return result;
	}

	/// <summary>
	/// Swaps rather than shifts: for ids [4, 7, 9] and targetID 9, the list becomes [9, 7, 4].
	/// </summary>
	public static void swapDinoToFirst(List<DinoDynamicInfoObject> dinos, int targetID)
	{
		int swapIndex = dinos.FindIndex( x => x.id == targetID );
		if(swapIndex < 1) return;	// the dino is not in backpack, or the dino is already first. No need to swap.  

		DinoDynamicInfoObject p = dinos[0];
		dinos[0] = dinos[swapIndex];
		dinos[swapIndex] = p;
	}

	/// <summary>
	/// True when any backpack item with a type from 1000 to 1999 has at least dinoPiecesToDinoRate
	/// pieces. With a rate of 10, type 1005 with amount 10 qualifies; type 2000 never does.
	/// </summary>
	public bool isCraftDinosAvaliable(DatabaseManager dbManager) {
		foreach(ItemInfoObject item in backpack) {
			if(1000 <= item.type && item.type < 2000 && item.amount >= dbManager.dinoPiecesToDinoRate) {
				return true;
			}
		}
		return false;
	}
	
	public bool isHealingSomeone(int peopleID) {
		bool result = false;

		// Scans every entry without stopping early; the result is true if any healing-shrine entry
		// holds the given villager.
		foreach(KeyValuePair<int, ProduceData> kvp in produceDataList ) {
			if(isInHealingShrine(kvp.Key) && kvp.Value.peopleID == peopleID) {
				result = true;
			}
		}
		
		return result;
	}

	public static bool isInHealingShrine(int produceID) {
		// Integer division places produce ids 140 through 149 in the shrine: 143/10 is 14, while
		// 150/10 is 15.
		return produceID/10 == 14;
	}

	/// <summary>
	/// Caps the friendly points received per day at the runtime limit. With a limit of 100, 90
	/// already received and 20 offered, only 10 are added to both counters and the warning starts.
	/// Because the test uses &gt;=, landing exactly on the limit also shows the warning.
	/// </summary>
	public void addFriendlyPoint(int amount) {
		DatabaseManager dbManager = DatabaseManager.getRuntime();
		int limit= dbManager.receiveFriendlyPointLimitPerDay;
		if(receiveFriendlyPoint + amount >= limit) {
			int amountReceive = limit - receiveFriendlyPoint;
			receiveFriendlyPoint += amountReceive;
			friendlyPoint += amountReceive;
			dbManager.StartCoroutine( warnFriendlyPointMax(dbManager) );
		}
		else {
			receiveFriendlyPoint += amount;
			friendlyPoint += amount;
		}
	}

	/// <summary>
	/// Started through the DatabaseManager because this plain class is not a MonoBehaviour and
	/// cannot start coroutines itself. addFriendlyPoint does not wait for the dialog.
	/// </summary>
	private IEnumerator warnFriendlyPointMax(DatabaseManager dbm) {
		yield return dbm.StartCoroutine(
			SystemDialog.confirmDialog(dbm.localeString("dialogs", "friendlyPoint", "Max"), string.Empty)
		);
	}
	
	/// <summary>
	/// Counts houses with a positive positionID, whatever their type, so the result can differ from
	/// the static towerCount.
	/// </summary>
	public int getTowerCount() {
		int i=0;
		for(int j=0; j < this.houses.Count; j++) {
			if(this.houses[j].positionID > 0) i++;
		}
		
		return i;
	}
}
