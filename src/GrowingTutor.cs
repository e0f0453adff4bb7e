/*
 * Offers the growing tutorial when the backpack holds an item in the 501–535 type range and some
 * zoo dino can still raise its level cap. It prefers a zoo whose dino's required item is in stock.
 */
using UnityEngine;
using System.Collections.Generic;

public class GrowingTutor : MissionState
{
	public GrowingTutor(MissionTutorialTutor executor, int taskId) : base(executor, taskId)
	{
		this.tutorProcess = executor.growingTutor (this);
	}

	public Zoo targetZoo { get; private set; }

	public override bool isExecutable
	{
		get
		{
			if (this.isUIDialogShowing && !this.isDinoLevelingDialogShowing)
			{
				return false;
			}

			ItemInfoObject item = this.dbManager.tribeInfo.backpack.Find (
				x => x.type >= 501 && x.type <= 535);

			if (item == null)
			{
				return false;
			}

			List<Zoo> zoosWithDino = this.executor.tribalManager.zooManager.zoos.FindAll (
				x => x.dino != null);

			if (zoosWithDino.Count == 0)
			{
				return false;
			}

			if (this.dbManager.tribeInfo.tribalLevel >= this.condition)
			{
				List<Zoo> avaliableZoos = new List<Zoo>();
				// A candidate must pass the filter, have curLevelCap below maxLevel, and have a
				// static ID under 996.
				DinoFilter newFilter = new DinoFilter (DinoFilterType.undiscoverying, DinoFilterType.unequipped, DinoFilterType.notInHOC);

				foreach (Zoo zoo in zoosWithDino)
				{
					if (newFilter.test(zoo.dino.dynamicData) && zoo.dino.curLevelCap < zoo.dino.maxLevel && zoo.dino.staticDataID < 996)
					{
						avaliableZoos.Add (zoo);
					}
				}

				if (avaliableZoos.Count == 0)
				{
					return false;
				}

				foreach (Zoo zoo in avaliableZoos)
				{
					DinoStaticInfoObject soData = this.dbManager.dinoSettings [zoo.dino.staticDataID];
					// Example: with dinoZooType 3 and curLevelCap 20, the ID is 500 + 20 + 2 =
					// 522.
					int requiredItemID = 500 + (soData.dinoZooType - 1) * 10 + zoo.dino.curLevelCap/10;
				
					ItemInfoObject requiredItem = this.dbManager.tribeInfo.backpack.Find (
						_ => _.type == requiredItemID);
					
					if (requiredItem != null && requiredItem.amount > 0)
					{
						this.targetZoo = zoo;
						return true;
					}
				}

				// Reached when no candidate's item is in stock. The tutorial still reports
				// executable.
				if (this.targetZoo == null)
				{
					this.targetZoo = avaliableZoos [0];
				}
				return true;
			}

			this.targetZoo = null;

			return false;
		}
	}
}
