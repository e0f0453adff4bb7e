/*
 * Requests a fresh rank PvP opponent and loads the match, enemy tribe and enemy guild into
 * DatabaseManager. isTest picks which endpoint is called. A failed request leaves all three fields
 * as they were.
 */
using LitJson;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DBCresetRankPvp : DBCommandBase {
	private long pvpRankCandidataTimeOut;

	public DBCresetRankPvp(DatabaseManager dbm, bool isTest) : base(dbm) {
		priority = Priority.High;
		if (isTest) {
			targetAPI = "PvpAction/readPvpListTest";
		} else {
			targetAPI = "PvpAction/reSetRankPvp";
		}
		apiDebugCode = "RSRP";
	}

	public override IEnumerator execute() {
		executing = Status.executing;
		yield return dbm.StartCoroutine(send());

		if (result.isSuccess) {
			if (result.data.Contains("pvpSet")) {
				dbm.pvpSetInfoObject = new PvPSetInfoObject(result.data["pvpSet"]);
				dbm.pvpSetInfoObject.pvpMode = PvpModeSet.rank;
			} else {
				// A successful reply without pvpSet clears any earlier match.
				dbm.pvpSetInfoObject = null;
			}

			if (result.data.Contains("tribal")) {
				dbm.enemyTribeInfo = new TribalInfoObject(result.data["tribal"]);
			} else {
				dbm.enemyTribeInfo = null;
			}

			if (result.data.Contains("bandSummary")) {
				dbm.enemyGuildSummary = new GuildSummaryInfoObject(result.data["bandSummary"]);
			} else {
				// After success the guild summary is never null; a missing bandSummary sets it to
				// an empty GuildSummaryInfoObject.
				dbm.enemyGuildSummary = new GuildSummaryInfoObject();
			}

			// Rewards are filled only when both the match and the enemy tribe were present in the
			// reply.
			if (dbm.pvpSetInfoObject != null && dbm.enemyTribeInfo != null) {
				PvPSetInfoObject.fillinRewards(dbm.pvpSetInfoObject);
			}
		}
		executing = Status.completed;
	}
}
