/*
 * Removes a member by id. It queues the request and waits until it completes; if the reply carried
 * any message, a fixed localized dialog is shown rather than the reply's own text. The caller gets
 * no result.
 */
using System.Collections;

[APItype.InformServerWithoutACK]
public static class DBCdelClansManExt {
	public static IEnumerator kickGuildMember(this DatabaseManager dbm, int memberID) {
		DBCdelClansMan kickGuildMember = new DBCdelClansMan(dbm, memberID);
		dbm.commandQueue.push(kickGuildMember);
		while (kickGuildMember.executing != DBCommandBase.Status.completed) {
			yield return null;
		}
		if (!string.IsNullOrEmpty(kickGuildMember.result.message)) {
			yield return dbm.StartCoroutine(SystemDialog.confirmDialog(dbm.localeString("dialogs", "altarDevote", "onAccounting"), ""));
		}
		yield return null;
	}
}

public class DBCdelClansMan : DBCommandBase {
	public DBCdelClansMan(DatabaseManager dbm, int memberID) : base(dbm) {
		priority = 100;
		targetAPI = "BandAction/delClansMan";
		apiDebugCode = "GADM";
		data["memberId"] = memberID;
	}

	/// <summary>
	/// execute only sends and marks completion; the dialog decision is made afterwards from
	/// result.message.
	/// </summary>
	override public IEnumerator execute() {
		executing = Status.executing;
		yield return dbm.StartCoroutine(send());
		executing = Status.completed;
	}
}
