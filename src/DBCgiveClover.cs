/*
 * Sends the given friend ids as a JSON array and waits until the queued command completes. No
 * reply data is read and nothing is returned to the caller.
 */
using System.Collections;

[APItype.InformServerWithACK]
public static class DBCgiveCloverExt {
	public static IEnumerator giveClover(this DatabaseManager dbm, long[] friendIDs) {
		DBCgiveClover giveClover = new DBCgiveClover(dbm, friendIDs);
		dbm.commandQueue.push(giveClover);
		while (giveClover.executing != DBCommandBase.Status.completed) {
			yield return null;
		}
	}
}


public class DBCgiveClover : DBCommandBase
{

	public DBCgiveClover (DatabaseManager dbm, long[] friendIDs) : base (dbm)
	{
		priority = 100;
		targetAPI = "FriendAction/giveClover";
		apiDebugCode = "FGCL";
		data["friendIds"] = new LitJson.JsonData();
		// Ids keep their input order; an empty input gives a JsonData with nothing added.
		for(int i = 0; i < friendIDs.Length; i++){
			data["friendIds"].Add(friendIDs[i]);
		}
	}
}
