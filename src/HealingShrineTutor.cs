/*
 * Offers the healing shrine tutorial when no window is open, the camera is stopped, tribal level
 * is met, and some person has no stamina left.
 */
using UnityEngine;

public class HealingShrineTutor : MissionState
{
	public HealingShrineTutor(MissionTutorialTutor executor, int taskId) : base(executor, taskId)
	{		
		this.tutorProcess = executor.healingShrineTutor (this);
	}

	public override bool isExecutable
	{
		get
		{
			if (WindowManager.getRuntime ().isShowing ())
			{
				return false;
			}

			if (!CameraControl.getRuntime ().isStop ())
			{
				return false;
			}

			if (this.dbManager.tribeInfo.tribalLevel < this.condition)
			{
				return false;
			}			

			// Matches a person with stamina at or below zero who is not already being healed.
			return this.dbManager.tribeInfo.people.Find (
				x => x.stamina <= 0 && !this.dbManager.tribeInfo.isHealingSomeone(x.id)) != null;
		}
	}
}
