/*
 * Offers the evolution-item tutorial once tribal level reaches the threshold, targeting the first
 * zoo whose dino has an evolution ID and is not discovering.
 */
using UnityEngine;

public class EvoItemMakeingTutor : MissionState
{
	public EvoItemMakeingTutor(MissionTutorialTutor executor, int taskId) : base(executor, taskId)
	{
		this.tutorProcess = executor.evoItemMakeingTutor (this);
	}

	public Zoo targetZoo { get; private set; }

	public override bool isExecutable
	{
		get
		{
			// An open dialog blocks the tutorial unless it is the dino leveling dialog.
			if (this.isUIDialogShowing && !this.isDinoLevelingDialogShowing)
			{
				return false;
			}

			if (this.dbManager.tribeInfo.tribalLevel >= this.condition)
			{
				foreach (Zoo zoo in this.executor.tribalManager.zooManager.zoos)
				{
					if (zoo.dino != null && zoo.dino.evoID > 0
					    && zoo.dino.discoverId < 0)
					{
						this.targetZoo = zoo;
						return true;
					}
				}
			}

			this.targetZoo = null;

			return false;
		}
	}
}
