/*
 * Serves three task IDs with one state class, choosing each ID's executor coroutine in the
 * constructor. isExecutable uses the same threshold for tribal level and for dino level. It also
 * needs room for another dino, and it targets the first zoo whose dino meets that level and is not
 * discovering.
 */
using UnityEngine;

public class SoulEquipTutor : MissionState
{
	public SoulEquipTutor(MissionTutorialTutor executor, int taskId) : base(executor, taskId)
	{
		// Task IDs other than 509–511 leave tutorProcess null.
		if (taskId == 509) 
		{
			this.tutorProcess = executor.dinoFGTutor ();
		} 
		else if (taskId == 510) 
		{
			this.tutorProcess = executor.dinoFGTradeTutor (this);
		} 
		else if (taskId == 511) 
		{
			this.tutorProcess = executor.soulEquipTutor (this);
		}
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

			Zoo[] zoos = this.executor.tribalManager.zooManager.zoos.FindAll (
				x => x.dino != null).ToArray ();

			if (this.dbManager.tribeInfo.tribalLevel >= this.condition && zoos.Length > 0 &&
				this.dbManager.tribeInfo.dinos.Count < this.dbManager.tribeInfo.dinoLimit)
			{
				foreach (Zoo zoo in zoos)
				{
					// Here the threshold is compared with the dino's level, not the tribe's.
					if (zoo.dino.level >= this.condition && zoo.dino.discoverId < 0)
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
