/*
 * Fetches the altar record list. On success, the manager's guildAltarCurRecordList is replaced
 * with a new object built from the whole reply. If the reply carried a message, the command's
 * error message is shown after completion.
 */
using System.Collections;

[APItype.RequestingData]
public static class DBCreadAltarDevoteRecordExt  {
	public static IEnumerator readAltarDevoteRecord(this DatabaseManager dbm) {
		DBCreadAltarDevoteRecord readAltarDevoteRecord = new DBCreadAltarDevoteRecord(dbm);
		dbm.commandQueue.push(readAltarDevoteRecord);
		while (readAltarDevoteRecord.executing != DBCommandBase.Status.completed) {
			yield return null;
		}
		if (!string.IsNullOrEmpty(readAltarDevoteRecord.result.message)) {
			yield return dbm.StartCoroutine(SystemDialog.confirmDialog(readAltarDevoteRecord.getErrorMessage(), ""));
		}
	}
}

public class DBCreadAltarDevoteRecord : DBCommandBase  {
	public DBCreadAltarDevoteRecord(DatabaseManager dbm) : base(dbm) {
		priority = 100;
		targetAPI = "BandAction/readAltarDevoteRecord";
		apiDebugCode = "RADR";
	}

	override public IEnumerator execute()  {
		executing = Status.executing;
		yield return dbm.StartCoroutine(send());
		if (result.isSuccess) {
			// The new object replaces the previous list outright, while a failed reply keeps the
			// old one.
			dbm.guildAltarCurRecordList = new GuildDynamicAltarDevoteRecordList(result.data);
		}
		executing = Status.completed;
	}
}
