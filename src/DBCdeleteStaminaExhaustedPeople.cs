/*
 * Queues deletion of the given people and resumes one frame later without waiting for the server
 * reply.
 */
using UnityEngine;
using LitJson;

[APItype.InformServerWithoutACK]
public static class DBCdeleteStaminaExhaustedPeopleExt
{
	public static System.Collections.IEnumerator deleteStaminaExhaustedPeople(this DatabaseManager dbm,int[] peopleIds)
	{
		DBCdeleteStaminaExhaustedPeople deleteStaminaExhaustedPeople = new DBCdeleteStaminaExhaustedPeople(dbm, peopleIds);
		dbm.commandQueue.push(deleteStaminaExhaustedPeople);
		yield return null;
	}
};

public class DBCdeleteStaminaExhaustedPeople : DBCommandBase {
	public DBCdeleteStaminaExhaustedPeople(DatabaseManager dbm, int[] peopleIds) : base(dbm) {
		priority = 100;
		targetAPI = "PeopleAction/deleteStaminaExhaustedPeople";
		apiDebugCode = "DSEP";
		
		JsonData jo = new JsonData ();
		// Fixing the type as Array keeps peopleIds a JSON array even when the input is empty and
		// no element is added; for example [3, 8] gives "peopleIds": [3, 8].
		jo.SetJsonType (JsonType.Array);
		for (int i = 0; i < peopleIds.Length; i++) {
			jo.Add(peopleIds [i]);
		}
		data ["peopleIds"] = jo;
	}
}
