/*
 * Asks the server whether a short name may be used and hands namePermission to the callback. It
 * follows the same steps as the other requests here: queue, wait each frame, show an optional
 * error dialog, then call back.
 */
using System;
using System.Collections;

[APItype.RequestingData]
public static class DBCcheckShortNameExt {
	public static IEnumerator checkShortName(this DatabaseManager dbm, string shortName, Action<bool> result) {
		DBCcheckShortName checkShortName = new DBCcheckShortName(dbm, shortName);
		dbm.commandQueue.push(checkShortName);
		while (checkShortName.executing != DBCommandBase.Status.completed) {
			yield return null;
		}
		if (!string.IsNullOrEmpty(checkShortName.result.message)) {
			yield return dbm.StartCoroutine(SystemDialog.confirmDialog(checkShortName.getErrorMessage(), ""));
		}
		result(checkShortName.namePermission);
	}
}

public class DBCcheckShortName : DBCommandBase {
	public bool namePermission;

	public DBCcheckShortName(DatabaseManager dbm, string shortName) : base(dbm) {
		priority = 100;
		targetAPI = "BandAction/checkShortName";
		apiDebugCode = "CSTN";
		data["shortName"] = shortName;
	}

	override public IEnumerator execute() {
		executing = Status.executing;
		yield return dbm.StartCoroutine(send());
		// Permission is true only when the request succeeded and the data's check value is true;
		// on failure, data is not read at all.
		namePermission = result.isSuccess ? (bool)result.data["check"] : false;
		executing = Status.completed;
	}
}
