/*
 * Leaves the band with a request that has no payload. It waits for completion and, if the reply
 * carried any message, shows a fixed localized dialog. The caller receives nothing back.
 */
using System.Collections;

[APItype.InformServerWithoutACK]
public static class DBCquitClansManExt {
	public static IEnumerator quitGuild(this DatabaseManager dbm) {
		DBCquitClansMan quitGuild = new DBCquitClansMan(dbm);
		dbm.commandQueue.push(quitGuild);
		while (quitGuild.executing != DBCommandBase.Status.completed) {
			yield return null;
		}
		if (!string.IsNullOrEmpty(quitGuild.result.message)) {
			yield return dbm.StartCoroutine(SystemDialog.confirmDialog(dbm.localeString("dialogs", "altarDevote", "onAccounting"), ""));
		}
	}
}

public class DBCquitClansMan : DBCommandBase {
	public bool isSuccess;
	public DBCquitClansMan(DatabaseManager dbm) : base(dbm) {
		priority = 100;
		targetAPI = "BandAction/quitClansMan";
		apiDebugCode = "GAQM";
	}

	/// <summary>
	/// execute adds nothing around send; the only reply content used is the message the extension
	/// method checks.
	/// </summary>
	override public IEnumerator execute() {
		executing = Status.executing;
		yield return dbm.StartCoroutine(send());
		executing = Status.completed;
	}
}
