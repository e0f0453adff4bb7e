/*
 * MissionCenter keeps two views of the player's missions: `settings`, static definitions keyed by
 * task ID, and `missions`, per-player records holding counters, finished flags and times.
 * Counter-based missions advance through updateMissionProgress(group, counterAdd) or
 * upgradeMissionProgressByTask. Both end by calling the parameterless updateMissionProgress, which
 * recomputes finished flags from counters or from live tribe state and then re-sorts the list.
 * completeMission claims a finished mission's reward from the server, reloads the task list,
 * applies the rewards locally and recomputes. initiailze has to run first, because nearly every
 * check reads tribe, social or dino data through the stored DatabaseManager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MissionCenter : MonoBehaviour
{
	/// <summary>
	/// Here daily, ordinary and achievement take the values 1, 2 and 3. Those are the same numbers
	/// that isDailyMission, isOrdinaryMission and isAchievementMission compare groupType against.
	/// newbie is 0, but newbie missions are actually recognised by groupType / 100 == 1.
	/// </summary>
	public enum MissionType
	{
		newbie,
		daily,
		ordinary,
		achievement
	}

	/// <summary>
	/// Each value is a group ID compared with MissionDynamicInfoObject.groupID. Members without an
	/// explicit number take the previous value plus one, so upgradeVoodooTower = 1 runs through
	/// pvpRankUp = 32.
	/// </summary>
	public enum MissionGroup
	{
		upgradeVoodooTower = 1,
		upgradeArrowTower,
		upgradeEggTower,
		upgradeWall,
		buildZoo,
		craftItem,
		purchaseSpace,
		purchaseGacha,
		addFriend,
		craftRune,
		completeStoryMode,
		tribeLevelup,
		upgradeDino,
		executeRaidPVP,
		executeRankPVP,
		continuousLogin,
		dinoExplore,
		useBattleItem,
		pvpRevange,
		battleFailed,
		healingVillager,
		abandonHealing,
		friendlyPointGacha,
		coinGacha,
		towerRepair,
		bandExpContribution,
		dinoCollection,
		dinoSkinCollection,
		dinoEquipSoul,
		towerEquipSoul,
		haveVillager,
		pvpRankUp,
		/// <summary>
		/// The explicit 51 leaves 33 to 50 unassigned. joinOrCreateBand becomes 52, and the run
		/// continues to haveProfessionVillager at 57.
		/// </summary>
		upgradeLevelTenRune = 51,
		joinOrCreateBand,
		bindAccount,
		depositCash,
		haveRankVillager,
		haveStaminaVillager,
		haveProfessionVillager,
		/// <summary>
		/// These two are 401 and 402. The next member jumps to 404, so 403 has no member, and the
		/// run ends with dailyOrderHarvestHoney at 412.
		/// </summary>
		dailyOrderExecutedGacha = 401,
		dailyOrderExecutedPVP,
		dailyOrderCraftDino = 404,
		dailyOrderGetCoin,
		dailyOrderSendClover,
		dailyOrderExplore,
		dailyOrderProducedEvoItem,
		dailyOrderExecutedHelpEvent,
		dailyOrderHarvestFood,
		dailyOrderHarvestGathering,
		dailyOrderHarvestHoney,
		/// <summary>
		/// This matches the missionTutorialStart constant. The following tutor groups count up from
		/// 501 (raidTutor) to 512 (evoItemMakingTutor). All of them fall inside the 500–999 range
		/// that isFinishedTutorialMission tests.
		/// </summary>
		missionTutorialStart = 500,
		raidTutor,
		reportTutor,
		rankTutor,
		rankingTutor,
		guildTutor,
		exploreTutor,
		growingTutor,
		tokenTutor,
		dinoFGTutor,
		dinoFGTradeTutor,
		soulEquipTutor,
		evoItemMakingTutor,
		/// <summary>
		/// Its value is 513, the group ID that isHOCconstructionCompleted searches for.
		/// </summary>
		HOCconstruction,
		/// <summary>
		/// HOCtour is 516 and exchangeTutor follows as 517.
		/// </summary>
		HOCtour = 516,
		exchangeTutor,
		/// <summary>
		/// healingShrineTutor is 520 and runeTutor 521. Then equipItemTutor is set explicitly to
		/// 523.
		/// </summary>
		healingShrineTutor = 520,
		runeTutor,
		equipItemTutor = 523,
		/// <summary>
		/// Group of the single tutorial mission. getTutorialStage and upgradeTutorialProgress find
		/// it with findSequentialMissionByGroup and read or advance its taskID.
		/// </summary>
		tutorial = 1000,
		/// <summary>
		/// Seven days of five groups each, numbered from 2000 to 2034. Day n's login group is 2000
		/// + 5 × (n − 1); for example newbieLoginDay3 = 2010, and each discount purchase group is
		/// four above its day's login.
		/// </summary>
		newbieLoginDay1 = 2000,
		newbieTribeLevelup,
		newbieCompleteStoryMode,
		newbieTenSoulgemGacha,
		newbieDiscountPurchaseDay1,
		newbieLoginDay2,
		newbieBandExpContribution,
		newbieExecuteRaidPVP,
		newbieOneFriendlyGacha,
		newbieDiscountPurchaseDay2,
		newbieLoginDay3,
		newbieDinoLevelReach,
		newbieDinoExplore,
		newbieTenCoinGacha,
		newbieDiscountPurchaseDay3,
		newbieLoginDay4,
		newbieAddFriend,
		newbieCraftEvoItem,
		newbieCraftBattleItem,
		newbieDiscountPurchaseDay4,
		newbieLoginDay5,
		newbieHaveVillager,
		newbieCraftRune,
		newbieDinoEquipSoul,
		newbieDiscountPurchaseDay5,
		newbieLoginDay6,
		newbieUpgradeEggTower,
		newbieUseBattleItem,
		newbieDinoSoulExp,
		newbieDiscountPurchaseDay6,
		newbieLoginDay7,
		newbieHealingVillager,
		newbieExecuteRankPVP,
		newbieOneSoulgemGacha,
		newbieDiscountPurchaseDay7
	}

	public const int craftItemOfBoneRelic = 91;

	public const int pvpSoldierTutorial = 1025;

	/// <summary>
	/// The one task that isAnythingFinished counts besides group types 1, 2 and 3.
	/// </summary>
	public const int newbieGetGoulgem = 1032;

	/// <summary>
	/// getTutorialStage returns this once the tutorial is over. It is one past 1033, the highest
	/// task ID upgradeTutorialProgress advances the tutorial mission to.
	/// </summary>
	public const int tutorialEnded = 1034;

	/// <summary>
	/// Same number as MissionGroup.missionTutorialStart. isFinishedTutorialMission and
	/// isAllMissionTutorialFinished compare against the literal 500 instead of this constant.
	/// </summary>
	public const int missionTutorialStart = 500;

	/// <summary>
	/// Task ID of the mission whose startTime, finishEndTime and rewardEndTime feed the three
	/// newbie-period properties at the end of the class.
	/// </summary>
	public const int newbieMissionTimeRef = 3999;

	/// <summary>
	/// Static mission definitions keyed by task ID. Every check indexes this with mission.taskID,
	/// so each record in `missions` needs a matching entry, or the lookup throws
	/// KeyNotFoundException.
	/// </summary>
	public Dictionary<int, MissionStaticInfoObject> settings = new Dictionary<int, MissionStaticInfoObject>();

	/// <summary>
	/// Assigned only by initiailze. It supplies tribe state, friend and dino book data, and the
	/// coroutines that talk to the server.
	/// </summary>
	private DatabaseManager dbManager;

	/// <summary>
	/// Per-player mission state, re-sorted at the end of every recompute. Group lookups that take
	/// the first match therefore depend on this order.
	/// </summary>
	public List<MissionDynamicInfoObject> missions = new List<MissionDynamicInfoObject>();

	/// <summary>
	/// Task IDs in guide order, built by sortMissionGuide from settings' guideSort and extended at
	/// the front by insertGuideMission.
	/// </summary>
	public List<int> guideSorts = new List<int>();

	/// <summary>
	/// Must run before any check or completeMission, since those dereference dbManager without
	/// testing it for null.
	/// </summary>
	public void initiailze(DatabaseManager dbManager)
	{
		this.dbManager = dbManager;
	}

	/// <summary>
	/// Recomputes every finished flag. For most groups only the first record of the group in list
	/// order is evaluated. Other records of the same group keep whatever finished value they
	/// already had. Newbie groups and the three villager-attribute groups are instead checked
	/// record by record, each against its own maxCount.
	/// </summary>
	public void updateMissionProgress()
	{
		MissionDynamicInfoObject missionDynamicInfoObject = findSequentialMissionByGroup(MissionGroup.upgradeWall);
		if (missionDynamicInfoObject != null)
		{
			missionDynamicInfoObject.finished = checkUpgradeWall(missionDynamicInfoObject);
		}
		missionDynamicInfoObject = findSequentialMissionByGroup(MissionGroup.upgradeArrowTower);
		if (missionDynamicInfoObject != null)
		{
			missionDynamicInfoObject.finished = checkUpgradeArrowTower(missionDynamicInfoObject);
		}
		missionDynamicInfoObject = findSequentialMissionByGroup(MissionGroup.upgradeEggTower);
		if (missionDynamicInfoObject != null)
		{
			missionDynamicInfoObject.finished = checkUpgradeEggTower(missionDynamicInfoObject);
		}
		missionDynamicInfoObject = findSequentialMissionByGroup(MissionGroup.buildZoo);
		if (missionDynamicInfoObject != null)
		{
			missionDynamicInfoObject.finished = checkBuildZoo(missionDynamicInfoObject);
		}
		missionDynamicInfoObject = findSequentialMissionByGroup(MissionGroup.upgradeDino);
		if (missionDynamicInfoObject != null)
		{
			missionDynamicInfoObject.finished = checkUpgradeDino(missionDynamicInfoObject);
		}
		missionDynamicInfoObject = findSequentialMissionByGroup(MissionGroup.craftItem);
		if (missionDynamicInfoObject != null)
		{
			missionDynamicInfoObject.finished = checkCraftItem(missionDynamicInfoObject);
		}
		missionDynamicInfoObject = findSequentialMissionByGroup(MissionGroup.purchaseSpace);
		if (missionDynamicInfoObject != null)
		{
			missionDynamicInfoObject.finished = checkPurchaseSpace(missionDynamicInfoObject);
		}
		missionDynamicInfoObject = findSequentialMissionByGroup(MissionGroup.purchaseGacha);
		if (missionDynamicInfoObject != null)
		{
			missionDynamicInfoObject.finished = checkPurchaseGacha(missionDynamicInfoObject);
		}
		missionDynamicInfoObject = findSequentialMissionByGroup(MissionGroup.addFriend);
		if (missionDynamicInfoObject != null)
		{
			missionDynamicInfoObject.finished = checkAddFriend(missionDynamicInfoObject);
		}
		missionDynamicInfoObject = findSequentialMissionByGroup(MissionGroup.craftRune);
		if (missionDynamicInfoObject != null)
		{
			missionDynamicInfoObject.finished = checkCraftRune(missionDynamicInfoObject);
		}
		missionDynamicInfoObject = findSequentialMissionByGroup(MissionGroup.completeStoryMode);
		if (missionDynamicInfoObject != null)
		{
			missionDynamicInfoObject.finished = checkCompleteStoryMode(missionDynamicInfoObject);
		}
		missionDynamicInfoObject = findSequentialMissionByGroup(MissionGroup.tribeLevelup);
		if (missionDynamicInfoObject != null)
		{
			missionDynamicInfoObject.finished = checkTribeLevelup(missionDynamicInfoObject);
		}
		missionDynamicInfoObject = findSequentialMissionByGroup(MissionGroup.upgradeVoodooTower);
		if (missionDynamicInfoObject != null)
		{
			missionDynamicInfoObject.finished = checkUpgradeVoodooTower(missionDynamicInfoObject);
		}
		missionDynamicInfoObject = findSequentialMissionByGroup(MissionGroup.upgradeLevelTenRune);
		if (missionDynamicInfoObject != null)
		{
			missionDynamicInfoObject.finished = checkHadLevelTenRune(missionDynamicInfoObject);
		}
		// All eleven daily-order groups share one test: the counter reaches the setting's
		// maxCount.
		missionDynamicInfoObject = findSequentialMissionByGroup(MissionGroup.dailyOrderExecutedGacha);
		if (missionDynamicInfoObject != null)
		{
			missionDynamicInfoObject.finished = checkDailyOrderMission(missionDynamicInfoObject);
		}
		missionDynamicInfoObject = findSequentialMissionByGroup(MissionGroup.dailyOrderExecutedPVP);
		if (missionDynamicInfoObject != null)
		{
			missionDynamicInfoObject.finished = checkDailyOrderMission(missionDynamicInfoObject);
		}
		missionDynamicInfoObject = findSequentialMissionByGroup(MissionGroup.dailyOrderCraftDino);
		if (missionDynamicInfoObject != null)
		{
			missionDynamicInfoObject.finished = checkDailyOrderMission(missionDynamicInfoObject);
		}
		missionDynamicInfoObject = findSequentialMissionByGroup(MissionGroup.dailyOrderGetCoin);
		if (missionDynamicInfoObject != null)
		{
			missionDynamicInfoObject.finished = checkDailyOrderMission(missionDynamicInfoObject);
		}
		missionDynamicInfoObject = findSequentialMissionByGroup(MissionGroup.dailyOrderSendClover);
		if (missionDynamicInfoObject != null)
		{
			missionDynamicInfoObject.finished = checkDailyOrderMission(missionDynamicInfoObject);
		}
		missionDynamicInfoObject = findSequentialMissionByGroup(MissionGroup.dailyOrderExplore);
		if (missionDynamicInfoObject != null)
		{
			missionDynamicInfoObject.finished = checkDailyOrderMission(missionDynamicInfoObject);
		}
		missionDynamicInfoObject = findSequentialMissionByGroup(MissionGroup.dailyOrderProducedEvoItem);
		if (missionDynamicInfoObject != null)
		{
			missionDynamicInfoObject.finished = checkDailyOrderMission(missionDynamicInfoObject);
		}
		missionDynamicInfoObject = findSequentialMissionByGroup(MissionGroup.dailyOrderExecutedHelpEvent);
		if (missionDynamicInfoObject != null)
		{
			missionDynamicInfoObject.finished = checkDailyOrderMission(missionDynamicInfoObject);
		}
		missionDynamicInfoObject = findSequentialMissionByGroup(MissionGroup.dailyOrderHarvestFood);
		if (missionDynamicInfoObject != null)
		{
			missionDynamicInfoObject.finished = checkDailyOrderMission(missionDynamicInfoObject);
		}
		missionDynamicInfoObject = findSequentialMissionByGroup(MissionGroup.dailyOrderHarvestGathering);
		if (missionDynamicInfoObject != null)
		{
			missionDynamicInfoObject.finished = checkDailyOrderMission(missionDynamicInfoObject);
		}
		missionDynamicInfoObject = findSequentialMissionByGroup(MissionGroup.dailyOrderHarvestHoney);
		if (missionDynamicInfoObject != null)
		{
			missionDynamicInfoObject.finished = checkDailyOrderMission(missionDynamicInfoObject);
		}
		missionDynamicInfoObject = findSequentialMissionByGroup(MissionGroup.joinOrCreateBand);
		if (missionDynamicInfoObject != null)
		{
			missionDynamicInfoObject.finished = checkJoinCreateBand(missionDynamicInfoObject);
		}
		missionDynamicInfoObject = findSequentialMissionByGroup(MissionGroup.executeRaidPVP);
		if (missionDynamicInfoObject != null)
		{
			missionDynamicInfoObject.finished = checkExecuteRaidPVP(missionDynamicInfoObject);
		}
		missionDynamicInfoObject = findSequentialMissionByGroup(MissionGroup.executeRankPVP);
		if (missionDynamicInfoObject != null)
		{
			missionDynamicInfoObject.finished = checkExecuteRankPVP(missionDynamicInfoObject);
		}
		missionDynamicInfoObject = findSequentialMissionByGroup(MissionGroup.continuousLogin);
		if (missionDynamicInfoObject != null)
		{
			missionDynamicInfoObject.finished = checkContinuousLogin(missionDynamicInfoObject);
		}
		missionDynamicInfoObject = findSequentialMissionByGroup(MissionGroup.dinoExplore);
		if (missionDynamicInfoObject != null)
		{
			missionDynamicInfoObject.finished = checkDinoExplore(missionDynamicInfoObject);
		}
		missionDynamicInfoObject = findSequentialMissionByGroup(MissionGroup.useBattleItem);
		if (missionDynamicInfoObject != null)
		{
			missionDynamicInfoObject.finished = checkUseBattleItem(missionDynamicInfoObject);
		}
		missionDynamicInfoObject = findSequentialMissionByGroup(MissionGroup.pvpRevange);
		if (missionDynamicInfoObject != null)
		{
			missionDynamicInfoObject.finished = checkPvpRevange(missionDynamicInfoObject);
		}
		missionDynamicInfoObject = findSequentialMissionByGroup(MissionGroup.battleFailed);
		if (missionDynamicInfoObject != null)
		{
			missionDynamicInfoObject.finished = checkBattleFailed(missionDynamicInfoObject);
		}
		missionDynamicInfoObject = findSequentialMissionByGroup(MissionGroup.healingVillager);
		if (missionDynamicInfoObject != null)
		{
			missionDynamicInfoObject.finished = checkHealingVillager(missionDynamicInfoObject);
		}
		missionDynamicInfoObject = findSequentialMissionByGroup(MissionGroup.abandonHealing);
		if (missionDynamicInfoObject != null)
		{
			missionDynamicInfoObject.finished = checkAbandonHealing(missionDynamicInfoObject);
		}
		missionDynamicInfoObject = findSequentialMissionByGroup(MissionGroup.friendlyPointGacha);
		if (missionDynamicInfoObject != null)
		{
			missionDynamicInfoObject.finished = checkFriendlyPointGacha(missionDynamicInfoObject);
		}
		missionDynamicInfoObject = findSequentialMissionByGroup(MissionGroup.coinGacha);
		if (missionDynamicInfoObject != null)
		{
			missionDynamicInfoObject.finished = checkCoinGacha(missionDynamicInfoObject);
		}
		missionDynamicInfoObject = findSequentialMissionByGroup(MissionGroup.towerRepair);
		if (missionDynamicInfoObject != null)
		{
			missionDynamicInfoObject.finished = checkTowerRepair(missionDynamicInfoObject);
		}
		missionDynamicInfoObject = findSequentialMissionByGroup(MissionGroup.bandExpContribution);
		if (missionDynamicInfoObject != null)
		{
			missionDynamicInfoObject.finished = checkBandExpContribution(missionDynamicInfoObject);
		}
		missionDynamicInfoObject = findSequentialMissionByGroup(MissionGroup.dinoCollection);
		if (missionDynamicInfoObject != null)
		{
			missionDynamicInfoObject.finished = checkDinoCollection(missionDynamicInfoObject);
		}
		missionDynamicInfoObject = findSequentialMissionByGroup(MissionGroup.dinoSkinCollection);
		if (missionDynamicInfoObject != null)
		{
			missionDynamicInfoObject.finished = checkDinoSkinCollection(missionDynamicInfoObject);
		}
		missionDynamicInfoObject = findSequentialMissionByGroup(MissionGroup.dinoEquipSoul);
		if (missionDynamicInfoObject != null)
		{
			missionDynamicInfoObject.finished = checkDinoEquipSoul(missionDynamicInfoObject);
		}
		missionDynamicInfoObject = findSequentialMissionByGroup(MissionGroup.towerEquipSoul);
		if (missionDynamicInfoObject != null)
		{
			missionDynamicInfoObject.finished = checkTowerEquipSoul(missionDynamicInfoObject);
		}
		missionDynamicInfoObject = findSequentialMissionByGroup(MissionGroup.haveVillager);
		if (missionDynamicInfoObject != null)
		{
			missionDynamicInfoObject.finished = checkHaveVillager(missionDynamicInfoObject);
		}
		missionDynamicInfoObject = findSequentialMissionByGroup(MissionGroup.pvpRankUp);
		if (missionDynamicInfoObject != null)
		{
			missionDynamicInfoObject.finished = checkPvpRankUp(missionDynamicInfoObject);
		}
		missionDynamicInfoObject = findSequentialMissionByGroup(MissionGroup.bindAccount);
		if (missionDynamicInfoObject != null)
		{
			missionDynamicInfoObject.finished = checkBindAccount(missionDynamicInfoObject);
		}
		missionDynamicInfoObject = findSequentialMissionByGroup(MissionGroup.depositCash);
		if (missionDynamicInfoObject != null)
		{
			missionDynamicInfoObject.finished = checkDepositCash(missionDynamicInfoObject);
		}
		// Newbie groups are handled in a separate pass with their own per-record or per-day rules.
		checkNewbieMission();
		// Every mission in these three groups is rechecked, because each one names a different
		// rank, stamina or profession to match through its maxCount.
		List<MissionDynamicInfoObject> list = findMissionsByGroup(MissionGroup.haveRankVillager);
		if (list != null)
		{
			foreach (MissionDynamicInfoObject mission in list)
			{
				mission.finished = checkHaveRankVillager(mission);
			}
		}
		list = findMissionsByGroup(MissionGroup.haveStaminaVillager);
		if (list != null)
		{
			foreach (MissionDynamicInfoObject mission in list)
			{
				mission.finished = checkHaveStaminaVillager(mission);
			}
		}
		list = findMissionsByGroup(MissionGroup.haveProfessionVillager);
		if (list != null)
		{
			foreach (MissionDynamicInfoObject mission in list)
			{
				mission.finished = checkHaveProfessionVillager(mission);
			}
		}
		// Orders records by getSortValue applied to each task's globalSort, doing a settings
		// lookup on every comparison. List.Sort is not stable, so records with equal sort values
		// may swap. That can change which record findSequentialMissionByGroup returns on the next
		// pass.
		missions.Sort(delegate(MissionDynamicInfoObject x, MissionDynamicInfoObject y)
		{
			return x.getSortValue(settings[x.taskID].globalSort).CompareTo(y.getSortValue(settings[y.taskID].globalSort));
		});
	}

	/// <summary>
	/// Most newbie groups reuse the ordinary check for the matching regular group and evaluate
	/// every record in the group. The login-day and discount-day groups look at only the first
	/// record of each day's group.
	/// </summary>
	private void checkNewbieMission()
	{
		List<MissionDynamicInfoObject> list = findMissionsByGroup(MissionGroup.newbieTribeLevelup);
		if (list != null)
		{
			foreach (MissionDynamicInfoObject mission in list)
			{
				mission.finished = checkTribeLevelup(mission);
			}
		}
		list = findMissionsByGroup(MissionGroup.newbieCompleteStoryMode);
		if (list != null)
		{
			foreach (MissionDynamicInfoObject mission in list)
			{
				// Finished only when all five entries of the block selected by maxCount are
				// perfect. For example, maxCount 2 inspects pveProgress entries 5 to 9.
				mission.finished = getPerfectComplete(mission) == 5;
			}
		}
		list = findMissionsByGroup(MissionGroup.newbieTenSoulgemGacha);
		if (list != null)
		{
			foreach (MissionDynamicInfoObject mission in list)
			{
				mission.finished = checkPurchaseGacha(mission);
			}
		}
		list = findMissionsByGroup(MissionGroup.newbieBandExpContribution);
		if (list != null)
		{
			foreach (MissionDynamicInfoObject mission in list)
			{
				mission.finished = checkBandExpContribution(mission);
			}
		}
		list = findMissionsByGroup(MissionGroup.newbieExecuteRaidPVP);
		if (list != null)
		{
			foreach (MissionDynamicInfoObject mission in list)
			{
				mission.finished = checkExecuteRaidPVP(mission);
			}
		}
		list = findMissionsByGroup(MissionGroup.newbieOneFriendlyGacha);
		if (list != null)
		{
			foreach (MissionDynamicInfoObject mission in list)
			{
				mission.finished = checkFriendlyPointGacha(mission);
			}
		}
		list = findMissionsByGroup(MissionGroup.newbieDinoLevelReach);
		if (list != null)
		{
			foreach (MissionDynamicInfoObject mission in list)
			{
				mission.finished = checkUpgradeDino(mission);
			}
		}
		list = findMissionsByGroup(MissionGroup.newbieDinoExplore);
		if (list != null)
		{
			foreach (MissionDynamicInfoObject mission in list)
			{
				mission.finished = checkDinoExplore(mission);
			}
		}
		list = findMissionsByGroup(MissionGroup.newbieTenCoinGacha);
		if (list != null)
		{
			foreach (MissionDynamicInfoObject mission in list)
			{
				mission.finished = checkCoinGacha(mission);
			}
		}
		list = findMissionsByGroup(MissionGroup.newbieAddFriend);
		if (list != null)
		{
			foreach (MissionDynamicInfoObject mission in list)
			{
				mission.finished = checkAddFriend(mission);
			}
		}
		list = findMissionsByGroup(MissionGroup.newbieCraftEvoItem);
		if (list != null)
		{
			foreach (MissionDynamicInfoObject mission in list)
			{
				mission.finished = checkCraftItem(mission);
			}
		}
		list = findMissionsByGroup(MissionGroup.newbieCraftBattleItem);
		if (list != null)
		{
			foreach (MissionDynamicInfoObject mission in list)
			{
				mission.finished = checkCraftBattleItem(mission);
			}
		}
		list = findMissionsByGroup(MissionGroup.newbieHaveVillager);
		if (list != null)
		{
			foreach (MissionDynamicInfoObject mission in list)
			{
				mission.finished = checkHaveVillager(mission);
			}
		}
		list = findMissionsByGroup(MissionGroup.newbieCraftRune);
		if (list != null)
		{
			foreach (MissionDynamicInfoObject mission in list)
			{
				mission.finished = checkCraftRune(mission);
			}
		}
		list = findMissionsByGroup(MissionGroup.newbieDinoEquipSoul);
		if (list != null)
		{
			foreach (MissionDynamicInfoObject mission in list)
			{
				mission.finished = checkDinoEquipSoul(mission);
			}
		}
		list = findMissionsByGroup(MissionGroup.newbieUpgradeEggTower);
		if (list != null)
		{
			foreach (MissionDynamicInfoObject mission in list)
			{
				mission.finished = checkUpgradeEggTower(mission);
			}
		}
		list = findMissionsByGroup(MissionGroup.newbieUseBattleItem);
		if (list != null)
		{
			foreach (MissionDynamicInfoObject mission in list)
			{
				mission.finished = checkUseBattleItem(mission);
			}
		}
		list = findMissionsByGroup(MissionGroup.newbieHealingVillager);
		if (list != null)
		{
			foreach (MissionDynamicInfoObject mission in list)
			{
				mission.finished = checkHealingVillager(mission);
			}
		}
		list = findMissionsByGroup(MissionGroup.newbieExecuteRankPVP);
		if (list != null)
		{
			foreach (MissionDynamicInfoObject mission in list)
			{
				mission.finished = checkExecuteRankPVP(mission);
			}
		}
		list = findMissionsByGroup(MissionGroup.newbieOneSoulgemGacha);
		if (list != null)
		{
			foreach (MissionDynamicInfoObject mission in list)
			{
				mission.finished = checkPurchaseGacha(mission);
			}
		}
		// A login-day mission counts as finished as soon as the current time reaches that
		// mission's own startTime.
		MissionGroup[] loginDayGroups = new MissionGroup[7]
		{
			MissionGroup.newbieLoginDay1,
			MissionGroup.newbieLoginDay2,
			MissionGroup.newbieLoginDay3,
			MissionGroup.newbieLoginDay4,
			MissionGroup.newbieLoginDay5,
			MissionGroup.newbieLoginDay6,
			MissionGroup.newbieLoginDay7
		};
		foreach (MissionGroup group in loginDayGroups)
		{
			MissionDynamicInfoObject mission = findSequentialMissionByGroup(group);
			if (mission != null)
			{
				mission.finished = checkNewbieLogin(mission);
			}
		}
		// A discount-day mission finishes once its count is at least 1. That count is set only
		// when updateMissionProgress(group, counterAdd) receives the exact maxCount.
		MissionGroup[] discountDayGroups = new MissionGroup[7]
		{
			MissionGroup.newbieDiscountPurchaseDay1,
			MissionGroup.newbieDiscountPurchaseDay2,
			MissionGroup.newbieDiscountPurchaseDay3,
			MissionGroup.newbieDiscountPurchaseDay4,
			MissionGroup.newbieDiscountPurchaseDay5,
			MissionGroup.newbieDiscountPurchaseDay6,
			MissionGroup.newbieDiscountPurchaseDay7
		};
		foreach (MissionGroup group in discountDayGroups)
		{
			MissionDynamicInfoObject mission = findSequentialMissionByGroup(group);
			if (mission != null)
			{
				mission.finished = checkNewbieDiscountPurchase(mission);
			}
		}
		list = findMissionsByGroup(MissionGroup.newbieDinoSoulExp);
		if (list != null)
		{
			foreach (MissionDynamicInfoObject mission in list)
			{
				mission.finished = checkNewbieDinoSoulExp(mission);
			}
		}
	}

	/// <summary>
	/// Applies a counter change, then always recomputes every flag and re-sorts. Groups not listed
	/// in the switch are left unchanged here. They are still recomputed, either from live tribe
	/// state or from counters raised by upgradeMissionProgressByTask.
	/// </summary>
	public void updateMissionProgress(MissionGroup group, int counterAdd)
	{
		switch (group)
		{
		// The discount days do not accumulate. The count is set to 1 only when counterAdd equals
		// the setting's maxCount. With maxCount 300, a call with 300 marks the day, while 299 or
		// 301 leaves it untouched.
		case MissionGroup.newbieDiscountPurchaseDay1:
		case MissionGroup.newbieDiscountPurchaseDay2:
		case MissionGroup.newbieDiscountPurchaseDay3:
		case MissionGroup.newbieDiscountPurchaseDay4:
		case MissionGroup.newbieDiscountPurchaseDay5:
		case MissionGroup.newbieDiscountPurchaseDay6:
		case MissionGroup.newbieDiscountPurchaseDay7:
		{
			MissionDynamicInfoObject mission = findSequentialMissionByGroup(group);
			if (mission != null && settings[mission.taskID].maxCount == counterAdd)
			{
				mission.count = 1;
			}
			break;
		}
		// Regular counter groups: only the first record of the group in list order gains
		// counterAdd.
		case MissionGroup.purchaseGacha:
		case MissionGroup.craftRune:
		case MissionGroup.executeRaidPVP:
		case MissionGroup.executeRankPVP:
		case MissionGroup.dinoExplore:
		case MissionGroup.useBattleItem:
		case MissionGroup.pvpRevange:
		case MissionGroup.battleFailed:
		case MissionGroup.healingVillager:
		case MissionGroup.abandonHealing:
		case MissionGroup.friendlyPointGacha:
		case MissionGroup.coinGacha:
		case MissionGroup.towerRepair:
		case MissionGroup.bandExpContribution:
		case MissionGroup.pvpRankUp:
		case MissionGroup.dailyOrderExecutedGacha:
		case MissionGroup.dailyOrderExecutedPVP:
		case MissionGroup.dailyOrderCraftDino:
		case MissionGroup.dailyOrderGetCoin:
		case MissionGroup.dailyOrderSendClover:
		case MissionGroup.dailyOrderExplore:
		case MissionGroup.dailyOrderProducedEvoItem:
		case MissionGroup.dailyOrderExecutedHelpEvent:
		case MissionGroup.dailyOrderHarvestFood:
		case MissionGroup.dailyOrderHarvestGathering:
		case MissionGroup.dailyOrderHarvestHoney:
		case MissionGroup.upgradeLevelTenRune:
		case MissionGroup.joinOrCreateBand:
		case MissionGroup.bindAccount:
		case MissionGroup.depositCash:
		{
			MissionDynamicInfoObject missionDynamicInfoObject = findSequentialMissionByGroup(group);
			if (missionDynamicInfoObject != null)
			{
				missionDynamicInfoObject.count += counterAdd;
			}
			break;
		}
		// Newbie counter groups: every record of the group gains counterAdd, so parallel newbie
		// tasks sharing a group advance together.
		case MissionGroup.newbieTenSoulgemGacha:
		case MissionGroup.newbieBandExpContribution:
		case MissionGroup.newbieExecuteRaidPVP:
		case MissionGroup.newbieOneFriendlyGacha:
		case MissionGroup.newbieDinoLevelReach:
		case MissionGroup.newbieDinoExplore:
		case MissionGroup.newbieTenCoinGacha:
		case MissionGroup.newbieCraftEvoItem:
		case MissionGroup.newbieCraftBattleItem:
		case MissionGroup.newbieCraftRune:
		case MissionGroup.newbieUseBattleItem:
		case MissionGroup.newbieDinoSoulExp:
		case MissionGroup.newbieHealingVillager:
		case MissionGroup.newbieExecuteRankPVP:
		case MissionGroup.newbieOneSoulgemGacha:
		{
			List<MissionDynamicInfoObject> list = findMissionsByGroup(group);
			if (list != null)
			{
				foreach (MissionDynamicInfoObject item in list)
				{
					item.count += counterAdd;
				}
			}
			break;
		}
		}
		updateMissionProgress();
	}

	/// <summary>
	/// Targets one record by exact task ID rather than by group, adding to the first record with
	/// that ID. It then runs the full recompute as well.
	/// </summary>
	public void upgradeMissionProgressByTask(int taskID, int counterAdd)
	{
		MissionDynamicInfoObject missionDynamicInfoObject = missions.Find((MissionDynamicInfoObject x) => x.taskID == taskID);
		if (missionDynamicInfoObject != null)
		{
			missionDynamicInfoObject.count += counterAdd;
		}
		updateMissionProgress();
	}

	/// <summary>
	/// Returns the first record in list order whose groupID matches, or null. After a recompute
	/// this is the group's record with the lowest sort value.
	/// </summary>
	private MissionDynamicInfoObject findSequentialMissionByGroup(MissionGroup group)
	{
		int groupID = (int)group;
		return missions.Find((MissionDynamicInfoObject x) => x.groupID == groupID);
	}

	/// <summary>
	/// List.FindAll returns an empty list, never null, when no record matches, so callers' loops
	/// simply do nothing in that case.
	/// </summary>
	private List<MissionDynamicInfoObject> findMissionsByGroup(MissionGroup group)
	{
		int groupID = (int)group;
		return missions.FindAll((MissionDynamicInfoObject x) => x.groupID == groupID);
	}

	/// <summary>
	/// Coroutine that claims one mission's reward. It does nothing unless the local finished flag
	/// is already set. A connecting splash stays up while the server grants the gift and the
	/// matching task list is reloaded. The rewards listed in settings are then added to the tribe
	/// locally, and any villagers received are reported in a dialog.
	/// </summary>
	public IEnumerator completeMission(MissionDynamicInfoObject mission)
	{
		if (!mission.finished)
		{
			yield break;
		}
		SystemDialog.showConnectingSplash(0.1f);
		yield return StartCoroutine(dbManager.receiveTaskGift(mission.taskID));
		// Newbie missions are reloaded through the seven-day task list and all others through the
		// regular one.
		if (isNewbieMission(mission))
		{
			yield return StartCoroutine(dbManager.read7DayTasks(this));
		}
		else
		{
			yield return StartCoroutine(dbManager.readTasks(this));
		}
		int peopleCount = 0;
		// Reward types 5001 to 5999 are summed as people. For example, rewards of type 5003 × 2
		// and 5010 × 1 give a peopleCount of 3, shown through the localised "convertPeople"
		// template.
		foreach (ItemInfoObject reward in settings[mission.taskID].rewards)
		{
			reward.addToTribe(dbManager.tribeInfo);
			if (reward.type >= 5001 && reward.type <= 5999)
			{
				peopleCount += reward.amount;
			}
		}
		// The splash is hidden before the confirmation dialog is awaited, so the dialog is not
		// covered.
		SystemDialog.hideConnectingSplash();
		if (peopleCount > 0)
		{
			yield return StartCoroutine(SystemDialog.confirmDialog(string.Format(dbManager.localeString("dialogs", "mail", "convertPeople"), peopleCount), string.Empty));
		}
		updateMissionProgress();
	}

	/// <summary>
	/// True when some finished record belongs to group type 1, 2 or 3 or is the newbieGetGoulgem
	/// task. Newbie records with other task IDs are not counted here.
	/// </summary>
	public bool isAnythingFinished()
	{
		if (missions == null)
		{
			return false;
		}
		return missions.Find((MissionDynamicInfoObject x) => x.finished && (settings[x.taskID].groupType == 1 || settings[x.taskID].groupType == 2 || settings[x.taskID].groupType == 3 || x.taskID == newbieGetGoulgem)) != null;
	}

	public bool isAnyDailyFinished()
	{
		if (missions == null)
		{
			return false;
		}
		return missions.Find((MissionDynamicInfoObject x) => x.finished && isDailyMission(x)) != null;
	}

	public bool isAnyOrdinaryFinished()
	{
		if (missions == null)
		{
			return false;
		}
		return missions.Find((MissionDynamicInfoObject x) => x.finished && isOrdinaryMission(x)) != null;
	}

	public bool isAnyAchievementFinished()
	{
		if (missions == null)
		{
			return false;
		}
		return missions.Find((MissionDynamicInfoObject x) => x.finished && isAchievementMission(x)) != null;
	}

	/// <summary>
	/// Only the first finished newbie record in list order is tested against the clock. If that
	/// record's startTime is still in the future, the result is false even when a later record
	/// would pass.
	/// </summary>
	public bool isAnyNewbieFinished()
	{
		if (missions == null)
		{
			return false;
		}
		MissionDynamicInfoObject missionDynamicInfoObject = missions.Find((MissionDynamicInfoObject x) => x.finished && isNewbieMission(x));
		if (missionDynamicInfoObject != null && DatabaseManager.now >= missionDynamicInfoObject.startTime)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Rebuilds guideSorts from scratch, so IDs added by insertGuideMission are dropped. Only
	/// settings with guideSort above zero take part, ordered ascending. For example, task 510 with
	/// guideSort 3 and task 505 with guideSort 1 give [505, 510]. Ties are left in whatever order
	/// the unstable sort yields.
	/// </summary>
	public void sortMissionGuide()
	{
		List<Pair<int, int>> list = new List<Pair<int, int>>();
		foreach (MissionStaticInfoObject value in settings.Values)
		{
			if (value.guideSort > 0)
			{
				Pair<int, int> item = new Pair<int, int>(value.taskID, value.guideSort);
				list.Add(item);
			}
		}
		list.Sort((Pair<int, int> x, Pair<int, int> y) => x.second.CompareTo(y.second));
		guideSorts.Clear();
		for (int i = 0; i < list.Count; i++)
		{
			guideSorts.Add(list[i].first);
		}
	}

	/// <summary>
	/// Walks guideSorts in order and returns the first task that has a record and is not a finished
	/// tutor-range task. Finished records outside 500–999 are not skipped. Returns null when every
	/// entry is skipped or the list is empty.
	/// </summary>
	public MissionDynamicInfoObject getCurrentGuideMission()
	{
		int i = 0;
		while (i < guideSorts.Count)
		{
			MissionDynamicInfoObject missionDynamicInfoObject = missions.Find((MissionDynamicInfoObject x) => x.taskID == guideSorts[i]);
			if (missionDynamicInfoObject == null || isFinishedTutorialMission(missionDynamicInfoObject))
			{
				i++;
				continue;
			}
			return missionDynamicInfoObject;
		}
		return null;
	}

	/// <summary>
	/// True only for finished records with task IDs from 500 up to 999.
	/// </summary>
	private bool isFinishedTutorialMission(MissionDynamicInfoObject m)
	{
		return m.taskID >= 500 && m.taskID < 1000 && m.finished;
	}

	/// <summary>
	/// Prepending makes getCurrentGuideMission consider this task before all others. The same ID
	/// may end up in the list more than once.
	/// </summary>
	public void insertGuideMission(int taskID)
	{
		guideSorts.Insert(0, taskID);
	}

	/// <summary>
	/// Builds a fraction and a "current/target" label for display. State-based groups read live
	/// tribe counts. Pure yes/no checks become 0/1 or 1/1. Counter groups show the stored count.
	/// Groups not listed, such as the tutor groups, fall to 0/1.
	/// </summary>
	public MissionProgress getMissionProgress(MissionDynamicInfoObject mission)
	{
		int current = 0;
		int target = 0;
		switch ((MissionGroup)mission.groupID)
		{
		case MissionGroup.buildZoo:
			current = getZooCount();
			target = settings[mission.taskID].maxCount;
			break;
		case MissionGroup.purchaseSpace:
			current = getSpaceCount();
			target = settings[mission.taskID].maxCount;
			break;
		case MissionGroup.addFriend:
		case MissionGroup.newbieAddFriend:
			current = getFriend();
			target = settings[mission.taskID].maxCount;
			break;
		case MissionGroup.tribeLevelup:
		case MissionGroup.newbieTribeLevelup:
			current = getTribeLevel();
			target = settings[mission.taskID].maxCount;
			break;
		case MissionGroup.upgradeWall:
			current = (checkUpgradeWall(mission) ? 1 : 0);
			target = 1;
			break;
		case MissionGroup.upgradeArrowTower:
			current = (checkUpgradeArrowTower(mission) ? 1 : 0);
			target = 1;
			break;
		case MissionGroup.upgradeEggTower:
		case MissionGroup.newbieUpgradeEggTower:
			current = (checkUpgradeEggTower(mission) ? 1 : 0);
			target = 1;
			break;
		case MissionGroup.upgradeDino:
			current = (checkUpgradeDino(mission) ? 1 : 0);
			target = 1;
			break;
		case MissionGroup.newbieDinoLevelReach:
			current = getHighestLevelDino();
			target = settings[mission.taskID].maxCount;
			break;
		case MissionGroup.upgradeVoodooTower:
			current = (checkUpgradeVoodooTower(mission) ? 1 : 0);
			target = 1;
			break;
		case MissionGroup.completeStoryMode:
			current = (checkCompleteStoryMode(mission) ? 1 : 0);
			target = 1;
			break;
		case MissionGroup.newbieCompleteStoryMode:
			current = getPerfectComplete(mission);
			target = 5;
			break;
		case MissionGroup.upgradeLevelTenRune:
			current = (checkHadLevelTenRune(mission) ? 1 : 0);
			target = 1;
			break;
		case MissionGroup.dinoCollection:
			current = getDinoBookSize();
			target = settings[mission.taskID].maxCount;
			break;
		case MissionGroup.dinoSkinCollection:
			current = getDinoSkinCount();
			target = settings[mission.taskID].maxCount;
			break;
		case MissionGroup.dinoEquipSoul:
		case MissionGroup.newbieDinoEquipSoul:
			current = getDinoEquipSoulCount();
			target = settings[mission.taskID].maxCount;
			break;
		case MissionGroup.towerEquipSoul:
			current = getTowerEquipSoulCount();
			target = settings[mission.taskID].maxCount;
			break;
		case MissionGroup.haveVillager:
		case MissionGroup.newbieHaveVillager:
			current = getVillagerCount();
			target = settings[mission.taskID].maxCount;
			break;
		case MissionGroup.bindAccount:
			current = (checkBindAccount(mission) ? 1 : 0);
			target = 1;
			break;
		case MissionGroup.depositCash:
			current = (checkDepositCash(mission) ? 1 : 0);
			target = 1;
			break;
		case MissionGroup.haveRankVillager:
			current = (checkHaveRankVillager(mission) ? 1 : 0);
			target = 1;
			break;
		case MissionGroup.haveStaminaVillager:
			current = (checkHaveStaminaVillager(mission) ? 1 : 0);
			target = 1;
			break;
		case MissionGroup.haveProfessionVillager:
			current = (checkHaveProfessionVillager(mission) ? 1 : 0);
			target = 1;
			break;
		case MissionGroup.newbieLoginDay1:
		case MissionGroup.newbieLoginDay2:
		case MissionGroup.newbieLoginDay3:
		case MissionGroup.newbieLoginDay4:
		case MissionGroup.newbieLoginDay5:
		case MissionGroup.newbieLoginDay6:
		case MissionGroup.newbieLoginDay7:
			current = (checkNewbieLogin(mission) ? 1 : 0);
			target = 1;
			break;
		case MissionGroup.newbieDiscountPurchaseDay1:
		case MissionGroup.newbieDiscountPurchaseDay2:
		case MissionGroup.newbieDiscountPurchaseDay3:
		case MissionGroup.newbieDiscountPurchaseDay4:
		case MissionGroup.newbieDiscountPurchaseDay5:
		case MissionGroup.newbieDiscountPurchaseDay6:
		case MissionGroup.newbieDiscountPurchaseDay7:
			current = (checkNewbieDiscountPurchase(mission) ? 1 : 0);
			target = 1;
			break;
		case MissionGroup.craftItem:
		case MissionGroup.purchaseGacha:
		case MissionGroup.craftRune:
		case MissionGroup.executeRaidPVP:
		case MissionGroup.executeRankPVP:
		case MissionGroup.continuousLogin:
		case MissionGroup.dinoExplore:
		case MissionGroup.useBattleItem:
		case MissionGroup.pvpRevange:
		case MissionGroup.battleFailed:
		case MissionGroup.healingVillager:
		case MissionGroup.abandonHealing:
		case MissionGroup.friendlyPointGacha:
		case MissionGroup.coinGacha:
		case MissionGroup.towerRepair:
		case MissionGroup.bandExpContribution:
		case MissionGroup.pvpRankUp:
		case MissionGroup.newbieTenSoulgemGacha:
		case MissionGroup.newbieBandExpContribution:
		case MissionGroup.newbieExecuteRaidPVP:
		case MissionGroup.newbieOneFriendlyGacha:
		case MissionGroup.newbieDinoExplore:
		case MissionGroup.newbieTenCoinGacha:
		case MissionGroup.newbieCraftEvoItem:
		case MissionGroup.newbieCraftBattleItem:
		case MissionGroup.newbieCraftRune:
		case MissionGroup.newbieUseBattleItem:
		case MissionGroup.newbieDinoSoulExp:
		case MissionGroup.newbieHealingVillager:
		case MissionGroup.newbieExecuteRankPVP:
		case MissionGroup.newbieOneSoulgemGacha:
		case MissionGroup.dailyOrderExecutedGacha:
		case MissionGroup.dailyOrderExecutedPVP:
		case MissionGroup.dailyOrderCraftDino:
		case MissionGroup.dailyOrderGetCoin:
		case MissionGroup.dailyOrderSendClover:
		case MissionGroup.dailyOrderExplore:
		case MissionGroup.dailyOrderProducedEvoItem:
		case MissionGroup.dailyOrderExecutedHelpEvent:
		case MissionGroup.dailyOrderHarvestFood:
		case MissionGroup.dailyOrderHarvestGathering:
		case MissionGroup.dailyOrderHarvestHoney:
		case MissionGroup.tutorial:
			// Counters are not clamped, so count 12 against maxCount 10 yields 1.2 and "12/10".
			// Count 4 against 10 gives 0.4 and "4/10".
			current = mission.count;
			target = settings[mission.taskID].maxCount;
			break;
		default:
			current = 0;
			target = 1;
			break;
		}
		// Both operands are cast to float, so a target of 0 from settings produces Infinity or NaN
		// instead of throwing.
		float value = (float)current / (float)target;
		string progressString = current + "/" + target;
		return new MissionProgress(value, progressString);
	}

	/// <summary>
	/// Any wall at or above the required level qualifies, but a wall whose profitType marks it as
	/// constructing never counts, whatever its level.
	/// </summary>
	private bool checkUpgradeWall(MissionDynamicInfoObject mission)
	{
		foreach (HouseDynamicInfoObject house in dbManager.tribeInfo.houses)
		{
			if (house.type == (int)HouseType.wall && house.profitType != (int)DatabaseManager.ProfitType.constructing && house.level >= settings[mission.taskID].maxCount)
			{
				return true;
			}
		}
		return false;
	}

	private bool checkUpgradeArrowTower(MissionDynamicInfoObject mission)
	{
		foreach (HouseDynamicInfoObject house in dbManager.tribeInfo.houses)
		{
			if (house.type == (int)HouseType.arrowTower && house.profitType != (int)DatabaseManager.ProfitType.constructing && house.level >= settings[mission.taskID].maxCount)
			{
				return true;
			}
		}
		return false;
	}

	private bool checkUpgradeEggTower(MissionDynamicInfoObject mission)
	{
		foreach (HouseDynamicInfoObject house in dbManager.tribeInfo.houses)
		{
			if (house.type == (int)HouseType.eggTower && house.profitType != (int)DatabaseManager.ProfitType.constructing && house.level >= settings[mission.taskID].maxCount)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Counts only zoos not flagged isBuilding, so a zoo still under construction does not help.
	/// </summary>
	private bool checkBuildZoo(MissionDynamicInfoObject mission)
	{
		int zooCount = getZooCount();
		return zooCount >= settings[mission.taskID].maxCount;
	}

	private int getZooCount()
	{
		int num = 0;
		foreach (DinoZooInfoObject dinoZoo in dbManager.tribeInfo.dinoZoos)
		{
			if (!dinoZoo.isBuilding)
			{
				num++;
			}
		}
		return num;
	}

	/// <summary>
	/// Passes as soon as any single dino reaches maxCount. Combined levels do not matter.
	/// </summary>
	private bool checkUpgradeDino(MissionDynamicInfoObject mission)
	{
		foreach (DinoDynamicInfoObject dino in dbManager.tribeInfo.dinos)
		{
			if (dino.level >= settings[mission.taskID].maxCount)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Starts from 0, so a tribe with no dinos reports 0.
	/// </summary>
	private int getHighestLevelDino()
	{
		int num = 0;
		foreach (DinoDynamicInfoObject dino in dbManager.tribeInfo.dinos)
		{
			if (dino.level > num)
			{
				num = dino.level;
			}
		}
		return num;
	}

	private bool checkCraftItem(MissionDynamicInfoObject mission)
	{
		return mission.count >= settings[mission.taskID].maxCount;
	}

	private bool checkPurchaseSpace(MissionDynamicInfoObject mission)
	{
		int spaceCount = getSpaceCount();
		return spaceCount >= settings[mission.taskID].maxCount;
	}

	/// <summary>
	/// Progress for purchaseSpace is measured by the tribe's tower count.
	/// </summary>
	private int getSpaceCount()
	{
		return dbManager.tribeInfo.getTowerCount();
	}

	private bool checkPurchaseGacha(MissionDynamicInfoObject mission)
	{
		return mission.count >= settings[mission.taskID].maxCount;
	}

	private bool checkAddFriend(MissionDynamicInfoObject mission)
	{
		int friend = getFriend();
		return friend >= settings[mission.taskID].maxCount;
	}

	private int getFriend()
	{
		return dbManager.socialHub.myFriendList.Count;
	}

	private bool checkCraftRune(MissionDynamicInfoObject mission)
	{
		return mission.count >= settings[mission.taskID].maxCount;
	}

	/// <summary>
	/// A Stage is built from pveProgress, and its ch value must be strictly greater than maxCount.
	/// With maxCount 3, ch must be 4 or more.
	/// </summary>
	private bool checkCompleteStoryMode(MissionDynamicInfoObject mission)
	{
		int ch = new Stage(dbManager.tribeInfo.pveProgress).ch;
		return ch > settings[mission.taskID].maxCount;
	}

	/// <summary>
	/// maxCount selects a block of five entries starting at (maxCount − 1) × 5, and the method
	/// counts those equal to 4. For example, maxCount 1 reads entries 0 to 4. maxCount must be at
	/// least 1 and pveProgress must reach index maxCount × 5 − 1, or the indexing throws.
	/// </summary>
	private int getPerfectComplete(MissionDynamicInfoObject mission)
	{
		int chapter = settings[mission.taskID].maxCount;
		int perfectCount = 0;
		int firstIndex = (chapter - 1) * 5;
		for (int i = firstIndex; i < firstIndex + 5; i++)
		{
			if (dbManager.tribeInfo.pveProgress[i] == 4)
			{
				perfectCount++;
			}
		}
		return perfectCount;
	}

	private bool checkTribeLevelup(MissionDynamicInfoObject mission)
	{
		int tribeLevel = getTribeLevel();
		return tribeLevel >= settings[mission.taskID].maxCount;
	}

	private int getTribeLevel()
	{
		return dbManager.tribeInfo.tribalLevel;
	}

	/// <summary>
	/// Same rule as the wall, arrow and egg checks, applied to voodoo towers.
	/// </summary>
	private bool checkUpgradeVoodooTower(MissionDynamicInfoObject mission)
	{
		foreach (HouseDynamicInfoObject house in dbManager.tribeInfo.houses)
		{
			if (house.type == (int)HouseType.voodooTower && house.profitType != (int)DatabaseManager.ProfitType.constructing && house.level >= settings[mission.taskID].maxCount)
			{
				return true;
			}
		}
		return false;
	}

	private bool checkDailyOrderMission(MissionDynamicInfoObject mission)
	{
		return mission.count >= settings[mission.taskID].maxCount;
	}

	private bool checkHadLevelTenRune(MissionDynamicInfoObject mission)
	{
		return mission.count >= settings[mission.taskID].maxCount;
	}

	private bool checkJoinCreateBand(MissionDynamicInfoObject mission)
	{
		return mission.count >= settings[mission.taskID].maxCount;
	}

	private bool checkExecuteRaidPVP(MissionDynamicInfoObject mission)
	{
		return mission.count >= settings[mission.taskID].maxCount;
	}

	private bool checkExecuteRankPVP(MissionDynamicInfoObject mission)
	{
		return mission.count >= settings[mission.taskID].maxCount;
	}

	private bool checkContinuousLogin(MissionDynamicInfoObject mission)
	{
		return mission.count >= settings[mission.taskID].maxCount;
	}

	private bool checkDinoExplore(MissionDynamicInfoObject mission)
	{
		return mission.count >= settings[mission.taskID].maxCount;
	}

	private bool checkUseBattleItem(MissionDynamicInfoObject mission)
	{
		return mission.count >= settings[mission.taskID].maxCount;
	}

	private bool checkCraftBattleItem(MissionDynamicInfoObject mission)
	{
		return mission.count >= settings[mission.taskID].maxCount;
	}

	private bool checkPvpRevange(MissionDynamicInfoObject mission)
	{
		return mission.count >= settings[mission.taskID].maxCount;
	}

	private bool checkBattleFailed(MissionDynamicInfoObject mission)
	{
		return mission.count >= settings[mission.taskID].maxCount;
	}

	private bool checkHealingVillager(MissionDynamicInfoObject mission)
	{
		return mission.count >= settings[mission.taskID].maxCount;
	}

	private bool checkAbandonHealing(MissionDynamicInfoObject mission)
	{
		return mission.count >= settings[mission.taskID].maxCount;
	}

	private bool checkFriendlyPointGacha(MissionDynamicInfoObject mission)
	{
		return mission.count >= settings[mission.taskID].maxCount;
	}

	private bool checkCoinGacha(MissionDynamicInfoObject mission)
	{
		return mission.count >= settings[mission.taskID].maxCount;
	}

	private bool checkTowerRepair(MissionDynamicInfoObject mission)
	{
		return mission.count >= settings[mission.taskID].maxCount;
	}

	private bool checkBandExpContribution(MissionDynamicInfoObject mission)
	{
		return mission.count >= settings[mission.taskID].maxCount;
	}

	private bool checkDinoCollection(MissionDynamicInfoObject mission)
	{
		int dinoBookSize = getDinoBookSize();
		return dinoBookSize >= settings[mission.taskID].maxCount;
	}

	/// <summary>
	/// Counts only dino book entries whose value is true. Known keys marked false are ignored.
	/// </summary>
	private int getDinoBookSize()
	{
		int num = 0;
		foreach (KeyValuePair<int, bool> dinoBook in dbManager.dinoBookList)
		{
			if (dinoBook.Value)
			{
				num++;
			}
		}
		return num;
	}

	private bool checkDinoSkinCollection(MissionDynamicInfoObject mission)
	{
		int dinoSkinCount = getDinoSkinCount();
		return dinoSkinCount >= settings[mission.taskID].maxCount;
	}

	private int getDinoSkinCount()
	{
		return dbManager.possessDinoSkinsList.Count;
	}

	private bool checkDinoEquipSoul(MissionDynamicInfoObject mission)
	{
		int dinoEquipSoulCount = getDinoEquipSoulCount();
		return dinoEquipSoulCount >= settings[mission.taskID].maxCount;
	}

	/// <summary>
	/// Counts occupied slots across all dinos, where an ID above zero marks a filled slot. For
	/// example, slots [12, 0, 0] and [5, 7, 0] give 3.
	/// </summary>
	private int getDinoEquipSoulCount()
	{
		int num = 0;
		foreach (DinoDynamicInfoObject dino in dbManager.tribeInfo.dinos)
		{
			foreach (int equipDinoId in dino.equipDinoIds)
			{
				if (equipDinoId > 0)
				{
					num++;
				}
			}
		}
		return num;
	}

	private bool checkTowerEquipSoul(MissionDynamicInfoObject mission)
	{
		int towerEquipSoulCount = getTowerEquipSoulCount();
		return towerEquipSoulCount >= settings[mission.taskID].maxCount;
	}

	/// <summary>
	/// Only voodoo towers, arrow towers, egg towers and walls are inspected. Equipment on any other
	/// house type is skipped.
	/// </summary>
	private int getTowerEquipSoulCount()
	{
		int num = 0;
		foreach (HouseDynamicInfoObject house in dbManager.tribeInfo.houses)
		{
			if (house.type != (int)HouseType.voodooTower && house.type != (int)HouseType.arrowTower && house.type != (int)HouseType.eggTower && house.type != (int)HouseType.wall)
			{
				continue;
			}
			foreach (int equipDinoId in house.equipDinoIds)
			{
				if (equipDinoId > 0)
				{
					num++;
				}
			}
		}
		return num;
	}

	private bool checkHaveVillager(MissionDynamicInfoObject mission)
	{
		int villagerCount = getVillagerCount();
		return villagerCount >= settings[mission.taskID].maxCount;
	}

	private int getVillagerCount()
	{
		return dbManager.tribeInfo.people.Count;
	}

	private bool checkPvpRankUp(MissionDynamicInfoObject mission)
	{
		return mission.count >= settings[mission.taskID].maxCount;
	}

	/// <summary>
	/// The counter and maxCount play no part here. The mission is done when the account's bind
	/// status is 1 or its source string equals "FB" exactly, compared case-sensitively.
	/// </summary>
	private bool checkBindAccount(MissionDynamicInfoObject mission)
	{
		return GFManager.Instance.bindStatus == 1 || GFManager.Instance.srcSrc.Equals("FB");
	}

	private bool checkDepositCash(MissionDynamicInfoObject mission)
	{
		return mission.count >= settings[mission.taskID].maxCount;
	}

	private bool checkHaveRankVillager(MissionDynamicInfoObject mission)
	{
		foreach (People person in dbManager.tribeInfo.people)
		{
			if (equalVillagerRank(mission, person.rank))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// The rank is taken as maxCount minus one, so maxCount 1 means rank value 0. The match is
	/// exact, so a villager of a higher rank does not satisfy it.
	/// </summary>
	private bool equalVillagerRank(MissionDynamicInfoObject mission, People.Rank villagerRank)
	{
		People.Rank rank = (People.Rank)(settings[mission.taskID].maxCount - 1);
		return villagerRank == rank;
	}

	private bool checkHaveStaminaVillager(MissionDynamicInfoObject mission)
	{
		foreach (People person in dbManager.tribeInfo.people)
		{
			if (equalVillagerStamina(mission, person.maxStamina))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Exact equality: a villager with more stamina than maxCount does not count.
	/// </summary>
	private bool equalVillagerStamina(MissionDynamicInfoObject mission, int villagerStamina)
	{
		return villagerStamina == settings[mission.taskID].maxCount;
	}

	private bool checkHaveProfessionVillager(MissionDynamicInfoObject mission)
	{
		foreach (People person in dbManager.tribeInfo.people)
		{
			if (equalVillagerProfession(mission, person.profession))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// The profession's numeric value must equal maxCount exactly.
	/// </summary>
	private bool equalVillagerProfession(MissionDynamicInfoObject mission, People.Profession villagerProfession)
	{
		return (int)villagerProfession == settings[mission.taskID].maxCount;
	}

	/// <summary>
	/// The startTime uses the same clock as DatabaseManager.now, which is in milliseconds judging
	/// by millisecondsPerDay. A record whose startTime is 0 passes immediately.
	/// </summary>
	private bool checkNewbieLogin(MissionDynamicInfoObject mission)
	{
		return DatabaseManager.now >= mission.startTime;
	}

	/// <summary>
	/// Ignores maxCount, because that threshold is applied when the count is set in
	/// updateMissionProgress(group, counterAdd).
	/// </summary>
	private bool checkNewbieDiscountPurchase(MissionDynamicInfoObject mission)
	{
		return mission.count >= 1;
	}

	private bool checkNewbieDinoSoulExp(MissionDynamicInfoObject mission)
	{
		return mission.count >= settings[mission.taskID].maxCount;
	}

	public bool isTutorialFinished()
	{
		return getTutorialStage() == tutorialEnded;
	}

	/// <summary>
	/// Every record with a task ID above 500 must be finished. That includes IDs of 1000 and above,
	/// and excludes task 500 itself. An empty list returns true.
	/// </summary>
	public bool isAllMissionTutorialFinished()
	{
		foreach (MissionDynamicInfoObject mission in missions)
		{
			if (mission.taskID > 500 && !mission.finished)
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// A task ID with no record is reported as finished.
	/// </summary>
	public bool isMissionTutorialFinished(int taskID)
	{
		MissionDynamicInfoObject missionDynamicInfoObject = missions.Find((MissionDynamicInfoObject x) => x.taskID == taskID);
		if (missionDynamicInfoObject != null)
		{
			return missionDynamicInfoObject.finished;
		}
		return true;
	}

	/// <summary>
	/// True when the runtime has a mission tutor whose state machine is currently running a
	/// mission.
	/// </summary>
	public bool isAnyMissionTutorialExecuting()
	{
		MissionTutorialTutor missionTutorialTutor = SLGgameManager.getRuntime().missionTutorialTutor;
		if (missionTutorialTutor != null && missionTutorialTutor.missionFSM.currentMission != null)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Requires at least one record in the group, and all of them finished. No records at all
	/// yields false.
	/// </summary>
	public bool isHOCconstructionCompleted()
	{
		MissionDynamicInfoObject[] array = missions.FindAll((MissionDynamicInfoObject x) => x.groupID == (int)MissionGroup.HOCconstruction).ToArray();
		foreach (MissionDynamicInfoObject missionDynamicInfoObject in array)
		{
			if (!missionDynamicInfoObject.finished)
			{
				return false;
			}
		}
		return array.Length > 0;
	}

	/// <summary>
	/// The tutorial group holds one record whose taskID is the current step. The result is
	/// tutorialEnded when that record is absent or sits finished at 1033. Otherwise it is the
	/// step's task ID, whether or not that step is finished.
	/// </summary>
	public int getTutorialStage()
	{
		MissionDynamicInfoObject missionDynamicInfoObject = findSequentialMissionByGroup(MissionGroup.tutorial);
		if (missionDynamicInfoObject == null || (missionDynamicInfoObject.taskID == 1033 && missionDynamicInfoObject.finished))
		{
			return tutorialEnded;
		}
		return missionDynamicInfoObject.taskID;
	}

	/// <summary>
	/// Advances the tutorial record in place, one task ID per call, stopping at 1033. Its count and
	/// finished flag are not reset. Because later settings lookups use the new ID, settings needs
	/// an entry for every step up to 1033.
	/// </summary>
	public void upgradeTutorialProgress()
	{
		MissionDynamicInfoObject missionDynamicInfoObject = findSequentialMissionByGroup(MissionGroup.tutorial);
		if (missionDynamicInfoObject != null && missionDynamicInfoObject.taskID < 1033)
		{
			missionDynamicInfoObject.taskID++;
		}
	}

	/// <summary>
	/// For every group-type-1 setting, the first record with that task ID has its count and
	/// finished flag cleared. A fresh zeroed record is appended if none exists. Nothing is
	/// re-sorted or recomputed here, so new records sit at the end until the next
	/// updateMissionProgress.
	/// </summary>
	public void resetDailyMission()
	{
		foreach (KeyValuePair<int, MissionStaticInfoObject> setting in settings)
		{
			if (setting.Value.groupType != 1)
			{
				continue;
			}
			MissionDynamicInfoObject missionDynamicInfoObject = missions.Find((MissionDynamicInfoObject x) => x.taskID == setting.Value.taskID);
			if (missionDynamicInfoObject != null)
			{
				missionDynamicInfoObject.count = 0;
				missionDynamicInfoObject.finished = false;
			}
			else
			{
				// New records start with count 0, not finished, and zero for the three time
				// values.
				missionDynamicInfoObject = new MissionDynamicInfoObject(setting.Value.taskID, setting.Value.groupID, 0, false, 0L, 0L, 0L);
				missions.Add(missionDynamicInfoObject);
			}
		}
	}

	public bool isDailyMission(MissionDynamicInfoObject mission)
	{
		return settings[mission.taskID].groupType == 1;
	}

	public bool isOrdinaryMission(MissionDynamicInfoObject mission)
	{
		return settings[mission.taskID].groupType == 2;
	}

	public bool isAchievementMission(MissionDynamicInfoObject mission)
	{
		return settings[mission.taskID].groupType == 3;
	}

	/// <summary>
	/// Integer division makes any groupType from 100 to 199 count as newbie. For example, 101 gives
	/// 1, while 99 and 200 do not.
	/// </summary>
	public bool isNewbieMission(MissionDynamicInfoObject mission)
	{
		return settings[mission.taskID].groupType / 100 == 1;
	}

	public bool hasNewbieMission()
	{
		MissionDynamicInfoObject missionDynamicInfoObject = missions.Find((MissionDynamicInfoObject x) => isNewbieMission(x));
		return missionDynamicInfoObject != null;
	}

	/// <summary>
	/// Zero-based day of the newbie period. For example, 2.5 days after the start the result is 2.
	/// Integer division truncates toward zero, so a time up to a day before the start also reads as
	/// day 0. A missing reference record or a non-positive start returns -1.
	/// </summary>
	public int getNewbieMissionCurrentDay()
	{
		long newbieMissionStartTime = this.newbieMissionStartTime;
		if (newbieMissionStartTime <= 0)
		{
			return -1;
		}
		return (int)((DatabaseManager.now - newbieMissionStartTime) / DatabaseManager.millisecondsPerDay);
	}

	/// <summary>
	/// Start of the newbie period, taken from the reference task's record, or -1 when that record
	/// is absent.
	/// </summary>
	public long newbieMissionStartTime
	{
		get
		{
			MissionDynamicInfoObject missionDynamicInfoObject = missions.Find((MissionDynamicInfoObject x) => x.taskID == newbieMissionTimeRef);
			if (missionDynamicInfoObject == null)
			{
				return -1L;
			}
			return missionDynamicInfoObject.startTime;
		}
	}

	/// <summary>
	/// Finish deadline from the same reference record, or -1 when it is absent.
	/// </summary>
	public long newbieMissionFinishEndTime
	{
		get
		{
			MissionDynamicInfoObject missionDynamicInfoObject = missions.Find((MissionDynamicInfoObject x) => x.taskID == newbieMissionTimeRef);
			if (missionDynamicInfoObject == null)
			{
				return -1L;
			}
			return missionDynamicInfoObject.finishEndTime;
		}
	}

	/// <summary>
	/// Reward-claim deadline from the same reference record, or -1 when it is absent.
	/// </summary>
	public long newbieMissionRewardEndTime
	{
		get
		{
			MissionDynamicInfoObject missionDynamicInfoObject = missions.Find((MissionDynamicInfoObject x) => x.taskID == newbieMissionTimeRef);
			if (missionDynamicInfoObject == null)
			{
				return -1L;
			}
			return missionDynamicInfoObject.rewardEndTime;
		}
	}
}
