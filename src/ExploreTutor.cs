/*
 * Offers the explore tutorial once tribal level reaches the threshold, targeting the first zoo
 * whose dino is level 10 or higher and not discovering.
 */
using UnityEngine;

public class ExploreTutor : MissionState
{
	public ExploreTutor(MissionTutorialTutor executor, int taskId) : base(executor, taskId)
	{
		this.tutorProcess = executor.exploreTutor (this);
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

			else if (this.dbManager.tribeInfo.tribalLevel >= this.condition)
			{
				foreach (Zoo zoo in this.executor.tribalManager.zooManager.zoos)
				{
					if (zoo.dino != null && zoo.dino.level >= 10 && zoo.dino.discoverId < 0)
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
