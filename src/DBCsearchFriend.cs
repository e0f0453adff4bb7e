/*
 * Looks up one friend id and, on success, stores the reply's friend entry in the social hub. If a
 * successful reply has no friend entry, execute clears the hub's search results and shows a
 * not-found dialog. Because that dialog runs inside execute, completion is held until the dialog
 * finishes.
 */
using System;
using System.Collections;

[APItype.RequestingData]
public static class DBCsearchFriendtExt {
	public static IEnumerator searchFriend(this DatabaseManager dbm, int friendId) {
		DBCsearchFriend searchFriend = new DBCsearchFriend(dbm, friendId);
		dbm.commandQueue.push(searchFriend);
		while (searchFriend.executing != DBCommandBase.Status.completed) {
			yield return null;
		}
	}
}

public class DBCsearchFriend : DBCommandBase {

	/// <summary>
	/// Kept so that execute can put the id into the not-found message.
	/// </summary>
	private int friendId;
	public DBCsearchFriend(DatabaseManager dbm, int friendId) : base(dbm) {
		priority = 100;
		targetAPI = "FriendAction/searchFriend";
		apiDebugCode = "FSCF";
		this.friendId = friendId;
		data["friendId"] = friendId;
	}

	override public IEnumerator execute() {
		executing = Status.executing;
		yield return dbm.StartCoroutine(send());
		if (result.isSuccess) {
			if (((IDictionary)result.data).Contains("friend")) {
				dbm.socialHub.setFriendListSearchResult(result.data["friend"]);
			} else {
				dbm.socialHub.searchResult.Clear();
				// The locale string is used as a format string, and the searched id fills its
				// first placeholder.
				yield return dbm.StartCoroutine(SystemDialog.confirmDialog(string.Format(dbm.localeString("dialogs", "friendList", "friendNotFound"), friendId), string.Empty));
			}
		}
		executing = Status.completed;
	}
	
}
