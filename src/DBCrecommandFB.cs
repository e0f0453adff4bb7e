/*
 * Sends the given reward values as an item array, waits until the queued command completes, and
 * reports the reply's success flag through the callback. execute uses nothing from the reply
 * except that flag.
 */
using System;
using System.Collections;

[APItype.InformServerWithACK]
public static class DBCrecommandFBExt {
	public static IEnumerator recommandFB(this DatabaseManager dbm, int[] rewards, Action<bool> isSuccessed) {
		DBCrecommandFB recommandFB = new DBCrecommandFB(dbm, rewards);
		dbm.commandQueue.push(recommandFB);
		while (recommandFB.executing != DBCommandBase.Status.completed) {
			yield return null;
		}
		isSuccessed(recommandFB.isSuccess);
	}
}

public class DBCrecommandFB : DBCommandBase {

	public bool isSuccess;

	public DBCrecommandFB(DatabaseManager dbm, int[] rewards) : base(dbm) {
		priority = 100;
		targetAPI = "FriendAction/recommandFB";
		apiDebugCode = "RCFB";
		data["item"] = new LitJson.JsonData();
		// Values keep their input order; for example, {3, 7} is sent as item [3, 7].
		for(int i = 0; i < rewards.Length; i++) {
			data["item"].Add(rewards[i]);
		}
	}

	override public IEnumerator execute() {
		executing = Status.executing;
		yield return dbm.StartCoroutine(send());
		isSuccess = result.isSuccess;
		executing = Status.completed;
	}
}
