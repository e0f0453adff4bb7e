/*
 * Gates three exchange tutorial tasks and picks a zoo and a dino for the executor's coroutine.
 * Tasks two and three wait for the task with the preceding ID. All three need tribal level and
 * coins of twice smallExpDinoProvides. Tasks one and two first try an empty zoo paired with an
 * eligible dino not in a zoo. Otherwise, or for task three, findZooAndDino takes a zoo already
 * holding a suitable dino.
 */
using UnityEngine;

public class ExchangeTutor : MissionState
{
	public const int TASK_ID_1 = 517;
	public const int TASK_ID_2 = 518;
	public const int TASK_ID_3 = 519;

	public ExchangeTutor(MissionTutorialTutor executor, int taskId) : base(executor, taskId)
	{
		if (taskId == TASK_ID_1)
		{
			this.tutorProcess = executor.exchangeTutor01 (this);
		}
		else if (taskId == TASK_ID_2)
		{
			this.tutorProcess = executor.exchangeTutor02 (this);
		}
		else if (taskId == TASK_ID_3)
		{
			this.tutorProcess = executor.exchangeTutor03 (this);
		}
	}

	public DinoDynamicInfoObject targetDino { get; private set; }

	public Zoo targetZoo { get; private set; }

	public override bool isExecutable
	{
		get
		{
			// Only the third task may start while a window is open.
			if (WindowManager.getRuntime ().isShowing () && this.taskId != TASK_ID_3)
			{
				return false;
			}				

			if (this.taskId == TASK_ID_2 || this.taskId == TASK_ID_3) 
			{
				MissionDynamicInfoObject mission = this.dbManager.missionCenter.missions.Find(x => x.taskID == this.taskId - 1);

				if (mission != null && !mission.finished)
				{
					return false;
				}
			}

			if (this.dbManager.tribeInfo.tribalLevel < this.condition)
			{
				return false;
			}


			if(this.dbManager.tribeInfo.coin < this.dbManager.smallExpDinoProvides * 2)
			{
				return false;
			}

			this.targetDino = null;
			this.targetZoo = null;

			if (this.taskId == TASK_ID_1 || this.taskId == TASK_ID_2)
			{
				if (this.taskId == TASK_ID_1)
				{
					// The first task also needs a backpack stack of that item type holding at
					// least 20.
					if (this.dbManager.tribeInfo.backpack.Find (x => x.type == 1996 && x.amount >= 20) == null)
					{
						return false;
					}
				}

				if (this.dbManager.tribeInfo.dinos.Count >= this.dbManager.tribeInfo.dinoLimit)
				{
					return false;
				}

				// First choice: an empty zoo plus a dino with at least 5 stars that is outside any
				// zoo, not discovering, unequipped, not in HOC and not level-locked.
				this.targetZoo = this.executor.tribalManager.zooManager.zoos.Find (
					x => x.dino == null);
	
				if (this.targetZoo != null)
				{
					this.targetDino = this.dbManager.tribeInfo.dinos.Find (
						x => this.dbManager.dinoSettings [x.staticDataID].starLevel >= 5 
						&& x.dinoZooID < 0 
						&& x.discoverId == -1 
						&& x.isEquipped == false
						&& x.isInHOC == false
						&& !x.isLevelLocked ());
				}

				// If either half is missing, the zoo-resident search may replace both fields. If
				// it also finds nothing, the result stays false.
				if (this.targetZoo == null || this.targetDino == null)
				{
					this.findZooAndDino ();
				}	
			}

			else if (this.taskId == TASK_ID_3)
			{
				this.findZooAndDino ();
			}

			return this.targetZoo != null && this.targetDino != null;
		}
	}
		
	/// <summary>
	/// Takes the first zoo whose dino has at least 5 stars, is not discovering and is not
	/// level-locked. When nothing matches, it leaves both fields unchanged.
	/// </summary>
	void findZooAndDino()
	{
		for (int i = 0; i < this.executor.tribalManager.zooManager.zoos.Count; i++)
		{
			if (this.executor.tribalManager.zooManager.zoos [i].dino == null)
			{
				continue;
			}

			DinoDynamicInfoObject dino = this.executor.tribalManager.zooManager.zoos [i].dino.dynamicData;

			if (dino.discoverId == -1 
				&& this.dbManager.dinoSettings [dino.staticDataID].starLevel >= 5
				&& !dino.isLevelLocked())
			{
				this.targetDino = dino;
				this.targetZoo = this.executor.tribalManager.zooManager.zoos [i];
				break;
			}
		}
	}
}
