/*
 * Sends the member's Facebook id, name and photo link plus invited friends: the extension queues
 * the command and waits until it is completed, and the constructor builds the payload, each friend
 * an object with the member's three keys.
 */
using System.Collections;
using System.Collections.Generic;
using LitJson;

[APItype.InformServerWithACK]
public static class DBCsendFBInfoExt {
	/// <summary>
	/// Sends the member's Facebook account and the Facebook friends they invited, so the server can
	/// link them as game friends.
	/// </summary>
	public static IEnumerator sendFBInfo(this DatabaseManager dbm, FBInfoObject userFBInfo, List<FBInfoObject> invitedFriends) {
		DBCsendFBInfo sendFBInfo = new DBCsendFBInfo(dbm, userFBInfo, invitedFriends);
		dbm.commandQueue.push(sendFBInfo);
		while (sendFBInfo.executing != DBCommandBase.Status.completed) {
			yield return null;
		}
	}
}

public class DBCsendFBInfo : DBCommandBase {
	public DBCsendFBInfo(DatabaseManager dbm, FBInfoObject userFBInfo, List<FBInfoObject> invitedFriends) : base(dbm) {
		priority = 100;
		targetAPI = "FriendAction/sendFBInfo";
		apiDebugCode = "FSFB";

		data["fbId"] = userFBInfo.id;
		data["fbName"] = userFBInfo.name;
		data["img"] = userFBInfo.photoURL;
		// Parsed from "[]" so friends is a JSON array even when no friend is added; a null list
		// sends it empty.
		data["friends"] = JsonMapper.ToObject(new JsonReader("[]"));
		if (invitedFriends != null) {
			foreach (FBInfoObject friend in invitedFriends) {
				JsonData f = new JsonData();
				f["fbId"] = friend.id;
				f["fbName"] = friend.name;
				f["img"] = friend.photoURL;
				data["friends"].Add(f);
			}
		}
	}
}
