/*
 * Sends an opponent member id and a dino id to the server and, on success, only logs the raw
 * reply; no DatabaseManager state changes. The extension waits for completion and returns nothing
 * to the caller.
 */
using UnityEngine;
using System.Collections;

[APItype.RequestingData]
public static class DBCshowPvpInfoExt {
	public static IEnumerator showPvpInfo(this DatabaseManager dbm, long opponentID, int dinoID) {
		DBCshowPvpInfo showPvpInfo = new DBCshowPvpInfo(dbm, opponentID, dinoID);
		dbm.commandQueue.push(showPvpInfo);
		while (showPvpInfo.executing != DBCommandBase.Status.completed) {
			yield return null;
		}
	}
}
public class DBCshowPvpInfo : DBCommandBase {

	public DBCshowPvpInfo(DatabaseManager dbm, long opponentID, int dinoID) : base(dbm) {
		priority = Priority.High;
		targetAPI = "PvpAction/showPvpInfo";
		apiDebugCode = "PSPI";

		data["memberId"] = opponentID;
		data["dinoId"] = dinoID;
	}

	public override IEnumerator execute() {
		executing = Status.executing;
		yield return dbm.StartCoroutine(send());

		if (result.isSuccess) {
			Debug.Log(result.raw);
		}
		executing = Status.completed;
	}
}
