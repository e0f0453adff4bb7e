/*
 * Queues a remove-friend request for one friend id and returns after a single frame, without
 * waiting or reading a reply. The command keeps the base class's execute.
 */
using System.Collections;

[APItype.InformServerWithoutACK]
public static class DBCdeleteFriendExt {
	public static IEnumerator deleteFriend(this DatabaseManager dbm, int friendId) {
		DBCdeleteFriend deleteFriend = new DBCdeleteFriend(dbm, friendId);
		dbm.commandQueue.push(deleteFriend);
		yield return null;
	}
}

public class DBCdeleteFriend : DBCommandBase {

	public DBCdeleteFriend(DatabaseManager dbm, int friendId) : base(dbm) {
		priority = 100;
		targetAPI = "FriendAction/delFriend";
		apiDebugCode = "FDEF";
		data["friendId"] = friendId;
	}
	
}
