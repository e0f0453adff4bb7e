/*
 * Queues a share request with no payload, waits until it completes, and passes the reply's success
 * flag to the caller. execute copies that flag and touches no other state.
 */
using System;
using System.Collections;

[APItype.InformServerWithACK]
public static class DBshareFBExt {
	public static IEnumerator shareFB(this DatabaseManager dbm, Action<bool> isSuccessed) {
		DBCshareFB shareFB = new DBCshareFB(dbm);
		dbm.commandQueue.push(shareFB);
		while (shareFB.executing != DBCommandBase.Status.completed) {
			yield return null;
		}
		isSuccessed(shareFB.isSuccess);
	}
}

public class DBCshareFB : DBCommandBase {

	public bool isSuccess;

	public DBCshareFB(DatabaseManager dbm) : base(dbm) {
		priority = 100;
		targetAPI = "FriendAction/shareFB";
		apiDebugCode = "SRFB";
	}

	override public IEnumerator execute() {
		executing = Status.executing;
		yield return dbm.StartCoroutine(send());
		isSuccess = result.isSuccess;
		executing = Status.completed;
	}
}
