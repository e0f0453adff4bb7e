/*
 * Gives the behaviour-tree code one place to reach the PvP match. The static methods read the
 * dinosaur, houses and soldiers from the PVPGameManager runtime and its create managers. The
 * instance methods carry out the agent interface by casting Bt actors and senders to PVPActor and
 * delegating to them. getAttackTargetToHouse uses the frame and a seed to choose whether a house
 * attacks the dinosaur, any soldier, or a soldier type weighted by the house's pick-up data. The
 * random methods draw from the match's own random source.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PVPEnvironment : BtConst.IAgent
{

	public static float getDinoHp()
	{
		return PVPGameManager.getRuntime().pvpDinoCreateManager.pvpDino.hp;
	}

	public static PVPActor getDino()
	{
		return PVPGameManager.getRuntime().pvpDinoCreateManager.pvpDino;
	}

	public static List<PVPActor> getAllHouseWithoutTotem()
	{
		return PVPGameManager.getRuntime().pvpHouseCreateManger.getAllHouseWithoutTotem();
	}

	public static List<PVPActor> getAllHouses()
	{
		return PVPGameManager.getRuntime().pvpHouseCreateManger.getAllHouses();
	}

	public static PVPActor getFirstHouse()
	{
		return PVPGameManager.getRuntime().pvpHouseCreateManger.getFirstHouse();
	}

	public static PVPActor getSecondHouse()
	{
		return PVPGameManager.getRuntime().pvpHouseCreateManger.getSecondHouse();
	}

	public static PVPActor getNextHouse()
	{
		return PVPGameManager.getRuntime().pvpHouseCreateManger.getNextHouse();
	}

	public static List<PVPActor> getFightingHouse()
	{
		return PVPGameManager.getRuntime().pvpHouseCreateManger.getFightingHouse();
	}

	public static PVPActor getPreviousHouse(PVPActor actor)
	{
		return PVPGameManager.getRuntime().pvpHouseCreateManger.getPreviousHouse(actor);
	}

	public static int getmaxHouseNumber()
	{
		return PVPGameManager.getRuntime().pvpHouseCreateManger.maxHouseNumber;
	}

	public static int getSoldierCount()
	{
		return PVPGameManager.getRuntime().pvpSoldierCreateManager.getSoldierCount();
	}

	public static List<PVPActor> getAllSoldier()
	{
		return PVPGameManager.getRuntime().pvpSoldierCreateManager.getAllSoldier();
	}

	public static List<PVPActor> getMeleeSoldiers()
	{
		return PVPGameManager.getRuntime().pvpSoldierCreateManager.getAllSoldiersOfState(Soldier.SoldierState.melee);
	}

	public static List<PVPActor> getLauncherSoldiers()
	{
		return PVPGameManager.getRuntime().pvpSoldierCreateManager.getAllSoldiersOfState(Soldier.SoldierState.launcher);
	}

	public static List<PVPActor> getActiveSoldiers()
	{
		return PVPGameManager.getRuntime().pvpSoldierCreateManager.getActiveSoldier();
	}

	public static PVPActor getFirstAttackTargetHouse()
	{
		return PVPGameManager.getRuntime().pvpHouseCreateManger.getFirstAttackTargetHouse();
	}

	public static PVPActor getAttackTargetToHouse(int seed = 1, PVPActor attackHouse = null)
	{
		PVPGameManager pvpGameManager = PVPGameManager.getRuntime();
		PVPSoldierCreateManager pvpSoldierCreateManager = PVPGameManager.getRuntime().pvpSoldierCreateManager;
		PVPActor dino = PVPGameManager.getRuntime().dino;

		int soldierCount = pvpSoldierCreateManager.soldiersList.Count;
		PVPActor actor = null;
		// With no soldiers left, the dinosaur is always the target.
		if (soldierCount == 0)
		{
			actor = dino;
		}
		else
		{
			List<int> randomList = pvpGameManager.randomList;
			seed = seed <= 0 ? 1 : seed;
			// Seeds of 0 or less count as 1. The roll takes the list entry at frame times seed,
			// reduces it mod 100, adds 1 and divides by 100, so an entry of 430 gives (30 + 1) /
			// 100 = 0.31.
			float ratio = (randomList[(pvpGameManager.gamePlayFrame * seed) % randomList.Count] % 100 + 1) / 100F;

			// The first 100 points are the base range; each pick-up weight of the attacking house
			// widens it by weight times 100, so weights 0.2 and 0.3 give 150.
			float totalFriendlyNumber = 100F;

			BtBuff.PickUpData[][] pickUpAbilityInfo = null;
			if (attackHouse != null)
			{
				pickUpAbilityInfo = attackHouse.buffKeeper.getPickUpAbilityInfo();
				for (int i = 0; i < pickUpAbilityInfo[0].Length; i++)
				{
					totalFriendlyNumber += (pickUpAbilityInfo[0][i].weight * 100F);
				}
			}

			int randomFriendlyNumber = (int)(totalFriendlyNumber * ratio);
			// The dinosaur's share drops by one point per soldier beyond the first and stops at
			// 35: 5 soldiers give 46, and 20 soldiers give 35.
			int dinoRange = 50 - (soldierCount - 1);

			dinoRange = dinoRange <= 35 ? 35 : dinoRange;

			// Rolls up to dinoRange hit the dinosaur, and rolls up to 100 hit any soldier. With 5
			// soldiers, a roll of 31 picks the dinosaur and a roll of 60 picks a soldier.
			if (randomFriendlyNumber <= dinoRange)
			{
				actor = dino;
			}
			else if (randomFriendlyNumber > dinoRange && randomFriendlyNumber <= 100)
			{
				// 一般士兵
				actor = pvpSoldierCreateManager.getOneSoldier();
			}
			else if (randomFriendlyNumber > 100)
			{
				// The first weight whose running total reaches the roll decides.
				if (pickUpAbilityInfo != null)
				{
					int rangeIndex = 100;
					// Each weight adds to a running total until it reaches the roll. With weights
					// 0.2 and 0.3, a roll of 120 stops at the first weight because 100 + 20
					// reaches 120, while a roll of 140 goes on to 150 and picks the second target
					// type.
					for (int i = 0; i < pickUpAbilityInfo[0].Length; i++)
					{
						rangeIndex += (int)(pickUpAbilityInfo[0][i].weight * 100f);
						if (rangeIndex >= randomFriendlyNumber)
						{
							actor = pvpSoldierCreateManager.getOneSpecifiedTypeSoldier(pickUpAbilityInfo[0][i].target);
							break;
						}
					}
				}

				// If the loop left actor null, any soldier is taken instead.
				if (actor == null)
				{
					actor = pvpSoldierCreateManager.getOneSoldier();
				}
			}
		}

		return actor;
	}



	public static List<PVPActor> getAttackTargetListToHouse(PVPActor actor, int seed = 1, int numbers = 1)
	{
		List<PVPActor> attackList = new List<PVPActor>();

		for (int i = 0; i < numbers; i++)
		{
			// The seed rises by one per pick so each draw reads another random-list index in the
			// same frame, though the picked actors may still repeat.
			attackList.Add(getAttackTargetToHouse(seed,actor));
			seed++;
		}
		return attackList;
	}

	public static PVPActor getHaveSpecialStateSoldier()
	{
		return PVPGameManager.getRuntime().pvpSoldierCreateManager.getHaveSpecialStateSoldier();
	}

	public static PVPActor getNotSoulLinkSoldier(PVPActor soulLinkMaster)
	{
		try
		{
			// The cast throws when the master is not a Soldier, and the catch turns that into a
			// null result.
			Soldier soldierActor = (Soldier)soulLinkMaster;
			return PVPGameManager.getRuntime().pvpSoldierCreateManager.getNotSoulLinkSoldier(soldierActor);

		}
		catch (System.Exception e)
		{
			return null;
		}
	}

	public static PVPActor getOneHpLowerSoldier()
	{
		return PVPGameManager.getRuntime().pvpSoldierCreateManager.getOneHpLowerSoldier();
	}

	public static PVPActor getOneSoldier()
	{
		return PVPGameManager.getRuntime().pvpSoldierCreateManager.getOneSoldier();
	}

	public static PVPActor getOneRandomSoldier()
	{
		return PVPGameManager.getRuntime().pvpSoldierCreateManager.getOneRandomSoldier();
	}

	public static PVPActor[] getTheSpecifiedTypeSoldiers(enumTarget targetType)
	{
		return PVPGameManager.getRuntime().pvpSoldierCreateManager.getTheSpecifiedTypeSoldiersList(targetType).ToArray();
	}

	public static PVPActor getOneSpecifiedTypeSoldier(enumTarget targetType)
	{
		return PVPGameManager.getRuntime().pvpSoldierCreateManager.getOneSpecifiedTypeSoldier(targetType);
	}

	public static List<PVPActor> getOffenceTarget()
	{
		List<PVPActor> actorList = new List<PVPActor>();

		actorList.AddRange(PVPGameManager.getRuntime().pvpSoldierCreateManager.getActiveSoldier());
		// Offence targets are the active soldiers followed by the dinosaur, which is always last.
		actorList.Add(PVPGameManager.getRuntime().dino);

		return actorList;
	}

	public static List<PVPActor> getDefenceTarget()
	{
		List<PVPActor> actorList = new List<PVPActor>();

		actorList.AddRange(PVPGameManager.getRuntime().pvpHouseCreateManger.getAllHouses());

		return actorList;
	}









	#region static BtEvent.ISender 成員
	public BtEvent.ISender actorToSender(BtBuffKeeper.IActor actor)
	{
		PVPActor pvpActor = actor as PVPActor;
		return pvpActor.actorToSender();
	}
	#endregion

	#region static BtBuffKeeper 成員

	public BtBuffKeeper actorToKeeper(BtBuffKeeper.IActor actor)
	{
		PVPActor pvpActor = actor as PVPActor;
		return pvpActor.actorToKeeper();
	}

	#endregion

	#region static BtBuffKeeper.IActor 成員

	public BtBuffKeeper.IActor senderToActor(BtEvent.ISender sender)
	{
		PVPActor pvpActor = sender as PVPActor;
		return pvpActor.senderToActor();
	}

	#endregion

	#region static BtBuffKeeper 成員

	public BtBuffKeeper senderToKeeper(BtEvent.ISender sender)
	{
		PVPActor pvpActor = sender as PVPActor;
		return pvpActor.senderToKeeper();
	}

	#endregion

	#region ISender 成員

	public void findSenderTargets(enumTarget target, BtBuffKeeper.IActor firstPerson, List<BtEvent.ISender> resultList)
	{
		PVPActor pvpActor = firstPerson as PVPActor;
		pvpActor.findSenderTargetsAddToList(target, resultList);
	}

	#endregion

	#region static BtBuffKeeper 成員

	public void findKeeperTargets(enumTarget target, BtBuffKeeper.IActor firstPerson, List<BtBuffKeeper> resultList)
	{
		PVPActor pvpActor = firstPerson as PVPActor;

		PVPActor[] pvpActors = pvpActor.findSenderTargets(target);
		for (int i = 0; i < pvpActors.Length; i++)
		{
			resultList.Add(pvpActors[i].getBuffKeeper());
		}
	}

	#endregion

	#region static 成員

	public float random(float min, float max)
	{
		// getRandomNumber() divided by 100 sets where the result falls between min and max, worked
		// in decimal. For example, min 2, max 4 and a number of 50 give 3.
		decimal numberRation = Convert.ToDecimal(PVPGameManager.getRuntime().getRandomNumber()) / 100;
		decimal dMix = Convert.ToDecimal(min);
		decimal dMax = Convert.ToDecimal(max);
		return Convert.ToSingle(dMix + (dMax - dMix) * numberRation);
	}

	public int random(int min, int max)
	{
		decimal numberRation = Convert.ToDecimal(PVPGameManager.getRuntime().getRandomNumber()) / 100;
		// Convert.ToInt32 rounds the scaled span to the nearest integer, with halves going to
		// even. Min 0, max 10 and 37 give 3.7, so 4; 25 on the same span gives 2.5, so 2.
		return min + Convert.ToInt32(Convert.ToDecimal(max - min) * numberRation);
	}

	#endregion

	#region static BtAsset.IAgent 成員

	public float getReferenceValue(BtBuffKeeper.IActor actor, enumRefArg refArg)
	{
		float value = 0;

		PVPActor pvpActor = actor as PVPActor;

		// Actors that are null or not a PVPActor give 0.
		if (pvpActor == null)
			return value;

		switch (refArg)
		{
			case enumRefArg.ATK:
				value = pvpActor.getATK();
				break;
			case enumRefArg.HPRatio:
				value = pvpActor.getHPRatio();
				break;
			case enumRefArg.HP:
				value = pvpActor.getHP();
				break;
			case enumRefArg.MaxHP:
				value = pvpActor.getMaxHP();
				break;
			case enumRefArg.Gold:
				value = pvpActor.getProfitCoin();
				break;
			case enumRefArg.Count:
				// Count reports 1 for any actor, SP is always 0, and None leaves the default of 0.
				// Time and APRatio ignore the actor and read match-wide values.
				value = 1;
				break;
			case enumRefArg.Time:
				value = PVPGameManager.getRuntime().playGameTime;
				break;
			case enumRefArg.APRatio:
				value = PVPGameManager.getRuntime().angerPoint;
				break;
			case enumRefArg.SP:
				value = 0;
				break;
			case enumRefArg.None:
				break;
		}

		return value;
	}

	#endregion
}
