/*
 * Offers the raid tutorial whenever no dialog is open and tribal level has reached the task's
 * threshold.
 */
using UnityEngine;

public class RaidTutor : MissionState
{
	public RaidTutor(MissionTutorialTutor executor, int taskId) : base(executor, taskId)
	{
		this.tutorProcess = executor.raidTutor ();
	}

	public override bool isExecutable
	{
		get
		{		
			if (this.isUIDialogShowing)
			{
				return false;
			}

			else if (this.dbManager.tribeInfo.tribalLevel >= this.condition)
			{
				return true;
			}

			return false;
		}
	}

}
