/*
 * Asks the server for the rank PvP state and passes it to the status callback once the command has
 * completed.
 */
using System.Collections;

[APItype.RequestingData]
public static class DBCcheckRankPvpExt {
	public static IEnumerator checkRankPvp(this DatabaseManager dbm, System.Action<int> status) {
		DBCcheckRankPvp checkRankPvp = new DBCcheckRankPvp(dbm);
		dbm.commandQueue.push(checkRankPvp);
		while (checkRankPvp.executing != DBCommandBase.Status.completed) {
			yield return null;
		}
		status(checkRankPvp.status);
	}
}

public class DBCcheckRankPvp : DBCommandBase {

	public int status;

	public DBCcheckRankPvp(DatabaseManager dbm) : base(dbm) {
		priority = Priority.High;
		targetAPI = "PvpAction/checkRankPvp";
		apiDebugCode = "PACR";
	}

	public override IEnumerator execute() {
		executing = Status.executing;
		yield return dbm.StartCoroutine(send());

		if (result.isSuccess) {
			// A missing state key yields -1. A failed request leaves status at the int default 0,
			// so callers see 0 rather than -1 on failure.
			status = LitJson.JsonToValue.Int(result.data, "state", -1);
		}
		executing = Status.completed;
	}
}
