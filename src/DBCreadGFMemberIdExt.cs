/*
 * Resolves a member id from a token plus the manager's hostServerShowID. The extension waits for
 * the command, shows the error dialog on failure and then passes the success flag to the callback;
 * a successful reply with data sets dbm.id.
 */
using LitJson;
using System.Collections;
using System.Collections.Generic;
using System;

public static class DBCreadGFMemberIdExt {
	public static IEnumerator readGFMemberId(this DatabaseManager dbm , string gfToken , Action<bool> result) {
		var readGFMemberId = new DBCreadGFMemberId(dbm , gfToken);
		dbm.commandQueue.push(readGFMemberId);
		while (readGFMemberId.executing != DBCommandBase.Status.completed) {
			yield return null;
		}
		// Unlike the other member lookups here, failure does not call reboot; recovery is left to
		// the caller through the false result.
		if (!readGFMemberId.result.isSuccess) {
			yield return dbm.StartCoroutine(SystemDialog.confirmDialog(readGFMemberId.getErrorMessage()));
		}
		result.Invoke(readGFMemberId.result.isSuccess);
	}
}

public class DBCreadGFMemberId : DBCommandBase {
	public DBCreadGFMemberId(DatabaseManager dbm , string gfToken) : base(dbm) {
		priority = Priority.authentication;
		targetAPI = "MemberAction/readGFMemberId";
		apiDebugCode = "RGFM";
		data["token"] = gfToken;
		data["serverId"] = dbm.hostServerShowID;
	}
	public override IEnumerator execute() {
		executing = Status.executing;
		yield return dbm.StartCoroutine(send());
		if (result.isSuccess && result.data != null) {
			dbm.id = JsonToValue.Long(result.data , "id");
		}
		executing = Status.completed;
	}
}
