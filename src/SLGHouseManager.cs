/*
 * Manages the village's strategy-layer buildings. It wraps each Tower in an SLGTower overlay and
 * keeps a glow marker per house position. It moves people between houses and handles upgrades,
 * construction, speed-ups and profit-speed refreshes, changing local tribe data and sending server
 * requests. Some server calls are awaited, with a response type of 201 treated as stale data that
 * triggers a rank reload. Others run in the background without waiting. initialize must be called
 * before other members, because it resolves the managers and fills the glows and slgTowers
 * collections that every later method walks.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using CoroutineUtility;

public class SLGHouseManager : MonoBehaviour {
	private DatabaseManager dbManager;
	private TribalManager tribalManager;
	private SLGpeopleManager slgPeopleManager;
	private HouseManager houseManager;

	/// <summary>
	/// Glow markers keyed by house position ID. Negative keys belong to fixed houses that destroy
	/// is not meant to remove.
	/// </summary>
	Dictionary<int, Transform> glows = new Dictionary<int, Transform>();
	List<SLGTower> slgTowers = new List<SLGTower>();

	/// <summary>
	/// Tower glows are shifted 0.7 units left and 0.1 units forward from the house position.
	/// </summary>
	private const float glowOffset = -0.7f; // to cover shadow of fire, in the left side

	/// ---------- MonoBehaviour ---------- ///
	public void initialize(TribalManager tribalManager) {
		dbManager = DatabaseManager.getRuntime();
		this.tribalManager = tribalManager;
		this.slgPeopleManager = tribalManager.GetComponent<SLGpeopleManager>();
		this.houseManager = tribalManager.houseManager;

		// Dictionary.Add throws on a repeated key, so these four position IDs must be distinct.
		// Towers added afterwards reuse an existing key instead of creating a new glow.
		glows.Add(houseManager.farmhouse.positionID, houseManager.farmhouse.glow);
		glows.Add(houseManager.gatheringCamp.positionID, houseManager.gatheringCamp.glow);
		glows.Add(houseManager.apiary.positionID, houseManager.apiary.glow);
		glows.Add(houseManager.barrack.positionID, houseManager.barrack.glow);

		foreach (Tower t in tribalManager.houseManager.towers) {
			appendSLGTower(t);
		}
	}

	/// ----------
	public void appendSLGTower(Tower t) {
		// A new SLGTower overlay is created at the tower's pose and tracked in slgTowers.
		// getSLGTower and movePeople later find overlays by the default "(Clone)" name.
		Transform slgTower = Instantiate(Resources.Load<Transform>("Houses/SLGHouseItem/SLGTower"), t.transform.position, t.transform.rotation) as Transform;
		SLGTower script = slgTower.GetComponent<SLGTower>();
		script.initialize(t);
		slgTowers.Add (script);

		if (!glows.ContainsKey(t.positionID)) {
			//assign glow
			Transform glow = Resources.Load<Transform>("Houses/SLGHouseItem/TowerGlow");
			// The new glow is parented under the house layer and hidden until turnOnGlow enables
			// it.
			Transform instantiatedGlow = Instantiate(glow, houseManager.getPosition(t.positionID) + Vector3.forward * 0.1f + Vector3.right * glowOffset, Quaternion.identity) as Transform;
			instantiatedGlow.parent = houseManager.houseLayer;
			glows.Add(t.positionID, instantiatedGlow);
			glows[t.positionID].GetComponent<Renderer>().enabled = false;
		}
	}

	public void destroy() {
		foreach (KeyValuePair<int, Transform> p in glows) {
			// Only glows with non-negative position IDs are destroyed.
			if (p.Key >= 0) { // exclude old-but-exist farmHouse, gatheringCamp that will destroy itself. includes squirrel hut need destroy
				Destroy (p.Value.gameObject);
			}
		}
		foreach (SLGTower t in slgTowers) {
			Destroy (t.gameObject);
		}
		// Only this component is destroyed, not its GameObject.
		Destroy (this);
	}

	/// ---------- Moving people ---------- ///
	public bool movePeople(People people, House targetHouse, bool silence = false) {
		// Moving a person to the house they already live in returns true without doing anything.
		// Otherwise the server request runs in the background and the local move happens at once
		// without waiting.
		House srcHouse = houseManager.getHouseByPeople(people.id);
		if (targetHouse != null && srcHouse != null) {
			if (targetHouse.id == srcHouse.id) {
				// no need to move at all
				return true;
			}
		}
		// The server is told about a house change only when both houses exist and the call is not
		// silent. A null target is handled by the private overload, which deletes the person.
		if (!silence && targetHouse != null && srcHouse != null) {
			StartCoroutine(DBCpeopleChangeHouseExt.peopleChangeHouse(dbManager, people, targetHouse.id));
		}
		return movePeople (people, targetHouse, srcHouse, silence);
	}

	public IEnumerator movePeopleCoroutine(People people, House targetHouse, bool silence = false, Action<bool> setSuccess = null) {
		House srcHouse = houseManager.getHouseByPeople(people.id);

		if (targetHouse != null && srcHouse != null) {
			if (targetHouse.id == srcHouse.id) {
				if (setSuccess != null)
					setSuccess (true);
				// no need to move at all
				yield break;
			}
		}

		if (!silence && targetHouse != null && srcHouse != null) {
			ResponseType response = null;
			SystemDialog.showConnectingSplash();
			// The request is awaited here. A 201 response reloads the rank and reports false
			// without moving the person locally.
			yield return StartCoroutine(DBCpeopleChangeHouseExt.peopleChangeHouse(dbManager, people, targetHouse.id, x => response = x));
			if (response.type == 201) { // server rank have changed, get other people's info again
				yield return StartCoroutine(DBCreadRankExt.readRank(dbManager));
			}
			SystemDialog.hideConnectingSplash();

			if (response.type == 201) {
				if (setSuccess != null)
					setSuccess (false);
				yield break;
			}
		}
		bool isSuccess = movePeople (people, targetHouse, srcHouse, silence);
		if (setSuccess != null)
			setSuccess (isSuccess);
	}

	/// <summary>
	/// Always returns true. The source tower recalculates its profit speed before the person is
	/// removed from it. With no target, the person is deleted on the server (unless silent) and
	/// dropped from the people manager.
	/// </summary>
	private bool movePeople(People people, House targetHouse, House srcHouse, bool silence = false) {
		if (srcHouse != null) {
			Transform srcSLGTower = srcHouse.transform.Find ("SLGTower(Clone)");
			if (srcSLGTower != null) {
				srcSLGTower.GetComponent<SLGTower> ().changeProfitSpeed();
			}
			removePeopleFromHouse (people, srcHouse);
		}

		if (targetHouse != null) {
			targetHouse.peopleInHouse.Add (people.id);
		} else {
			if (!silence) {
				StartCoroutine(DBCpeopleDelExt.peopleDel(dbManager, people));
			}
			slgPeopleManager.removePeople(people.id);
		}
		return true;
	}

	private void removePeopleFromHouse(People people, House targetHouse) {
		targetHouse.peopleInHouse.Remove (people.id);

		if (targetHouse is Tower) {
			Tower tower = targetHouse as Tower;
			// Towers rebuild their defense sequence from tribe info after losing an occupant.
			tower.updateDefenseSequence(dbManager.tribeInfo);
		}
	}

	/// ---------- Upgrade (Tower & House) ---------- ///
	public Tower updateHouseAppearance(SLGTower targetTower) {
		// If the appearance update returns null, slgTowers is left unchanged. Otherwise the old
		// overlay is dropped from the list, not destroyed, and the new tower gets its own overlay.
		Tower updatedHouse = houseManager.updateTowerAppearance(targetTower.tower);
		if (updatedHouse == null)
			return null;
		slgTowers.Remove (targetTower);
		appendSLGTower(updatedHouse);
		return updatedHouse;
	}

	public IEnumerator upgradeHouse(SLGTower targetHouse, Action<Tower> returnTower) {
		// start talking to database, send lock event
		ResponseType response = null;

		SystemDialog.showConnectingSplash();
		// The upgrade request is awaited, and a 201 response triggers a rank reload before the
		// splash closes.
		yield return StartCoroutine(DBCupHouseExt.upHouse(dbManager, targetHouse.tower, x=> response = x));
		if (response.type == 201) { // server rank have changed, get other people's info again
			yield return StartCoroutine(DBCreadRankExt.readRank(dbManager));
		}
		SystemDialog.hideConnectingSplash();

		// A stale-data failure shows the sync dialog and hands null to the callback. Local tower
		// data and resources are left untouched.
		if (response.type == 201) { // outdated info = failed upgrade
			yield return StartCoroutine (SystemDialog.confirmDialog (dbManager.localeString (new object[]{"dialogs", "tower", "sync"}), string.Empty));
			returnTower (null);
			yield break;
		}

		HouseType houseType = (HouseType)targetHouse.tower.type;
		// Only these three types step their photoID and later get a rebuilt appearance and
		// overlay.
		if (houseType == HouseType.arrowTower || houseType == HouseType.eggTower || houseType == HouseType.wall) {
			// these buildings modify imgID, 0, 1, 2, 3, 4
			targetHouse.tower.photoID += 1;
		}
		targetHouse.changeProfitSpeed();
		targetHouse.tower.level += 1;
		// The cost is taken from staticData after the level has been raised and is reduced by the
		// guild discount. For example, 1000 wood with an effect of 0.1 gives floor(900) = 900.
		int wood = Mathf.FloorToInt(targetHouse.tower.staticData.requiredWood * (1 - GuildStaticSkillInfoObject.getGuildStaticSkillInfo(GuildSkillList.UpgradeHouseDiscount, dbManager, dbManager.guildSummary).effect));
		int stone = Mathf.FloorToInt(targetHouse.tower.staticData.requiredStone * (1 - GuildStaticSkillInfoObject.getGuildStaticSkillInfo(GuildSkillList.UpgradeHouseDiscount, dbManager, dbManager.guildSummary).effect));
		tribalManager.tribe.wood -= wood;
		tribalManager.tribe.stone -= stone;

		dbManager.missionCenter.updateMissionProgress();

		if(houseType == HouseType.arrowTower || houseType == HouseType.eggTower || houseType == HouseType.wall)
			returnTower(updateHouseAppearance(targetHouse)); // update here so it returns updated tower
		else
			returnTower(targetHouse.tower);
	}

	/// ---------- Building ---------- ///
	public Tower startBuilding(SLGTower target, HouseType newType) {
		// update tower info
		tribalManager.tribe.wood -= dbManager.houseSettings[(int)newType][1].requiredWood;
		// Charges the level-1 cost of the new type, switches the tower to constructing with its
		// start time set to now, and returns the rebuilt tower, which may be null.
		tribalManager.tribe.stone -= dbManager.houseSettings[(int)newType][1].requiredStone;

		target.tower.resetType(newType);
		target.tower.profitType = (int)DatabaseManager.ProfitType.constructing;
		target.tower.profitStartTime = DatabaseManager.now;

		// under the hood start a new coroutine without waiting result
		StartCoroutine(DBCstartCreateHouseExt.startCreateHosue(dbManager, target.tower));

		return updateHouseAppearance (target);
	}

	/// <summary>
	/// The server request is not awaited. The tower is flagged as newly constructed and starts
	/// earning coin from zero.
	/// </summary>
	public void finishBuilding(SLGTower target) {
		// under the hood start a new coroutine without waiting result
		StartCoroutine(DBCfinishCreateHouseExt.finishCreateHosue(dbManager, target.tower));

		tribalManager.gainExp (DatabaseManager.EventType.createHouse);
		target.tower.newConstructed = true;
		target.tower.profitType = (int)DatabaseManager.ProfitType.coin;
		target.tower.profitStartTime = DatabaseManager.now;
		target.tower.profit = 0;
		target.finishConstructionAnim ();

		dbManager.missionCenter.updateMissionProgress();
	}

	public int getSpeedupBuildingCost(Tower target) {
		// profitStartTime is read as the end time in milliseconds and converted to ticks. The
		// result is never below 1 gem, even when no time remains.
		long endTime = target.profitStartTime;
		TimeSpan remainTime = new TimeSpan((endTime - DatabaseManager.now) * System.TimeSpan.TicksPerMillisecond);

		int soulGem = DatabaseManager.speedUpSoulGemRate(remainTime);
		if (soulGem < 1) {
			soulGem = 1;
		}
		return soulGem;
	}

	public IEnumerator speedUpBuilding(SLGTower target) {
		// Gems are subtracted locally before the server call, and the call's result is not
		// checked. The finish steps match finishBuilding, plus showing the harvest UI and people
		// bar.
		int requiredSoulGem = getSpeedupBuildingCost(target.tower);

		// update tribe info
		tribalManager.tribe.soulGem -= requiredSoulGem;

		// start talking to database, send lock event
		SystemDialog.showConnectingSplash();
		yield return StartCoroutine(DBCspeedUpCreateHouseExt.speedUpCreateHouse(dbManager, target.tower, requiredSoulGem));
		SystemDialog.hideConnectingSplash();

		tribalManager.gainExp (DatabaseManager.EventType.createHouse);
		target.tower.newConstructed = true;
		target.tower.profitType = (int)DatabaseManager.ProfitType.coin;
		target.tower.profitStartTime = DatabaseManager.now;
		target.tower.profit = 0;

		target.showHarvestUI ();
		target.showPeopleNumberBar ();
		target.finishConstructionAnim ();

		dbManager.missionCenter.updateMissionProgress();
	}

	/// ---------- Other features ---------- ///
	public void updateProfitSpeed() {
		// update building with blessing
		foreach (SLGTower slgTower in slgTowers) {
			// Only types 1 to 4 that currently earn coin get their speed recalculated.
			if (slgTower.tower.type == 1 || slgTower.tower.type == 2 || slgTower.tower.type == 3 || slgTower.tower.type == 4) { // not squirrel nor construction site
				if (slgTower.tower.profitType == (int)DatabaseManager.ProfitType.coin) {
					slgTower.changeProfitSpeed();
				}
			}
		}
	}

	/// <summary>
	/// Returns the first flagged tower in houseManager order, or null.
	/// </summary>
	public Tower getNewConstructedHouse() {
		foreach (Tower house in tribalManager.houseManager.towers) {
			if (house.newConstructed)
				return house;
		}
		return null;
	}

	public Tower getUpgardeableHouse() {
		foreach (Tower house in tribalManager.houseManager.towers) {
			// Returns the first tower that is not under construction, not type 9 and not at max
			// level, whose next level the tribe can afford. Wood and stone are checked against
			// tribeInfo, with the guild discount applied.
			if (house.profitType != (int)DatabaseManager.ProfitType.constructing && house.type != 9 && !isMaxLevel(house.type, house.level)) { // can not be construction site
				HouseStaticInfoObject info = dbManager.houseSettings[house.type][house.level + 1];
				int wood = Mathf.FloorToInt(info.requiredWood * (1 - GuildStaticSkillInfoObject.getGuildStaticSkillInfo(GuildSkillList.UpgradeHouseDiscount, dbManager, dbManager.guildSummary).effect));
				int stone = Mathf.FloorToInt(info.requiredStone * (1 - GuildStaticSkillInfoObject.getGuildStaticSkillInfo(GuildSkillList.UpgradeHouseDiscount, dbManager, dbManager.guildSummary).effect));
				if (tribalManager.tribe.tribalLevel >= info.requiredTribalLv && 
					dbManager.tribeInfo.wood >= wood && 
					dbManager.tribeInfo.stone >= stone ) {
					return house;
				}
			}
		}
		// no tower found, return null
		return null;
	}

	public Zoo isAnyExploreDone() {
		// Returns null when no zoo holds a dino or none of them is collecting. Otherwise it
		// returns the first collecting zoo.
		List<Zoo> exploringZoo = tribalManager.zooManager.zoos.FindAll(zoo => zoo.dino != null);
		if (exploringZoo.Count == 0)
			return null;

		Zoo query = exploringZoo.Find(zoo => zoo.isCollecting());
		if (query == null)
			return null;
		else
			return query;
	}

	public bool isMaxLevel(int houseType, int houseLevel) {
		// With five level entries, level 4 is not at max (5 ≥ 5) and level 5 is (5 < 6).
		if (dbManager.houseSettings[houseType].Count >= houseLevel + 1)
			return false;
		return true;
	}

	public bool isUpgradable(Tower house) {
		// Unlike getUpgardeableHouse, this checks only the tribal level, not resources or type 9.
		if (house.profitType == (int)DatabaseManager.ProfitType.constructing ||
			isMaxLevel(house.type, house.level)
			) { // can not be construction site
			return false;
		}
		HouseStaticInfoObject info;
		info = dbManager.houseSettings [house.type] [house.level + 1];

		if (tribalManager.tribe.tribalLevel >= info.requiredTribalLv) {
			return true;
		}
		return false;
	}

	/// ---------- getting & updating glow & UI ---------- ///
	public SLGTower getSLGTower (Tower tower) {
		// Finds the overlay by its default clone name under the tower's transform, or returns
		// null.
		Transform slgTower = tower.transform.Find ("SLGTower(Clone)");
		if (slgTower != null) {
			return slgTower.GetComponent<SLGTower> ();
		} else {
			return null;
		}
	}

	public void turnOnGlow(int positionID) {
		// Unknown position IDs are ignored.
		if (!glows.ContainsKey(positionID))
			return;
		glows[positionID].GetComponent<Renderer>().enabled = true;
	}

	public void turnOffGlows() {
		// Hides every glow, including those of the four fixed houses.
		foreach (KeyValuePair<int, Transform> p in glows) {
			p.Value.GetComponent<Renderer>().enabled = false;
		}
	}

	public void hideHarvestUI() {
		// This and the following helpers pass the same UI call to every tracked overlay.
		foreach (SLGTower slgTower in slgTowers) {
			slgTower.hideHarvestUI ();
		}
	}

	public void updateHarvestUI() {
		foreach (SLGTower slgTower in slgTowers) {
			slgTower.updateHarvestUI ();
		}
	}

	public void showHarvestUI() {
		foreach (SLGTower slgTower in slgTowers) {
			slgTower.showHarvestUI ();
		}
	}

	public void hideDamagedInfoUI () {
		foreach (SLGTower slgTower in slgTowers) {
			slgTower.hideDamagedInfoUI ();
		}
	}
	
	public void showDamagedInfoUI () {
		foreach (SLGTower slgTower in slgTowers) {
			slgTower.showDamagedInfoUI ();
		}
	}

	public void hidePeopleNumberBar() {
		foreach (SLGTower slgTower in slgTowers) {
			slgTower.hidePeopleNumberBar ();
		}
	}
	
	public void showPeopleNumberBar() {
		foreach (SLGTower slgTower in slgTowers) {
			slgTower.showPeopleNumberBar ();
		}
	}
}
