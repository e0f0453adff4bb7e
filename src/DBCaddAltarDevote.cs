/*
 * Queues a request carrying sn and dinoId and waits for it to finish. On success, execute replaces
 * the manager's guildAltarCurRecordList with one built from the reply. If the reply carried any
 * message, a fixed localized dialog is shown before the caller receives the success flag.
 */
using System;
using System.Collections;

public static class DBCaddAltarDevoteExt  {
	public static IEnumerator addAltarDevote(this DatabaseManager dbm, int sn, int dinoId, Action<bool> result) {
		DBCaddAltarDevote addAltarDevote = new DBCaddAltarDevote(dbm, sn, dinoId);
		dbm.commandQueue.push(addAltarDevote);
		// Each yield return null resumes on the next frame; execute sets completed only after send
		// has returned, so this loop ends once the reply has been handled.
		while (addAltarDevote.executing != DBCommandBase.Status.completed) {
			yield return null;
		}
		// The dialog text comes from the locale table, not from the reply, so the server's message
		// only decides whether the dialog appears.
		if (!string.IsNullOrEmpty(addAltarDevote.result.message)) {
			yield return dbm.StartCoroutine(SystemDialog.confirmDialog(dbm.localeString("dialogs", "altarDevoteMax", "description"), ""));
		}
		result(addAltarDevote.result.isSuccess);
	}
}

public class DBCaddAltarDevote : DBCommandBase  {
	public DBCaddAltarDevote(DatabaseManager dbm, int sn, int dinoId) : base(dbm) {
		priority = 100;
		targetAPI = "BandAction/addAltarDevote";
		apiDebugCode = "AADV";
		data["sn"] = sn;
		data["dinoId"] = dinoId;
	}

	override public IEnumerator execute() {
		executing = Status.executing;
		yield return dbm.StartCoroutine(send());
		if (result.isSuccess) {
			dbm.guildAltarCurRecordList = new GuildDynamicAltarDevoteRecordList(result.data);
		}
		executing = Status.completed;
	}
}
