/*
 * Queues an answer to a friend request, made up of a friend id and an agree flag, then waits for
 * completion and passes addFriendSuccess to the caller. That field mirrors the reply's success
 * flag, so it is true whenever the request succeeded, whether the answer was agree or decline. No
 * dialog is shown.
 */
using System;
using System.Collections;

[APItype.InformServerWithACK]
public static class DBCagreeFriendExt {
	public static IEnumerator agreeFriend(this DatabaseManager dbm, int friendId, bool isAgree, Action<bool> result) {
		DBCagreeFriend agreeFriend = new DBCagreeFriend(dbm, friendId, isAgree);
		dbm.commandQueue.push(agreeFriend);
		while (agreeFriend.executing != DBCommandBase.Status.completed) {
			yield return null;
		}
		result(agreeFriend.addFriendSuccess);
	}
}

public class DBCagreeFriend : DBCommandBase {
	public bool addFriendSuccess;

	public DBCagreeFriend(DatabaseManager dbm, int friendId, bool isAgree) : base(dbm) {
		priority = 100;
		targetAPI = "FriendAction/agreeFriend";
		apiDebugCode = "FAGF";
		data["friendId"] = friendId;
		data["agree"] = isAgree;
	}

	override public IEnumerator execute() {
		executing = Status.executing;
		yield return dbm.StartCoroutine(send());
		if (result.isSuccess == false) {
			addFriendSuccess = false;
		} else {
			addFriendSuccess = true;
		}

		executing = Status.completed;
	}
}
