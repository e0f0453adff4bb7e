/*
 * Queues a link request with no payload, waits until it completes, and passes the reply's success
 * flag to the caller. Only on success does execute tell the social hub to record the link; a
 * failed attempt makes no hub call.
 */
using System;
using System.Collections;

[APItype.InformServerWithACK]
public static class DBClinkFBExt {
	public static IEnumerator linkFB(this DatabaseManager dbm, Action<bool> isSuccessed) {
		DBClinkFB linkFB = new DBClinkFB(dbm);
		dbm.commandQueue.push(linkFB);
		while (linkFB.executing != DBCommandBase.Status.completed) {
			yield return null;
		}
		isSuccessed(linkFB.isSuccess);
	}
}

public class DBClinkFB : DBCommandBase {

	public bool isSuccess;

	public DBClinkFB(DatabaseManager dbm) : base(dbm) {
		priority = 100;
		targetAPI = "FriendAction/linkFB";
		apiDebugCode = "LKFB";
	}

	override public IEnumerator execute() {
		executing = Status.executing;
		yield return dbm.StartCoroutine(send());
		isSuccess = result.isSuccess;
		if (result.isSuccess) {
			dbm.socialHub.setLinkFB();
		}
		executing = Status.completed;
	}
}
