/*
 * Queues deletion of several messages and returns after one frame, leaving the server reply
 * unchecked.
 */
using UnityEngine;
using LitJson;

[APItype.InformServerWithoutACK]
public static class DBCdelMessageExt
{
	public static System.Collections.IEnumerator delMessage(this DatabaseManager dbm, int[] messageIDs)
	{
		DBCdelMessage delMessage = new DBCdelMessage(dbm,messageIDs);
		dbm.commandQueue.push(delMessage);
		yield return null;
	}
};

public class DBCdelMessage : DBCommandBase {
	public DBCdelMessage(DatabaseManager dbm,int[] messageIDs) : base(dbm) {
		priority = 100;
		targetAPI = "MessageAction/delMessage";
		apiDebugCode = "MDTM";
		
		data["delId"] = new JsonData();
		// Each id becomes one element of the delId array, in input order; an empty messageIDs adds
		// nothing to the new JsonData.
		for(int i=0;i<messageIDs.Length;i++)
		{
			data["delId"].Add(messageIDs[i]);
		}
	}
}
