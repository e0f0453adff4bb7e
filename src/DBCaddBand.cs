/*
 * Queues a join request for one band id and waits until the command completes. If the reply
 * carried a message, it shows the command's error message, then reports isAdd, which execute
 * copies from the reply's success flag.
 */
using System;
using System.Collections;

public static class DBCaddBandExt {
	public static IEnumerator addBand(this DatabaseManager dbm, int bandId, Action<bool> result) {
		DBCaddBand addBand = new DBCaddBand(dbm, bandId);
		dbm.commandQueue.push(addBand);
		while (addBand.executing != DBCommandBase.Status.completed) {
			yield return null;
		}

		// This check does not look at success, so a reply can raise the dialog and still report
		// true.
		if (!string.IsNullOrEmpty(addBand.result.message)) {
			yield return dbm.StartCoroutine(SystemDialog.confirmDialog(addBand.getErrorMessage(), ""));
		}
		result(addBand.isAdd);
	}
}


public class DBCaddBand : DBCommandBase {
	public bool isAdd;
	public DBCaddBand(DatabaseManager dbm, int bandId) : base(dbm) {
		priority = 100;
		targetAPI = "BandAction/addBand";
		apiDebugCode = "CBDN";
		data["bandId"] = bandId;
	}

	override public IEnumerator execute() {
		executing = Status.executing;
		yield return dbm.StartCoroutine(send());
		isAdd = result.isSuccess;
		executing = Status.completed;
	}
}
