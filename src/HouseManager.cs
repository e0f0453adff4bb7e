/*
 * Builds and tracks a tribe's buildings along one horizontal row. initialize loads the shared
 * avatar prefab and sprite sheets, creates a Tower for each stored house record, then adds the
 * fixtures for the chosen mode: SLG, scouting or PvP. Positions come from position IDs through
 * getPosition, with ID 0 at x = 0 and higher IDs stepping left. The towers and livingPlaces lists
 * feed the lookup methods, and destroy removes what was created. initialize must run first,
 * because it sets houseLayer, ground, tribalManager and the sprite sheets that every other method
 * reads.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HouseManager : MonoBehaviour
{
	/// <summary>
	/// totemWidth is the gap from x = 0 to position ID 1, and landWidth is the step between each
	/// later ID.
	/// </summary>
	public const float totemWidth  = 5f;
	public const float landWidth = 3.4f;

	TribalManager tribalManager = null;
	public UnityEngine.Transform houseLayer {
		get;
		private set;
	}
	public float ground {
		get;
		private set;
	}
	public float layer {
		get;
		private set;
	}

	/// <summary>
	/// Holds every object made through create&lt;T&gt;, so that destroy can remove them.
	/// </summary>
	List<UnityEngine.Transform> components = new List<UnityEngine.Transform>();

	public GuildSign guildSign = null;
	public StopSign stopSign = null;
	public Frontgate frontgate = null;
	public PostOffice postoffice = null;
	public ExpandSign expandSign = null;
	public Totem totem = null;
	public FortuneSculpture fortuneSculpture = null;
	public HouseOfChiefs houseOfChiefs = null;
	public EvoWorkshop evoWorkshop = null;
	public GatheringCamp gatheringCamp = null;
	public Farmhouse farmhouse = null;
	public Apiary apiary = null;
	public Barrack barrack = null;
	public HealingShrine healingShrine = null;
	public UnityEngine.Transform buildingAvatar = null;
	public SpriteSheet allBuildings = null;
	public SpriteSheet allFlags = null;

	/// <summary>
	/// Gets both the towers from instantiateTower and, in SLG, four houses; updateTowerAppearance
	/// removes a tower from both lists.
	/// </summary>
	public List<House> livingPlaces = new List<House>();
	public List<Tower> towers = new List<Tower>();

	public void initialize(TribalManager tribalManager, TribeCreator.InstantiateOption option)
	{
		this.tribalManager = tribalManager;

		houseLayer = GameObject.Find("HouseLayer").transform;
		ground = tribalManager.ground;

		buildingAvatar = Resources.Load<UnityEngine.Transform>("Houses/BuildingAvatar");
		allBuildings = new SpriteSheet("Houses/Avatar/all_buildings");
		allFlags = new SpriteSheet("Houses/Flags/Textures/HouseLV");

		// Towers are built before the mode switch because createComponentsForSLG sizes its layout
		// from towers.Count, and the other modes sort towers after adding the totem.
		foreach (var houseInfo in tribalManager.tribe.houses)
		{
			if (houseInfo.profitType == 6) continue; // 舊的道具
			instantiateTower(houseInfo);
		}

		// An option with no case here adds no fixtures at all.
		switch (option)
		{
			case TribeCreator.InstantiateOption.SLG:
			createComponentsForSLG();
			break;

			case TribeCreator.InstantiateOption.Scouting:
			createComponentsForScouting();
			break;

			case TribeCreator.InstantiateOption.PvP:
			case TribeCreator.InstantiateOption.PvPwithWater:
			createComponentsForPvP();
			break;
		}
	}

	void createComponentsForSLG() // 創造這些互動建物：召喚、調查、郵件、神像、進化場
	{
		bool expandable = isExpandable();
		// Example: with 10 towers and expansion possible, this is getPosition(13), x = -(5 +
		// 3.4*12) = -45.8, one slot past the last tower plus the reserved expand slot.
		var guildTowerPosition = getPosition(towers.Count + 2 + (expandable? 1:0));
		var totemPosition = getPosition(0);
		guildSign = create<GuildSign>("Guild/GuildSign", guildTowerPosition + Vector3.right*-7.2f,
			x=>{ x.initialize(); });
		stopSign = create<StopSign>("Houses/Enter/StopSign", guildTowerPosition + Vector3.right*-1.8f,
			x=>{ x.initialize(); });
		frontgate = create<Frontgate>("Houses/Enter/Frontgate", guildTowerPosition,
			x=>{ x.initialize(true); });
		postoffice = create<PostOffice>("Houses/PostOffice", guildTowerPosition + Vector3.right*1*1.0f,
			x=>{ });
		// The expand slot counted in guildTowerPosition stays empty when the tribe can't expand.
		if (expandable)
			expandSign = create<ExpandSign>("Houses/Enter/ExpandSign", guildTowerPosition + Vector3.right*landWidth*2.4f,
				x=>{ x.initialize(); });
		// Totem-side buildings sit at fixed offsets to the right of x = 0, and unlike in the other
		// modes the totem is not added to towers here.
		totem = create<Totem>("Totem/Totem", totemPosition,
			x=>{ x.initialize(tribalManager, null); });
		fortuneSculpture = create<FortuneSculpture>("Houses/FortuneSculpture", totemPosition + Vector3.right*7.8f,
			x=>{ });
		evoWorkshop = create<EvoWorkshop>("Houses/EvoWorkshop_001", totemPosition + Vector3.right*11.4f,
			x=>{ });
		// Made by its own factory instead of create<T>, so it is not in components, and destroy
		// removes it separately.
		houseOfChiefs = HouseOfChiefs.createAt(getPosition(0) + Vector3.right*7.8f);
		houseOfChiefs.initialize(tribalManager);
		// List.Find returns null when the tribe has no house of this type, and that null is passed
		// to initialize as is.
		gatheringCamp = create<GatheringCamp>("Houses/GatheringCamp", totemPosition + Vector3.right*18f,
			x=>x.initialize(tribalManager, getHouseDataByType(HouseType.gatheringCamp)));
		farmhouse = create<Farmhouse>("Houses/Farmhouse", totemPosition + Vector3.right*24f,
			x=>x.initialize(tribalManager, getHouseDataByType(HouseType.farmhouse)));
		apiary = create<Apiary>("Houses/Apiary", totemPosition + Vector3.right*30f,
			x=>x.initialize(tribalManager, getHouseDataByType(HouseType.apiary)));
		barrack = create<Barrack>("Houses/Barrack", totemPosition + Vector3.right*36f,
			x=>x.initialize(tribalManager, getHouseDataByType(HouseType.barrack)));
		healingShrine = create<HealingShrine>("Houses/HealingShrine", totemPosition + Vector3.right*42f,
			x=>{ });

		var sslgTotem = (Instantiate(Resources.Load<UnityEngine.Transform>("Totem/SLGTotem"), totem.transform.position, totem.transform.rotation) as UnityEngine.Transform).GetComponent<SLGTotem>();
		sslgTotem.initialize(totem);
		// livingPlaces already holds the towers from initialize, so getHouseByPeople searches
		// these four houses as well.
		livingPlaces.AddRange(new House[] {farmhouse, gatheringCamp, apiary, barrack});
		int tutorialStage = DatabaseManager.getRuntime().missionCenter.getTutorialStage();
		// Example: at tutorial stage 1020 the post office stays in place (1020 >= 1017), while the
		// barrack is swapped for a ruin (1020 < 1022).
		hideTribalComponent(tutorialStage < 1017, postoffice.transform);
		hideTribalComponent(tutorialStage < 1034, evoWorkshop.transform);
		hideTribalComponent(tutorialStage < 1007, gatheringCamp.transform);
		hideTribalComponent(tutorialStage < 1026, farmhouse.transform);
		hideTribalComponent(tutorialStage < 1026, apiary.transform);
		hideTribalComponent(tutorialStage < 1022, barrack.transform);
		hideTribalComponent(tutorialStage < 1034, healingShrine.transform);
	}

	void createComponentsForScouting()
	{
		var hint = Resources.Load<UnityEngine.Transform>("Houses/SLGHouseItem/HouseAbilityHint");
		var hpBar = Resources.Load<UnityEngine.Transform>("PVP/HPBarLong2");
		var elementIcon = Resources.Load<UnityEngine.Transform>("PVP/ElementHPIocn");

		// Each real tower gets an ability hint, its damaged look and an HP bar with an element
		// icon; the totem is added after the loop, so it gets none.
		foreach (var tower in towers)
		{
			if (tower.profitType == 6) // 舊的道具
				continue;
			if (tower.type == (int)HouseType.space) // 空地
				continue;
			if (tower.type == (int)HouseType.thatch) // 茅草屋
				continue;

			Instantiate(hint).GetComponent<HouseAbilityHint>().initialize(tower, tribalManager);

			// Damage is computed here from dynamicData and dbManager, while
			// creatAllTowerDamagedAnime reads the cached damagedLevel.
			float damageLevel = Tower.getDamagedLevel(tower.dynamicData, tower.dbManager);
			tower.showDamagedAnime(damageLevel);

			var hp = Instantiate(hpBar);
			// Parenting comes before localPosition, so the offset is measured from the tower.
			hp.parent = tower.transform;
			hp.localPosition = new Vector3(0.7f, 3f, -0.1f);

			var hpBarScript = hp.GetComponent<HealthBar>();
			hpBarScript.threshold2 = 0.5f;
			hpBarScript.threshold1 = 0.25f;
			hpBarScript.initialize(Tower.getStatusDown(tower.dynamicData, tower.dbManager));

			var elementIconScript = Instantiate(elementIcon, hp.position, Quaternion.identity) as UnityEngine.Transform;
			elementIconScript.parent = hp;
			elementIconScript.GetComponent<HPElementIcon>().init(tower.element);
		}

		totem = create<Totem>("Totem/Totem", getPosition(0), x=> x.initialize(tribalManager, null));
		towers.Add(totem);

		//-------- Init blessing animation --------
		var resourceList = new List<string>();
		// resourceList lets blessings that share one component spawn a single animation.
		foreach (var blessing in tribalManager.tribe.blessings)
		{
			var bInfo = tribalManager.dbManager.blessingSettings[blessing.id];

			if (resourceList.Contains(bInfo.component)) continue;

			var src = Resources.Load<Transform>("Totem/Blessings/"+bInfo.component);
			var b = Instantiate(src, totem.avatar.position, Quaternion.identity) as UnityEngine.Transform;
			b.parent = this.transform;
			resourceList.Add(bInfo.component);
			b.GetComponent<BlessingAnim>().initialize(tribalManager);
		}

		// After sorting, list order follows position ID order.
		towers.Sort((op1, op2)=> {
			return op1.positionID.CompareTo(op2.positionID);
		});
	}
	/// <summary>
	/// Unlike the scouting loop, this one does not skip profitType 6 and uses each tower's cached
	/// damagedLevel.
	/// </summary>
	public void creatAllTowerDamagedAnime()
	{
		foreach (var tower in towers)
		{
			if (tower.type == (int)HouseType.space) // 空地
				continue;
			if (tower.type == (int)HouseType.thatch) // 茅草屋
				continue;

			float damageLevel = tower.damagedLevel;
			tower.showDamagedAnime(damageLevel);
		}
	}
	void createComponentsForPvP()
	{
		// Example: last ID 8 gives x = -(5 + 3.4*7) = -28.8, so the gate goes at -32.2; the totem
		// isn't in towers yet, so it can't affect the last ID.
		frontgate = create<Frontgate>("Houses/Enter/Frontgate", getLastHousePosition() + Vector3.left*landWidth,
			x=>{ x.initialize(false); });
		frontgate.name = "Frontgate";
		totem = create<Totem>("Totem/Totem", getPosition(0),
			x=>{ x.initialize(tribalManager, null); });
		towers.Add(totem.GetComponent<Totem>());
		towers.Sort((op1, op2)=> {
			return op1.positionID.CompareTo(op2.positionID);
		});
	}

	/// <summary>
	/// Instantiates with no rotation, records the object in components, and runs initializer before
	/// returning, so the initializer can't rely on the caller's field being set yet.
	/// </summary>
	T create<T>(string resourcePath, Vector3 position, Action<T> initializer)
	{
		var src = Resources.Load<UnityEngine.Transform>(resourcePath);
		UnityEngine.Transform t = Instantiate(src, position, Quaternion.identity) as UnityEngine.Transform;
		components.Add(t);
		T script = t.GetComponent<T>();
		initializer(script);
		return script;
	}

	/// <summary>
	/// Instead of disabling it, the component is pushed 200 units toward negative z, and a ruin
	/// named "Ruin(&lt;name&gt;)" is placed at its old spot.
	/// </summary>
	void hideTribalComponent(bool condition, UnityEngine.Transform t)
	{
		if (condition)
		{
			var prefabRes = Resources.Load<UnityEngine.Transform>("Houses/Ruin");
			var origin = Instantiate(prefabRes);
			origin.position = t.position;
			origin.gameObject.name = "Ruin(" + t.gameObject.name + ")";
			t.position += Vector3.back * 200; // 把雕塑、信箱放到不可能看到的地方
		}
	}

	HouseDynamicInfoObject getHouseDataByType(HouseType type)
	{
		return (tribalManager.tribe.houses.Find(x=> x.type == (int)type));
	}

	/// <summary>
	/// Rebuilds a tracked tower from its own dynamicData; an untracked tower gives null. Callers
	/// must use the returned Tower, since the old one is destroyed.
	/// </summary>
	public Tower updateTowerAppearance(Tower tower)
	{
		if (towers.IndexOf(tower) < 0) return null;
		var data = tower.dynamicData;
		towers.Remove(tower);
		livingPlaces.Remove(tower);
		Destroy(tower.gameObject);
		return instantiateTower(data);
	}
	/// <summary>
	/// Only space, voodoo, arrow, wall and egg types produce a tower; other types, or a missing
	/// prefab, return null and add nothing to either list.
	/// </summary>
	public Tower instantiateTower(HouseDynamicInfoObject hi)
	{
		string name = getTowerAvatarName(hi.type, hi.level);
		Tower tower;

		switch ((HouseType)hi.type)
		{
			case HouseType.space:
			// A space has no prefab: an empty object with an avatar gets a Tower component added.
			tower = createSpace(getPosition(hi.positionID), hi).gameObject.AddComponent<Tower>();
			break;

			case HouseType.voodooTower:
			case HouseType.arrowTower:
			case HouseType.wall:
			// Example: an arrowTower at level 3 loads "Houses/arrowTower_003".
			var prefabRes = Resources.Load<UnityEngine.Transform>("Houses/"+name);
			if (prefabRes == null) {
				Debug.LogError("House manager: Can't find prefab 'Houses/"+name+"'");
				return null;
			}
			tower = (Instantiate(prefabRes, getPosition(hi.positionID), prefabRes.localRotation) as UnityEngine.Transform).GetComponent<Tower>();
			// These three types get a sprite avatar child, while egg towers use their prefab as
			// is.
			appendAvatar(tower.transform, hi);
			break;

			case HouseType.eggTower:
			prefabRes = Resources.Load<UnityEngine.Transform>("Houses/"+name);
			if (prefabRes == null) {
				Debug.LogError("House manager: Can't find prefab 'Houses/"+name+"'");
				return null;
			}
			tower = (Instantiate(prefabRes, getPosition(hi.positionID), prefabRes.localRotation) as UnityEngine.Transform).GetComponent<Tower>();
			break;

			default:
			return null;
		}

		tower.initialize(tribalManager, hi);
		towers.Add(tower);
		livingPlaces.Add(tower);

		return tower;
	}

	UnityEngine.Transform createSpace(Vector3 position, HouseDynamicInfoObject hi = null)
	{
		// With no record given, a default space record is used so appendAvatar still has a type
		// and level.
		if (hi == null)
			hi = new HouseDynamicInfoObject(0, (int)HouseType.space, 1, -1, (int)DatabaseManager.ProfitType.nothing, -1L, 0, 1, 0, new int[]{}, new int[]{}, new int[]{}, false, -1);

		var space = new GameObject().transform;
		space.position = position;
		space.name = "space_001(Clone)";
		appendAvatar(space, hi);
		return space;
	}

	/// <summary>
	/// Makes the enum name plus the level padded to three digits, so level 12 gives "_012"; a space
	/// is always "space_001" at any level.
	/// </summary>
	string getTowerAvatarName(int type, int lv)
	{
		if (type == (int)HouseType.space)
			return "space_001";

		string name = ((HouseType)type).ToString();
		name += "_" + lv.ToString("000");
		return name;
	}

	void appendAvatar(UnityEngine.Transform target, HouseDynamicInfoObject hi)
	{
		var avatar = Instantiate(buildingAvatar, target.position, buildingAvatar.localRotation) as UnityEngine.Transform;
		// The avatar is named after the target's name up to its first underscore, so
		// "space_001(Clone)" gives "space".
		avatar.name = target.name.Split('_')[0];
		avatar.parent = target;

		avatar.Find("building/pivot").GetComponent<SpriteRenderer>().sprite = allBuildings.get(getTowerAvatarName(hi.type, hi.level));
	}

	/// <summary>
	/// Null checks skip towers already destroyed. Destroy(this) removes only this component, not
	/// its GameObject.
	/// </summary>
	public void destroy()
	{
		for (int i = 0; i < components.Count; i++)
			Destroy(components[i].gameObject);
		if (houseOfChiefs != null)
			Destroy(houseOfChiefs.gameObject);
		for (int i = 0; i < towers.Count; i++) {
			if (towers[i] != null)
				Destroy(towers[i].gameObject);
		}
		Destroy(this);
	}

	public Vector3 getPosition(int positionID)
	{
		return new Vector3(getPositionX(positionID), ground, houseLayer.position.z);
	}
	/// <summary>
	/// IDs of 0 or below map to 0; ID 1 gives -5, ID 2 gives -8.4 and ID 4 gives -15.2.
	/// </summary>
	public static float getPositionX(float positionID)
	{
		if (positionID > 0)
			return (totemWidth + (landWidth * (positionID - 1))) * -1;
		return 0f;
	}

	public Tower getHouseByPositionID(int pos)
	{
		foreach (var h in towers)
		{
			if (h.positionID == pos)
				return h;
		}
		return null;
	}
	/// <summary>
	/// Returns the first house whose peopleInHouse contains the ID, searched in list order.
	/// </summary>
	public House getHouseByPeople(int peopleID)
	{
		foreach (var h in livingPlaces)
		{
			foreach (int id in h.peopleInHouse)
			{
				if (id == peopleID)
					return h;
			}
		}
		return null;
	}
	public Tower getHouseBySoul(int dinoID)
	{
		foreach (var h in towers)
		{
			foreach (int id in h.equipDinoIds)
			{
				if (id == dinoID)
					return h;
			}
		}
		return null;
	}
	/// <summary>
	/// Because of &lt;=, a tie in level goes to the later tower in list order; null means no tower
	/// of that type.
	/// </summary>
	public Tower getHighestLevelTower(HouseType type)
	{
		Tower highest = null;
		foreach (var h in towers)
		{
			if (h.dynamicData.type != (int)type)
				continue;
			if (highest == null || highest.dynamicData.level <= h.dynamicData.level)
				highest = h;
		}
		return highest;
	}

	public int getLastHousePositionID() // 回傳部落中最後一個建築物（通常是城牆）的座標ID
	{
		// Starts at 0, so an empty list, or one with no positive IDs, gives 0 (the totem
		// position).
		int id = 0;
		foreach (var h in towers)
		{
			if (h.positionID > id)
				id = h.positionID;
		}
		return id;
	}

	public UnityEngine.Vector3 getLastHousePosition()
	{
		return getPosition(getLastHousePositionID());
	}

	public bool isExpandable()
	{
		// True when a space requirement is defined for the next slot, keyed by towers.Count + 1.
		return (tribalManager.dbManager.spaceRequirement.ContainsKey(towers.Count + 1));
	}

	public bool isAnyHouseNewSpace()
	{
		// True if any house has an unlock hint set, or if either the explore or the evo unlock
		// flag is on.
		foreach (var item in tribalManager.dbManager.houseNewSpaceUnlockHint)
		{
			if (item.Value)
				return true;
		}
		if (tribalManager.dbManager.exploreUnlockZone || tribalManager.dbManager.evoItemUnlock)
			return true;
		return false;        
	}
}
