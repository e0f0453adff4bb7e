/*
 * Refreshes the regular task list in a MissionCenter: the extension queues the command and waits,
 * and on success, if the reply has tasks, execute removes every mission that is neither a newbie
 * mission nor taskID 3999 and appends the server's tasks.
 */
using UnityEngine;
using LitJson;

[APItype.RequestingData]
public static class DBCreadTasksExt
{
	public static System.Collections.IEnumerator readTasks(this DatabaseManager dbm,MissionCenter missionCenter)
	{
		DBCreadTasks readTasks = new DBCreadTasks(dbm,missionCenter);
		dbm.commandQueue.push(readTasks);
		while( readTasks.executing != DBCommandBase.Status.completed ) {
			yield return null;
		}
	}
};

public class DBCreadTasks : DBCommandBase {
	private MissionCenter missionCenter;
	
	public DBCreadTasks(DatabaseManager dbm,MissionCenter missionCenter) : base(dbm) {
		priority = 100;
		targetAPI = "MessageAction/readTasks";
		apiDebugCode = "MRDT";
		
		this.missionCenter = missionCenter;
	}
	
	public override System.Collections.IEnumerator execute()
	{
		executing = Status.executing;
		yield return dbm.StartCoroutine(  this.send() );

		if (this.result.isSuccess && result.data.Contains("tasks"))
		{
			// Decrementing i after RemoveAt revisits the shifted element, so [A newbie, B, C 3999]
			// becomes [A, C] before the append.
			for( int i=0 ; i<missionCenter.missions.Count ; i++ )
				if(!missionCenter.isNewbieMission(missionCenter.missions[i]) && missionCenter.missions[i].taskID != 3999)
				{
					missionCenter.missions.RemoveAt(i);
					i --;
				}
			for( int i=0 ; i<this.result.data["tasks"].Count ; i++ )
				missionCenter.missions.Add(new MissionDynamicInfoObject(result.data["tasks"][i]));
		}

		executing = Status.completed;
	}
};
