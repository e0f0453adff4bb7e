/*
 * Asks the server to assist another member's dino with soul experience and reports whether that
 * dino's soul level went up. The extension queues the command, waits for completion, then calls
 * the result callback with the level-up flag and the response's result type.
 */
using System.Collections;

[APItype.RequestingData]
public static class DBCassistSoulExpDinoExt {
	public static IEnumerator assistSoulExp(this DatabaseManager dbm, int targetMemberId, int targetDinoId, System.Action<bool, int> result) {
		DBCassistSoulExp assistSoulExp = new DBCassistSoulExp(dbm, targetMemberId, targetDinoId);
		dbm.commandQueue.push(assistSoulExp);
		while (assistSoulExp.executing != DBCommandBase.Status.completed) {
			yield return null;
		}
		result(assistSoulExp.isAssistTargetSLVup, assistSoulExp.result.type);
	}
}

public class DBCassistSoulExp : DBCommandBase {

	public DBCassistSoulExp(DatabaseManager dbm, int targetMemberId, int targetDinoId) : base(dbm) {
		priority = Priority.High;
		targetAPI = "TribalAction/assistSoulExp";
		apiDebugCode = "HOCA";
		data["assistMemberId"] = targetMemberId;
		data["assistDinoId"] = targetDinoId;
	}

	public bool isAssistTargetSLVup {
		get;
		private set;
	}

	public override IEnumerator execute() {
		executing = Status.executing;
		yield return dbm.StartCoroutine(send());

		if (result.isSuccess) {
			// Reset on every success. On failure the property stays false because each call builds
			// a new command, so the callback gets false plus the failure type.
			isAssistTargetSLVup = false;
			if(result.data.Contains("isUpSoulLevel")) {
				isAssistTargetSLVup = LitJson.JsonToValue.Bool(result.data, "isUpSoulLevel", false);
			}
		}
		executing = Status.completed;
	}
}
