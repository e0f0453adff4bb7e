/*
 * Fetches recommended friends and, on success, gives the reply data to the social hub as its
 * recommend list. Callers wait on the queued command; on failure, execute changes nothing and
 * raises no dialog.
 */
using System.Collections;

[APItype.RequestingData]
public static class DBCreadrecommendExt {
	public static IEnumerator readRecommend(this DatabaseManager dbm) {
		DBCreadRecommend readRecommend = new DBCreadRecommend(dbm);
		dbm.commandQueue.push(readRecommend);
		while (readRecommend.executing != DBCommandBase.Status.completed) {
			yield return null;
		}
	}
}

public class DBCreadRecommend : DBCommandBase {

	public DBCreadRecommend(DatabaseManager dbm) : base(dbm) {
		priority = 100;
		targetAPI = "FriendAction/readRecommend";
		apiDebugCode = "RDRE";
	}

	override public IEnumerator execute() {
		executing = Status.executing;
		yield return dbm.StartCoroutine(send());
		if (result.isSuccess) {
			dbm.socialHub.setFriendListRecommendList(result.data);
		}
		executing = Status.completed;
	}
}
