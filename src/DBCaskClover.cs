/*
 * Builds a request whose friendIds field is a JSON array of the given ids, queues it and returns
 * after one frame without waiting. The entry point is marked Obsolete.
 */
using System;
using System.Collections;

[APItype.InformServerWithoutACK]
public static class DBCaskCloverExt {
    [Obsolete]
	public static IEnumerator askClover(this DatabaseManager dbm, long[] friendIDs) {
		DBCaskClover askClover = new DBCaskClover(dbm, friendIDs);
		dbm.commandQueue.push(askClover);
		yield return null;
	}
}


public class DBCaskClover : DBCommandBase
{

	public DBCaskClover (DatabaseManager dbm, long[] friendIDs) : base (dbm)
	{
		priority = 100;
		targetAPI = "FriendAction/askClover";
		apiDebugCode = "FACL";
		data["friendIds"] = new LitJson.JsonData();
		// Ids are appended in input order; for example, {5, 9} is sent as [5, 9].
		for(int i = 0; i < friendIDs.Length; i++){
			data["friendIds"].Add(friendIDs[i]);
		}
	}
}
