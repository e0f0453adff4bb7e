/*
 * Closes a teaching task at most once per mission object. The extension looks the task up in the
 * mission center and queues the close command only if that mission is not yet finished, then polls
 * the command's status until its execute coroutine marks it completed.
 */
using LitJson;
using System.Collections;
using System.Collections.Generic;


[APItype.RequestingData]
public static class DBCcloseTeachingTaskExt {
	public static IEnumerator closeTeachingTask (this DatabaseManager dbm , int taskID) {
		var mission = dbm.missionCenter.missions.Find (x => x.taskID == taskID);
		var closeTasks = new DBCcloseTeachingTask (dbm , taskID);
		if (!mission.finished) {
			dbm.commandQueue.push (closeTasks);
			// Marked finished right after queuing and before the server replies, so a second call
			// while the request is pending takes the else branch and logs instead of sending
			// again.
			mission.finished = true;
			while (closeTasks.executing != DBCommandBase.Status.completed) {
				yield return null;
			}
		} else {
			UnityEngine.Debug.Log ("Double Execute Mission!!!!!!!!!!!!!!!!!!");
		}
		yield return null;
	}	
}

public class DBCcloseTeachingTask : DBCommandBase {
	public DBCcloseTeachingTask (DatabaseManager dbm , int taskID) : base (dbm) {
		priority = Priority.materialChange;
		targetAPI = "MessageAction/closeTeachingTask";
		apiDebugCode = "MCTT";
		data ["taskId"] = taskID;
	}

	public override IEnumerator execute () {
		executing = Status.executing;
		yield return dbm.StartCoroutine (send ());
		executing = Status.completed;
	}
}
