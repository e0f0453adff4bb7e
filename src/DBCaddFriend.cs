/*
 * Queues an add-friend request for one friend id and returns after a single frame, without waiting
 * for completion or reading any reply. The command overrides no execute, so the queue runs the
 * base class's.
 */
using System.Collections;

[APItype.InformServerWithoutACK]
public static class DBCaddFriendExt {
	public static IEnumerator addFriend(this DatabaseManager dbm, int friendId) {
		DBCaddFriend addFriend = new DBCaddFriend(dbm, friendId);
		dbm.commandQueue.push(addFriend);
		yield return null;
	}
}

public class DBCaddFriend : DBCommandBase {

	public DBCaddFriend(DatabaseManager dbm, int friendId) : base(dbm) {
		priority = 100;
		targetAPI = "FriendAction/addFriend";
		apiDebugCode = "FADF";
		data["friendId"] = friendId;
	}
	
}
