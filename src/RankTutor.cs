/*
 * Offers the rank tutorial whenever no dialog is open and tribal level has reached the task's
 * threshold.
 */
using UnityEngine;

public class RankTutor : MissionState
{
	public RankTutor(MissionTutorialTutor executor, int taskId) : base(executor, taskId)
	{
		this.tutorProcess = executor.rankTutor ();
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
