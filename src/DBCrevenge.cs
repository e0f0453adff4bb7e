/*
 * Starts a revenge attack from a PvP log entry. The extension queues the command, waits for it,
 * shows the error dialog on failure, then hands the success flag to the callback. execute rebuilds
 * the match, enemy tribe and enemy guild on dbm, keeps the log's pvp id and opponent image, and
 * turns the log's attack type into a revenge mode. A failed request instead clears the mailbox
 * defence report.
 */
using System.Collections;

[APItype.RequestingData]
public static class DBCrevengeExt {
	public static IEnumerator revenge(this DatabaseManager dbm, PvPlogSummaryInfoObject pvplogSummyInfo, System.Action<bool> isSuccess) {
		DBCrevenge revenge = new DBCrevenge(dbm, pvplogSummyInfo);
		dbm.commandQueue.push(revenge);
		while (revenge.executing != DBCommandBase.Status.completed) {
			yield return null;
		}

		// The callback runs only after the dialog coroutine has finished, so a failure reaches the
		// caller as false once the error has been shown.
		if(revenge.result.isSuccess == false)
			yield return dbm.StartCoroutine(SystemDialog.confirmDialog(revenge.getErrorMessage()));
		isSuccess(revenge.result.isSuccess);
	}
}
public class DBCrevenge : DBCommandBase {
	private PvPlogSummaryInfoObject pvplogSummyInfo;

	public DBCrevenge(DatabaseManager dbm, PvPlogSummaryInfoObject pvplogSummyInfo) : base(dbm) {
		priority = Priority.High;
		targetAPI = "PvpAction/revenge";
		apiDebugCode = "PRVG";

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
				// The match id comes from the log entry and overrides whatever id the parsed
				// pvpSet carried.
				dbm.pvpSetInfoObject.id = pvplogSummyInfo.pvpID;
				// Any raid attack type maps to raidRevenge and any rank type to rankRevenge, so
				// rankTryAgain becomes rankRevenge. Other types keep whatever mode the parsed
				// pvpSet had.
				if (pvplogSummyInfo.attackType == PvPlogSummaryInfoObject.attackTypeSet.raidNormal ||
					pvplogSummyInfo.attackType == PvPlogSummaryInfoObject.attackTypeSet.raidRevenge ||
					pvplogSummyInfo.attackType == PvPlogSummaryInfoObject.attackTypeSet.raidTryAgain) {
					dbm.pvpSetInfoObject.pvpMode = PvpModeSet.raidRevenge;
				} else if (pvplogSummyInfo.attackType == PvPlogSummaryInfoObject.attackTypeSet.rankNormal ||
						   pvplogSummyInfo.attackType == PvPlogSummaryInfoObject.attackTypeSet.rankRevenge ||
						   pvplogSummyInfo.attackType == PvPlogSummaryInfoObject.attackTypeSet.rankTryAgain) {
					dbm.pvpSetInfoObject.pvpMode = PvpModeSet.rankRevenge;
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

			// Rewards are filled only when both the match and the enemy tribe came back in the
			// reply.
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
