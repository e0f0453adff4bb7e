/*
 * Offers the ranking tutorial when no dialog is open, tribal level is met, and at least one
 * attacker or defender rank log exists.
 */
using UnityEngine;

public class RankingTutor : MissionState
{
	public RankingTutor(MissionTutorialTutor executor, int taskId) : base(executor, taskId)
	{
		this.tutorProcess = executor.rankingTutor ();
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
				if (this.dbManager.pvpAttackerRankLogs.Count > 0 || this.dbManager.pvpDefenderRankLogs.Count > 0)
				{
					return true;
				}
			}

			return false;
		}
	}
}
