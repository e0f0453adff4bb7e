/*
 * Refreshes the seven-day tasks in a MissionCenter: the extension queues the command and waits,
 * and execute replaces the matching missions with the server's list. It mirrors DBCreadTasks,
 * which keeps exactly the missions removed here.
 */
using UnityEngine;
using LitJson;

public static class DBCread7DayTasksExt
{
	public static System.Collections.IEnumerator read7DayTasks(this DatabaseManager dbm, MissionCenter missionCenter)
	{
		DBCread7DayTasks read7DayTasks = new DBCread7DayTasks( dbm,missionCenter );
		dbm.commandQueue.push( read7DayTasks );
		while (read7DayTasks.executing != DBCommandBase.Status.completed)
		{
			yield return null;
		}
	}
};

public class DBCread7DayTasks : DBCommandBase
{
	private MissionCenter missionCenter;

	public DBCread7DayTasks( DatabaseManager dbm ,MissionCenter missionCenter) : base( dbm )
	{
		priority = 100;
		targetAPI = "MessageAction/read7DayTasks";
		apiDebugCode = "MRD7DT";
		this.missionCenter = missionCenter;
	}

	public override System.Collections.IEnumerator execute()
	{
		executing = Status.executing;

		yield return dbm.StartCoroutine( send() );
		if (result.isSuccess && result.data.Contains("tasks"))
		{
			for( int i=0 ; i<missionCenter.missions.Count ; i++ )
			{
				// Newbie missions and taskID 3999 are dropped; stepping i back after RemoveAt
				// rechecks the element that slid into index i, so [A newbie, B, C 3999] leaves
				// [B].
				if(missionCenter.isNewbieMission(missionCenter.missions[i]) || missionCenter.missions[i].taskID == 3999)
				{
					missionCenter.missions.RemoveAt(i);
					i --;
				}
			}
			for( int i=0 ; i<result.data["tasks"].Count ; i++ )
				missionCenter.missions.Add(new MissionDynamicInfoObject(result.data["tasks"][i]));
		}

		executing = Status.completed;
	}
}
