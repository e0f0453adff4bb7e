/*
 * Fetches the friend list and, when the reply succeeds, hands its data to the social hub's
 * setMyFriendList. The extension method only queues the command and polls each frame until it
 * completes, returning nothing.
 */
using System.Collections;

[APItype.RequestingData]
public static class DBCreadFriendListExt {
	public static IEnumerator readFriendList(this DatabaseManager dbm) {
		DBCreadFriendList readFriendList = new DBCreadFriendList(dbm);
		dbm.commandQueue.push(readFriendList);
		while (readFriendList.executing != DBCommandBase.Status.completed) {
			yield return null;
		}
	}
}

public class DBCreadFriendList : DBCommandBase {

	public DBCreadFriendList(DatabaseManager dbm) : base(dbm) {
		priority = 100;
		targetAPI = "FriendAction/readFriendList";
		apiDebugCode = "RDFL";
	}

	override public IEnumerator execute() {
		executing = Status.executing;
		yield return dbm.StartCoroutine(send());
		if (result.isSuccess) {
			dbm.socialHub.setMyFriendList(result.data);
		}
		executing = Status.completed;
	}
}
