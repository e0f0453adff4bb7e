/*
 * Holds one mission's progress record, built either from explicit values or from a JSON object.
 * getSortValue turns it into an ordering key.
 */
using System;
using UnityEngine;
using LitJson;

[System.Serializable]
public class MissionDynamicInfoObject
{

	public int taskID;
	public int groupID;

	public int count;
	public bool finished;

	public long startTime;
	public long finishEndTime;
	public long rewardEndTime;

	public MissionDynamicInfoObject()
	{

	}

	public MissionDynamicInfoObject (int taskID, int groupID, int count, bool finished,
		long startTime, long finishEndTime, long rewardEndTime)
	{
		init (taskID, groupID, count, finished, startTime, finishEndTime, rewardEndTime);
	}

	public MissionDynamicInfoObject (JsonData json)
	{
		// Missing JSON fields default to -1, or to false for finished.
		init (
			JsonToValue.Int      (json, "taskId", -1),
			JsonToValue.Int      (json, "groupId", -1),
			JsonToValue.Int      (json, "number", -1),
			JsonToValue.Bool     (json, "finished", false),
			JsonToValue.Long     (json, "receiveStartTime", -1),
			JsonToValue.Long     (json, "taskEndTime", -1),
			JsonToValue.Long     (json, "receiveEndTime", -1)
		);
	}

	void init (int taskID, int groupID, int count, bool finished,
		long startTime, long finishEndTime, long rewardEndTime)
	{
		this.taskID = taskID;
		this.groupID = groupID;

		this.count = count;
		this.finished = finished;

		this.startTime = startTime;
		this.finishEndTime = finishEndTime;
		this.rewardEndTime = rewardEndTime;
	}
		
	public int getSortValue(int globalSort){
		// Example: taskID 517 with globalSort 3 gives 30517. If the mission is finished, it gives
		// 30517 − 100000000 = −99969483, so finished missions sort below unfinished ones.
		return taskID + globalSort*10000 + (finished ? -100000000 : 0);
	}
}
