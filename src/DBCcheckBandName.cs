/*
 * Asks the server whether a band name may be used. The caller waits on the queued command, sees
 * its error message if there is one, and then receives namePermission.
 */
using System;
using System.Collections;

[APItype.RequestingData]
public static class DBCcheckBandNameExt {
	public static IEnumerator checkBandName(this DatabaseManager dbm, string bandName, Action<bool> result) {
		DBCcheckBandName checkBandName = new DBCcheckBandName(dbm, bandName);
		dbm.commandQueue.push(checkBandName);
		while (checkBandName.executing != DBCommandBase.Status.completed) {
			yield return null;
		}
		if (!string.IsNullOrEmpty(checkBandName.result.message)) {
			yield return dbm.StartCoroutine(SystemDialog.confirmDialog(checkBandName.getErrorMessage(), ""));
		}
		result(checkBandName.namePermission);

	}
}

public class DBCcheckBandName : DBCommandBase {
	public bool namePermission;

	public DBCcheckBandName(DatabaseManager dbm, string bandName) : base(dbm) {
		priority = 100;
		targetAPI = "BandAction/checkBandName";
		apiDebugCode = "CBDN";
		data["name"] = bandName;
	}

	override public IEnumerator execute() {
		executing = Status.executing;
		yield return dbm.StartCoroutine(send());
		// On success, the reply's check value is cast to bool; a reply with check true grants
		// permission. A failed reply gives false without reading data.
		namePermission = result.isSuccess ? (bool)result.data ["check"] : false;
		executing = Status.completed;
	}
}
