/*
 * Reads the player's own member record into dbm.userInfo. When that record's image URL is anything
 * other than "-1", its id, name and image are passed to the social hub. The extension method
 * queues the command and polls each frame until it completes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[APItype.RequestingData]
public static class DBCreadMemberInfoExt {
	public static IEnumerator readMemberInfo(this DatabaseManager dbm) {
		DBCreadMemberInfo readMemberInfo = new DBCreadMemberInfo(dbm);
		dbm.commandQueue.push(readMemberInfo);
		while (readMemberInfo.executing != DBCommandBase.Status.completed) {
			yield return null;
		}
	}
}

public class DBCreadMemberInfo : DBCommandBase {

	public DBCreadMemberInfo(DatabaseManager dbm) : base(dbm) {
		priority = 100;

		targetAPI = "MemberAction/readMemberInfo";
		apiDebugCode = "RMMI";
	}

	public override IEnumerator execute() {
		executing = DBCommandBase.Status.executing;

		yield return dbm.StartCoroutine( this.send() );

		if (result.isSuccess) {
			// init user's info
			dbm.userInfo = new FriendInfoObject(result.data["myFbInfo"]);

			// A "-1" image URL skips the social hub update entirely.
			if (dbm.userInfo.fbImageURL != "-1") {
				FBInfoObject userInfo = new FBInfoObject(dbm.userInfo.fbId, dbm.userInfo.fbName, dbm.userInfo.fbImageURL);
				dbm.socialHub.setUserFBInfo( userInfo );
			}
		}

		executing = DBCommandBase.Status.completed;
	}
}
