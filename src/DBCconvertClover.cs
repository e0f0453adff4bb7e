/*
 * Sends one or more message ids as a JSON array together with a returnClover flag, then waits
 * until the queued command completes. The single-id overload, marked Obsolete, wraps its id in a
 * one-element array and takes the same path. Neither overload reads the reply or reports a result.
 */
using System;
using System.Collections;

[APItype.InformServerWithACK]
public static class DBCconvertCloverExt {
    [Obsolete]
	public static IEnumerator convertClover(this DatabaseManager dbm, int messageID, bool returnClover) {
		// For example, id 42 becomes { 42 } and is sent as messageIds [42].
		int[] messageIDs = new int[]{messageID};
		DBCconvertClover convertClover = new DBCconvertClover(dbm, messageIDs, returnClover);
		dbm.commandQueue.push(convertClover);
		while (convertClover.executing != DBCommandBase.Status.completed) {
			yield return null;
		}
	}

	public static IEnumerator convertClover(this DatabaseManager dbm, int[] messageIDs, bool returnClover) {
		DBCconvertClover convertClover = new DBCconvertClover(dbm, messageIDs, returnClover);
		dbm.commandQueue.push(convertClover);
		while (convertClover.executing != DBCommandBase.Status.completed) {
			yield return null;
		}
	}
}


public class DBCconvertClover : DBCommandBase
{

	public DBCconvertClover (DatabaseManager dbm, int[] messageIDs, bool returnClover) : base (dbm)
	{
		priority = 100;
		targetAPI = "FriendAction/convertClover";
		apiDebugCode = "FCCL";
		data["messageIds"] = new LitJson.JsonData();
		for(int i = 0; i < messageIDs.Length; i++){
			data["messageIds"].Add(messageIDs[i]);
		}
		// returnClover is sent as a plain boolean field next to the array.
		data["returnClover"] = returnClover;
	}
}
