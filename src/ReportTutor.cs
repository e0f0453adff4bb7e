/*
 * Offers the report tutorial when no dialog is open and at least one attacker raid log exists. It
 * does not check tribal level.
 */
using UnityEngine;

public class ReportTutor : MissionState
{

	public ReportTutor(MissionTutorialTutor executor, int taskId) : base(executor, taskId)
	{
		this.tutorProcess = executor.reportTutor ();
	}

	public override bool isExecutable
	{
		get
		{
			if (this.isUIDialogShowing)
			{
				return false;
			}
			else if (this.dbManager.pvpAttackerRaidLogs.Count > 0)
			{
				return true;
			}

			return false;
		}
	}
}
