/*
 * Queues a request with a member id and an agree flag, then waits until it completes. If the reply
 * carried any message, a fixed localized dialog is shown instead of that message. The caller
 * receives no result.
 */
using System.Collections;

[APItype.InformServerWithoutACK]
public static class DBCagreeClansManExt {
	public static IEnumerator agreeGuildCandidate(this DatabaseManager dbm, int memberID, bool agree) {
		DBCagreeClansMan agreeGuildCandidate = new DBCagreeClansMan(dbm, memberID, agree);
		dbm.commandQueue.push(agreeGuildCandidate);
		while (agreeGuildCandidate.executing != DBCommandBase.Status.completed) {
			yield return null;
		}
		if (!string.IsNullOrEmpty(agreeGuildCandidate.result.message)) {
			yield return dbm.StartCoroutine(SystemDialog.confirmDialog(dbm.localeString("dialogs", "altarDevote", "onAccounting"), ""));
		}
		yield return null;
	}

}

public class DBCagreeClansMan : DBCommandBase {
	public DBCagreeClansMan(DatabaseManager dbm, int memberID, bool agree) : base(dbm) {
		priority = 100;
		targetAPI = "BandAction/agreeClansMan";
		apiDebugCode = "GAAC";
		data["memberId"] = memberID;
		data["agree"] = agree;
	}

	/// <summary>
	/// execute adds no handling of its own around send; any reply content is read only by the
	/// extension method's message check.
	/// </summary>
	override public IEnumerator execute() {
		executing = Status.executing;
		yield return dbm.StartCoroutine(send());
		executing = Status.completed;
	}
}
