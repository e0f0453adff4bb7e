/*
 * Extends House with tower stats, time-based damage and the visuals tied to them. Instance
 * properties pass dynamicData, staticData and tribalManager's tribe and guild summary into static
 * calculators, which also accept explicit data. getDamagedLevel turns the damage timestamps into a
 * 0–2 value that drives statusDown and showDamagedAnime. initialize assigns avatar and sAnim,
 * which the flag refresh and damage visuals need.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Tower : House 
{
	public Transform avatar;	//塔頂原型
	public Spine.Unity.SkeletonAnimation sAnim; //spine動畫
	Transform newSpaceHint;//可建造新房子提示flag
	List<SLGfireAndDirt> damagedFires;	// 烽火及血跡
	ParticleSystem damagedSmoke;
	
	//塔子的名字
	public override string name
	{
		get
		{
			return dbManager.localeString("houseNames", ((HouseType)type).ToString(), photoID);
		}
	}
	
	public virtual int level
	{
		get { return dynamicData.level; }
		set
		{
			// Writing the level also rebuilds the static info and flag sprite. resetType writes
			// dynamicData.level directly and so skips this refresh.
			dynamicData.level = value;
			updateHouseStaticInfoObject();
		}
	}
	
	public virtual float baseHP
	{
		get { return staticData.baseHP; }
	}
	
	public virtual float hpMultiplier
	{
		get { return staticData.hpMultiplier; }
	}
	
	public virtual float baseAtk
	{
		get { return staticData.baseAtk; }
	}
	
	public virtual float atkSpeed
	{
		get { return staticData.atkSpeed; }
	}
	
	public virtual float maxHP
	{
		get
		{
			return getMaxHP(
				dynamicData.defendedAreaPeopleSequence, 
				staticData, 
				tribalManager.tribe, 
				dbManager, 
				tribalManager.guildsummaryInfo);
		}
	}
	
	public virtual float atk
	{
		get
		{
			return getATK(
				dynamicData.defendedAreaPeopleSequence, 
				staticData,
				tribalManager.tribe, 
				dbManager, 
				tribalManager.guildsummaryInfo);
		}
	}
	
	public virtual float dps
	{
		get
		{
			return getDPS(
				dynamicData.defendedAreaPeopleSequence, 
				staticData, 
				tribalManager.tribe, 
				dbManager, 
				tribalManager.guildsummaryInfo);
		}
	}
	
	public virtual Element element
	{
		get
		{
			return getElement(dynamicData.defendedAreaPeopleSequence, tribalManager.tribe);
		}
	}
	
	public virtual float profitBasis
	{
		get { return staticData.profitBasis; }
	}
	
	public virtual int profitLimit
	{
		get { return staticData.profitLimit; }
	}
	
	public virtual int profitType
	{
		get { return dynamicData.profitType; }
		set { dynamicData.profitType = value; }
	}
	
	public virtual long profitStartTime
	{
		get { return dynamicData.profitStartTime; }
		set { dynamicData.profitStartTime = value; }
	}
	
	public virtual int profit
	{
		get { return dynamicData.profit; }
		set { dynamicData.profit = value; }
	}
	
	//是否是新建造？
	public virtual bool newConstructed
	{
		get; set;
	}
	
	//受損造成的能力折減
	public virtual float statusDown
	{
		get { return getStatusDown(dynamicData, dbManager); }
	}
	
	public virtual float damagedLevel
	{
		get { return getDamagedLevel(dynamicData, dbManager); }
	}
	
	public virtual int repairWoodCost
	{
		get
		{
			// Types with no row in buildingFixResourceRate cost nothing. Otherwise the cost is
			// level times column 25, rounded up: level 3 with a rate of 0.5 gives CeilToInt(1.5) =
			// 2. repairStoneCost follows the same rule with column 26.
			if(dbManager.buildingFixResourceRate.ContainsKey(staticData.type))
			{
				var cost = dbManager.buildingFixResourceRate[staticData.type];
				return Mathf.CeilToInt(dynamicData.level * cost[25]);
			}
			else
				return 0;
		}
	}
	
	public virtual int repairStoneCost
	{
		get
		{
			if(dbManager.buildingFixResourceRate.ContainsKey(staticData.type))
			{
				var cost = dbManager.buildingFixResourceRate[staticData.type];
				return Mathf.CeilToInt(dynamicData.level * cost[26]);
			}
			else
				return 0;
		}
	}
	
	public virtual int photoID
	{
		get { return dynamicData.photoID; }
		set { dynamicData.photoID = value; }
	}
	
	//防守區排列的人民
	public virtual List<int> defendedAreaPeopleSequence
	{
		get { return dynamicData.defendedAreaPeopleSequence; }
	}
	
	public virtual List<int> equipDinoIds
	{
		get { return dynamicData.equipDinoIds; }
	}
	
	protected override void updateHouseStaticInfoObject()
	{
		// The base refresh runs first. The flag's level sprite is picked by a two-digit key, so
		// level 5 loads "HouseLV_05".
		base.updateHouseStaticInfoObject();
		var flag = transform.Find("Flag");
		if(flag != null)
		{
			var levelSprite = flag.Find("HouseLV").GetComponent<SpriteRenderer>();
			levelSprite.sprite = houseManager.allFlags.get("HouseLV_" + level.ToString("00"));
			
			// Setup new space hint
			newSpaceHint = flag.Find("NewSpaceHint");
			if(newSpaceHint == null)
			{
				var go = new GameObject();
				go.name = "NewSpaceHint";
				var sprite = go.AddComponent<SpriteRenderer>();
				sprite.sprite = Resources.Load<Sprite>("UI/SLG/Textures/Hint_NewNotification_village");
				go.transform.parent = flag;
				go.transform.localPosition = Vector3.zero;
				newSpaceHint = go.transform;
			}
			
			// Places the hint at half the level sprite's width and at its full height, offset -0.1
			// on z.
			float x = levelSprite.bounds.extents.x;
			float y = levelSprite.bounds.extents.y * 2.0f;
			var hintPosition = new Vector3(x, y, -0.1f);
			newSpaceHint.localPosition = hintPosition;
			
			// When the unlock hint applies, it is shown and bobs 0.1 up and back down, one second
			// each way, repeating until hideNewSpaceHint stops it.
			if(dbManager.isShowHouseUnlockHint(id))
			{
				newSpaceHint.GetComponent<SpriteRenderer>().enabled = true;
				CocosAction.RunAction(
					newSpaceHint.gameObject,
					CCRepeatForever.Create(
						CCSequence.Create(
							CCEaseSineIn.Create(CCMoveBy.Create(newSpaceHint.gameObject, 1.0f, new Vector3(0f, 0.1f, 0), CCCoordinate.Local)),
							CCEaseSineIn.Create(CCMoveBy.Create(newSpaceHint.gameObject, 1.0f, new Vector3(0f, -0.1f, 0), CCCoordinate.Local))
							)
						)
					);
			}
			else
				newSpaceHint.GetComponent<SpriteRenderer>().enabled = false;
		}
		
		sAnim.Update(Time.deltaTime);//tower的原型avatar上的sptineAnim
	}
	
	public void hideNewSpaceHint()
	{
		// Needs newSpaceHint, which is only set once updateHouseStaticInfoObject has found a Flag
		// child.
		newSpaceHint.GetComponent<SpriteRenderer>().enabled = false;
		CocosAction.StopAllActions(newSpaceHint.gameObject);
	}
	
	/// <summary>
	/// The result is (baseHP plus the hp of each listed person found in the tribe) × hpMultiplier ×
	/// (1 + guild skill effect + defBonus when positive). Ids with no match, such as -1 slots, add
	/// nothing. Example: baseHP 100, people 50 and 30, hpMultiplier 2, effect 0.1 and defBonus 0.2
	/// give 180 × 2 × 1.3 = 468.
	/// </summary>
	public static float getMaxHP(List<int> peopleList, HouseStaticInfoObject staticData, TribalInfoObject tribalInfoObject, DatabaseManager dbManager, GuildSummaryInfoObject guildSummaryInfoObject)
	{
		var tier = dbManager.getTier(tribalInfoObject.rank);
		RankingTierData tierData = dbManager.rankTierData[tier];
		float val = staticData.baseHP;
		for(int i = 0; i < peopleList.Count; i++)
		{
			People p = tribalInfoObject.people.Find(x => x.id == peopleList[i]);
			val += (p == null) ? 0 : p.hp;
		}
		
		float multiplier = 1.0f;
		// Types outside the switch keep the arrow tower's guild skill.
		GuildSkillList guildSkillType = GuildSkillList.ArrowTowerStrengthen;
		switch((HouseType)staticData.type)
		{
		case HouseType.voodooTower:
			guildSkillType = GuildSkillList.VoodooTowerStrengthen;
			break;
		case HouseType.arrowTower:
			guildSkillType = GuildSkillList.ArrowTowerStrengthen;
			break;
		case HouseType.eggTower:
			guildSkillType = GuildSkillList.EggTowerStrengthen;
			break;
		case HouseType.wall:
			guildSkillType = GuildSkillList.WallStrengthen;
			break;
		}
		multiplier += GuildStaticSkillInfoObject.getGuildStaticSkillInfo(guildSkillType, dbManager, guildSummaryInfoObject).effect;
		multiplier += tierData.defBonus < 0 ? 0 : tierData.defBonus;
		val *= staticData.hpMultiplier;
		val *= multiplier;
		return val;
	}
	
	/// <summary>
	/// Same shape as getMaxHP, using people dps, baseAtk, atkMultiplier and atkBonus, with the
	/// tribe's houseAtk blessing also added to the multiplier.
	/// </summary>
	public static float getATK(List<int> peopleList, HouseStaticInfoObject staticData, TribalInfoObject tribalInfoObject, DatabaseManager dbManager, GuildSummaryInfoObject guildSummaryInfoObject)
	{
		var tier = dbManager.getTier(tribalInfoObject.rank);
		RankingTierData tierData = dbManager.rankTierData[tier];
		float val = staticData.baseAtk;
		for(int i = 0; i < peopleList.Count; i++)
		{
			People p = tribalInfoObject.people.Find(x => x.id == peopleList[i]);
			val += (p == null) ? 0 : p.dps;
		}
		float multiplier = 1f;
		multiplier += TribalInfoObject.getBlessingParameter(tribalInfoObject, dbManager, DatabaseManager.BlessingEffect.houseAtk, 0, 0f);
		GuildSkillList guildSkillType = GuildSkillList.ArrowTowerStrengthen;
		switch((HouseType)staticData.type)
		{
		case HouseType.voodooTower:
			guildSkillType = GuildSkillList.VoodooTowerStrengthen;
			break;
		case HouseType.arrowTower:
			guildSkillType = GuildSkillList.ArrowTowerStrengthen;
			break;
		case HouseType.eggTower:
			guildSkillType = GuildSkillList.EggTowerStrengthen;
			break;
		case HouseType.wall:
			guildSkillType = GuildSkillList.WallStrengthen;
			break;
		}
		multiplier += GuildStaticSkillInfoObject.getGuildStaticSkillInfo(guildSkillType, dbManager, guildSummaryInfoObject).effect;
		multiplier += tierData.atkBonus < 0 ? 0 : tierData.atkBonus;
		val *= staticData.atkMultiplier;
		val *= multiplier;
		return val;
	}
	
	/// <summary>
	/// Attack is divided by atkSpeed; a non-positive atkSpeed returns 0 instead of dividing.
	/// Example: atk 60 with atkSpeed 1.5 gives 40.
	/// </summary>
	public static float getDPS(List<int> peopleList, HouseStaticInfoObject staticData, TribalInfoObject tribalInfoObject, DatabaseManager dbManager, GuildSummaryInfoObject guildSummaryInfoObject)
	{
		if(staticData.atkSpeed <= 0)
			return 0;
		else
			return getATK(peopleList, staticData, tribalInfoObject, dbManager, guildSummaryInfoObject) / staticData.atkSpeed;
	}
	
	/// <summary>
	/// The TimeSpan returns the tick count it was built from, so the result is (profitStartTime -
	/// now) × 10000, which turns negative once that time has passed.
	/// </summary>
	public static long getConstructionTime(HouseDynamicInfoObject dynamicData, DatabaseManager dbManager)
	{
		long endGameTime = dynamicData.profitStartTime;
		return (new System.TimeSpan((endGameTime - DatabaseManager.now) * 10000)).Ticks;
	
	}
	
	/// <summary>
	/// There is no reduction until the damage level passes 1; beyond that the factor falls
	/// linearly. Example: level 1.5 with a reduce rate of 0.4 gives 1 - 0.5 × 0.4 = 0.8, and level
	/// 2 gives 1 - rate.
	/// </summary>
	public static float getStatusDown(HouseDynamicInfoObject dynamicData, DatabaseManager dbManager)
	{
		float statusDown = getDamagedLevel(dynamicData, dbManager);
		
		if(statusDown > 1)
			return 1 - Mathf.Clamp01(statusDown - 1) * dbManager.buildingDamagedReduceEffectRate;
		else
			return 1;
	}
	
	public static Element getElement(List<int> peopleList, TribalInfoObject tribeInfo)
	{
		// Keeps one counter per Element name, indexed by each person's element value, so element
		// values must lie within that count.
		var elementCount = new int[System.Enum.GetNames(typeof(Element)).Length];
		
		for(int i = 0; i < peopleList.Count; i++)
		{
			for(int j = 0; j < tribeInfo.people.Count; j++)
			{
				if(peopleList[i] == tribeInfo.people[j].id)
				{
					elementCount[(int)tribeInfo.people[j].element]++;
					break;
				}
			}
		}
		
		// Picks the element with the strictly highest count. A tie with the current leader sets
		// max to 0 until a later, larger count replaces it. So counts [0,2,2,1] give none, [1,1,3]
		// give element 2, and all-zero counts give none.
		int max = -1;
		int maxIdx = -1;
		for(int i = 0; i < elementCount.Length; i++)
		{
			if(maxIdx == -1 || elementCount[i] > elementCount[maxIdx])
			{
				maxIdx = i;
				max = elementCount[i];
			}
			else if(elementCount[i] == elementCount[maxIdx])
			{
				maxIdx = i;
				max = 0;
			}
		}
		
		if(max > 0)
			return (Element)maxIdx;
		else
			return Element.none;
	}
	
	public static float getDamagedLevel(HouseDynamicInfoObject dynamicData, DatabaseManager dbManager)
	{
		// A tower that is not damaged, or whose start time is still in the future, has level 0.
		if(!dynamicData.damaged || DatabaseManager.now < dynamicData.startDamagedTime)
			return 0;
			
		var bufferEndTime = dynamicData.startDamagedTime + dbManager.buildingDamagedBufferTime;
		
		if(DatabaseManager.now >= dynamicData.startDamagedTime &&
			DatabaseManager.now <= bufferEndTime)
		{
			// During the buffer the level rises linearly from 0 to 1.
			float _damagedLevel = (float)(DatabaseManager.now - dynamicData.startDamagedTime) / (float)dbManager.buildingDamagedBufferTime;
			return Mathf.Clamp01(_damagedLevel);
		}
		else
		{
			// (0 - 1](1 - 2]
			float _damagedLevel = (float)(DatabaseManager.now - bufferEndTime) / (float)(dbManager.buildingDamagedTotalTime - dbManager.buildingDamagedBufferTime);
			return 1.0f + Mathf.Clamp01(_damagedLevel);
		}
	}
	
	//覆蓋掉House的initialize
	public override void initialize(TribalManager tribalManager, HouseDynamicInfoObject data)
	{
		// The avatar child is named by the object name up to its first underscore, so
		// "arrowTower_2" looks up child "arrowTower". updateHouseStaticInfoObject dereferences
		// sAnim, so both fields are set before anything else.
		avatar = transform.Find(gameObject.name.Split(new char[]{'_'})[0]);
		sAnim = avatar.GetComponent<Spine.Unity.SkeletonAnimation>();
		newConstructed = false;
		base.initialize(tribalManager, data);
	}
	
	/// <summary>
	/// Changes only the stored data; no visual or static-info refresh runs here.
	/// </summary>
	public void resetType(HouseType newType)
	{
		dynamicData.type = (int)newType;
		dynamicData.level = 1;
		dynamicData.damaged = false;
	}
	
	public void hideHosueAvatar()
	{
		Vector3 pos = avatar.localPosition;
		pos.z = 50;
		avatar.localPosition = pos;
	}
	
	public void showHosueAvatar()
	{
		Vector3 pos = avatar.localPosition;
		pos.z = 0;
		avatar.localPosition = pos;
	}
	
	//種類為(1)箭塔、(2)雞蛋塔、(3)巫毒塔、(4)城牆
	public bool isDefenceTower()
	{
		return type == (int)HouseType.arrowTower || 
			type == (int)HouseType.eggTower ||
			type == (int)HouseType.wall ||
			type == (int)HouseType.voodooTower;
	}
	
	public void consumePeopleStaminaForRepair()
	{
		// Each person in the house who is still in the tribe pays the fixed defend stamina cost;
		// ids with no match are skipped.
		for(int i = 0; i < peopleInHouse.Count; i++)
		{
			People p = dbManager.tribeInfo.people.Find(x => x.id == peopleInHouse[i]);
			if(p != null)
				p.consumeStamina(dbManager.peopleStaminaCostForDefend);
		}
	}
	
	// 移動人物後，不在屋內或已不存在的人物位置設為-1
	public void updateDefenseSequence(TribalInfoObject tribeInfo)
	{
		// Slots are overwritten with -1 rather than removed, so the list keeps its length and
		// everyone else keeps their position.
		for(int i = 0; i < defendedAreaPeopleSequence.Count; i++)
		{
			People p = tribeInfo.people.Find(x => x.id == defendedAreaPeopleSequence[i]);
			if(!peopleInHouse.Contains(defendedAreaPeopleSequence[i]) || p == null)
				defendedAreaPeopleSequence[i] = -1;
		}
	}
	
	// 建築物受損外觀
	public void updateDamagedAnime()
	{
		if(dynamicData.damaged)
			showDamagedAnime(damagedLevel);
	}
	
	public void showDamagedAnime(float damagedLevel)
	{
		// The level is clamped to 0–2, the range getDamagedLevel produces; a zero level or a
		// non-defence type clears all effects.
		damagedLevel = Mathf.Clamp(damagedLevel, 0, 2);
		
		if(damagedLevel <= 0 || !isDefenceTower())
		{
			hideDamagedAnime();
			return;
		}
		
		if(damagedFires == null)
			damagedFires = new List<SLGfireAndDirt>();
		
		Bounds buildingBounds;
		Transform boundsParent;
		// Bounds come from building/pivot for most types. The voodoo tower measures the avatar's
		// own renderer but still parents its effects under building/pivot.
		if(type == (int)HouseType.arrowTower || type == (int)HouseType.wall || type == (int)HouseType.eggTower || type == (int) HouseType.arrowTowerPersp)
		{
			var pivot = avatar.Find("building/pivot").GetComponent<Renderer>();
			buildingBounds = pivot.bounds;
			boundsParent = pivot.transform;
		}
		else if(type == (int)HouseType.voodooTower)
		{
			buildingBounds = avatar.GetComponent<Renderer>().bounds;
			boundsParent = avatar.Find("building/pivot").transform;
		}
		else
			return;
		
		// Zero-size bounds leave everything unchanged. Past this point the fire target is Lerp(3,
		// 8, level - 1). Lerp clamps its factor to 0–1, so levels up to 1 give 3 fires, level 1.5
		// gives (int)5.5 = 5 and level 2 gives 8.
		if(buildingBounds.size == Vector3.zero) return;	// Error check
		
		// 生火
		// 受損程度 (0-1]: 三個火
		// 受損程度 (1-2]: 三至八個火 ( 隨受損程度遞增 )
		int targetFireCount = (int)Mathf.Lerp(3, 8, damagedLevel - 1);
		
		// 火數量減少
		if(damagedFires.Count > targetFireCount)
		{
			// Extra fires are harvested at random until the count matches the target.
			while(damagedFires.Count > targetFireCount)
			{
				var fire = Random.Range(0, damagedFires.Count);
				damagedFires[fire].harvest(this.gameObject);
				damagedFires.RemoveAt(fire);
			}
		}
		// 火數量增加
		else
		{
			var fires = new Transform[]{
				Resources.Load<Transform>("Tribe/VillageFire01"),
				Resources.Load<Transform>("Tribe/VillageFire02"),
				Resources.Load<Transform>("Tribe/VillageFire03")
			};
			
			// Existing fires are kept; only indices from the current count up to the target get a
			// new, randomly chosen fire prefab.
			for(int i = 0; i < targetFireCount; i++)
			{
				if(i < damagedFires.Count)
					continue;
				
				var fire = GameObject.Instantiate(fires[Random.Range(0, fires.Length)]);
				fire.transform.SetParent(boundsParent);
				fire.transform.localEulerAngles = Vector3.zero;
				// Setting the world position fixes the fire's depth relative to the house layer.
				// The local x and y are then overwritten while the resulting local z is kept.
				fire.transform.position = new Vector3(0, 0, tribalManager.houseManager.houseLayer.position.z - 0.2f);
				
				// 在建築物寬度內、高度七成以下隨機選位置
				var halfWidth = buildingBounds.size.x * 0.5f;
				var centerX = boundsParent.InverseTransformPoint(buildingBounds.center).x;
				// The bounds center is converted into the parent's local space, and 0.2 is kept
				// clear at each side edge.
				var xy = new Vector2(
					Random.Range(centerX - halfWidth + 0.2f, centerX + halfWidth - 0.2f), 
					Random.Range(0, buildingBounds.size.y * 0.7f)
					);
				fire.transform.localPosition = new Vector3(xy.x, xy.y, fire.transform.localPosition.z);
				// 火的變形
				var fireScale = Random.Range(1f, 1.5f);
				fire.transform.localScale = new Vector3(fireScale, fireScale, 1);
				
				// 加入管理list中
				damagedFires.Add(fire.GetComponent<SLGfireAndDirt>());
			}
		}
		
		// 生煙
		// 建築物受損程度超過 100% 時
		if(damagedLevel > 1)
		{
			// Smoke is created once and reused while it exists; its emission box is sized to the
			// building bounds.
			if(damagedSmoke == null)
			{
				var prefab = Resources.Load<Transform>("Tribe/VillageSmoke");
				damagedSmoke = (GameObject.Instantiate(prefab) as Transform).GetComponent<ParticleSystem>();
				// 加上 Parent 後，中心點改變，同時改變 Shape
				damagedSmoke.transform.SetParent(boundsParent);
				damagedSmoke.transform.localEulerAngles = Vector3.zero;
				damagedSmoke.transform.position = new Vector3(0, 0, tribalManager.houseManager.houseLayer.position.z - 0.5f); // 同火
				// 煙放在建築物中心
				var boundsCenter = boundsParent.InverseTransformPoint(buildingBounds.center);
				damagedSmoke.transform.localPosition = new Vector3(boundsCenter.x, boundsCenter.y, damagedSmoke.transform.localPosition.z);
				var shape = damagedSmoke.shape;
				shape.box = new Vector3(buildingBounds.size.x, buildingBounds.size.y, 1);
			}
			
			// 煙顏色
			// 100%~200%: 漸變白色到黑色
			damagedSmoke.startColor = Color.Lerp(Color.white, Color.black, damagedLevel - 1);
		}
	}
	
	public void hideDamagedAnime()
	{
		if(damagedFires != null)
		{
			for(int i = 0; i < damagedFires.Count; i++)
			{
				damagedFires[i].harvest(this.gameObject);
			}
			damagedFires.Clear();
		}
		
		if(damagedSmoke != null)
		{
			// The field is cleared at once, so a later showDamagedAnime builds new smoke while
			// this one fades out.
			StartCoroutine(stopParticle(damagedSmoke));
			damagedSmoke = null;
		}
	}
	
	// 煙慢慢消失
	IEnumerator stopParticle(ParticleSystem system)
	{
		// Emission stops first and the object is destroyed after one particle lifetime, so
		// particles already emitted can finish.
		system.Stop();
		yield return new WaitForSeconds(system.startLifetime);
		Destroy(system.gameObject);
	}

	// 計算火生成範圍
	public Rect getDamagedFireRange()
	{
		Bounds buildingBounds;
		if(type == (int)HouseType.arrowTower || type == (int)HouseType.wall || type == (int)HouseType.eggTower || type == (int) HouseType.arrowTowerPersp)
		{
			var pivot = avatar.Find("building/pivot").GetComponent<Renderer>();
			buildingBounds = pivot.bounds;
		}
		else if(type == (int)HouseType.voodooTower)
		{
			buildingBounds = avatar.GetComponent<Renderer>().bounds;
		}
		else
			buildingBounds = new Bounds();
		
		// The rectangle's origin is the bounds' minimum corner in the tower's local space; its
		// size is the world-space size.
		var x = transform.InverseTransformPoint(buildingBounds.min);
		return new Rect(x.x, x.y, buildingBounds.size.x, buildingBounds.size.y);
	}
	
	// 取得着火點
	public Vector3[] getDamagedFirePoints()
	{
		if(damagedFires != null)
		{
			var points = new Vector3[damagedFires.Count];
			for(int i = 0; i < damagedFires.Count; i++)
				points[i] = damagedFires[i].transform.position;
			return points;
		}
		
		return new Vector3[0];
	}
	
}
