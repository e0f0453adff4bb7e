/*
 * Reads the tribe's ranking history, rank and rank group from the server. The extension waits for
 * completion, and only a successful reply touches DatabaseManager state.
 */
using LitJson;
using System.Collections;

[APItype.RequestingData]
public static class DBCreadRankInfoExt {
	public static IEnumerator readRankInfo(this DatabaseManager dbm) {
		DBCreadRankInfo readRankInfo = new DBCreadRankInfo(dbm);
		dbm.commandQueue.push(readRankInfo);
		while (readRankInfo.executing != DBCommandBase.Status.completed) {
			yield return null;
		}
	}
}

public class DBCreadRankInfo : DBCommandBase {

	public DBCreadRankInfo(DatabaseManager dbm) : base(dbm) {
		priority = Priority.High;
		targetAPI = "TribalAction/readRankInfo";
		apiDebugCode = "RDRI";
	}

	public override IEnumerator execute() {
		executing = Status.executing;
		yield return dbm.StartCoroutine(send());

		if (result.isSuccess) {
			// The whole response object, not a sub-key, feeds the history, and the result replaces
			// any earlier rankingHistory instance.
			dbm.rankingHistory = new RankingHistoryInfoObject(result.data);
			dbm.tribeInfo.rank            = JsonToValue.Int(result.data, "rank", -1);
			dbm.tribeInfo.rankGroup       = JsonToValue.Int(result.data, "rankGroup", -1);
		}
		executing = Status.completed;
	}
}
