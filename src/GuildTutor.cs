/*
 * Offers the guild tutorial whenever no dialog is open and tribal level has reached the task's
 * threshold.
 */
using UnityEngine;

public class GuildTutor : MissionState
{

	public GuildTutor(MissionTutorialTutor executor, int taskId) : base(executor, taskId)
	{
		this.tutorProcess = executor.guildTutor ();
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
