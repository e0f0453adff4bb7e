/*
 * Retries a PvP attack from a log entry. The extension queues the command, waits for it, shows the
 * error dialog on failure, then passes the success flag to the callback. execute rebuilds the
 * match, enemy tribe and enemy guild on dbm, keeps the log's pvp id and opponent image, and maps
 * the attack type to a try-again mode. On failure it clears the mailbox defence report.
 */
using UnityEngine;
using System.Collections;

[APItype.RequestingData]
public static class DBCtryAgainExt {
	public static IEnumerator tryAgain(this DatabaseManager dbm, PvPlogSummaryInfoObject pvplogSummyInfo, System.Action<bool> isSuccess) {
		DBCtryAgain tryAgain = new DBCtryAgain(dbm, pvplogSummyInfo);
		dbm.commandQueue.push(tryAgain);
		while (tryAgain.executing != DBCommandBase.Status.completed) {
			yield return null;
		}
		// The callback fires after the dialog coroutine completes, so a failure reaches the caller
		// as false only once the message has been shown.
		if (tryAgain.result.isSuccess == false)
			yield return dbm.StartCoroutine(SystemDialog.confirmDialog(tryAgain.getErrorMessage()));
		isSuccess(tryAgain.result.isSuccess);
	}
}
public class DBCtryAgain : DBCommandBase {
	private PvPlogSummaryInfoObject pvplogSummyInfo;

	public DBCtryAgain(DatabaseManager dbm, PvPlogSummaryInfoObject pvplogSummyInfo) : base(dbm) {
		priority = Priority.High;
		targetAPI = "PvpAction/tryAgain";
		apiDebugCode = "PATA";

		data["pvpSet"] = new LitJson.JsonData();
		data["pvpSet"]["id"] = pvplogSummyInfo.pvpID;
		this.pvplogSummyInfo = pvplogSummyInfo;
	}

	public override IEnumerator execute() {
		executing = Status.executing;
		yield return dbm.StartCoroutine(send());

		if (result.isSuccess) {
			if (result.data.Contains("pvpSet")) {
				dbm.pvpSetInfoObject = new PvPSetInfoObject(result.data["pvpSet"]);
				// The parsed pvpSet's id is overwritten with the log entry's id.
				dbm.pvpSetInfoObject.id = pvplogSummyInfo.pvpID;
				// Raid types become raidTryAgain and rank types become rankTryAgain, so
				// raidRevenge maps to raidTryAgain. Other types keep whatever mode the parsed
				// pvpSet had.
				if (pvplogSummyInfo.attackType == PvPlogSummaryInfoObject.attackTypeSet.raidNormal ||
					pvplogSummyInfo.attackType == PvPlogSummaryInfoObject.attackTypeSet.raidTryAgain ||
					pvplogSummyInfo.attackType == PvPlogSummaryInfoObject.attackTypeSet.raidRevenge) {
					dbm.pvpSetInfoObject.pvpMode = PvpModeSet.raidTryAgain;
				} else if (pvplogSummyInfo.attackType == PvPlogSummaryInfoObject.attackTypeSet.rankNormal ||
						   pvplogSummyInfo.attackType == PvPlogSummaryInfoObject.attackTypeSet.rankTryAgain ||
						   pvplogSummyInfo.attackType == PvPlogSummaryInfoObject.attackTypeSet.rankRevenge) {
					dbm.pvpSetInfoObject.pvpMode = PvpModeSet.rankTryAgain;
				}

				dbm.pvpSetInfoObject.img = pvplogSummyInfo.opponentImage;
			} else {
				dbm.pvpSetInfoObject = null;
			}

			if (result.data.Contains("tribal")) {
				dbm.enemyTribeInfo = new TribalInfoObject(result.data["tribal"]);
			} else {
				dbm.enemyTribeInfo = null;
			}

			// fillinRewards runs only when both the match and the enemy tribe are present.
			if (dbm.pvpSetInfoObject != null && dbm.enemyTribeInfo != null) {
				PvPSetInfoObject.fillinRewards(dbm.pvpSetInfoObject);
			}

			if (result.data.Contains("bandSummary")) {
				dbm.enemyGuildSummary = new GuildSummaryInfoObject(result.data["bandSummary"]);
			} else {
				// After success enemyGuildSummary is never null; a missing bandSummary gives an
				// empty summary.
				dbm.enemyGuildSummary = new GuildSummaryInfoObject();
			}
		} else {
			dbm.mailbox.clearDefenceReport();
		}
		executing = Status.completed;
	}
}
