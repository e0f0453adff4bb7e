/*
 * Fetches share information with an empty request; on success, the whole reply data is passed to
 * the social hub. Callers only wait for completion. A failed reply makes no hub call and shows no
 * dialog.
 */
using System.Collections;

[APItype.RequestingData]
public static class DBCreadFBShareInfoExt {
	public static IEnumerator readFBShareInfo(this DatabaseManager dbm) {
		DBCreadFBShareInfo readFBShareInfo = new DBCreadFBShareInfo(dbm);
		dbm.commandQueue.push(readFBShareInfo);
		while (readFBShareInfo.executing != DBCommandBase.Status.completed) {
			yield return null;
		}
	}
}

public class DBCreadFBShareInfo : DBCommandBase {

	public DBCreadFBShareInfo(DatabaseManager dbm) : base(dbm) {
		priority = 100;
		targetAPI = "FriendAction/readFBShareInfo";
		apiDebugCode = "RFBS";
	}

	override public IEnumerator execute() {
		executing = Status.executing;
		yield return dbm.StartCoroutine(send());
		if (result.isSuccess) {
			dbm.socialHub.setFBShareInfo(result.data);
		}
		executing = Status.completed;
	}
}
