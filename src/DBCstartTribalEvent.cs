/*
 * Starts a tribal event and reports the resulting one-shot merchant offer to a callback once the
 * command completes. If a successful reply has no reward, an offer of item 0, amount 0, cost 0 and
 * resource type 1 is used.
 */
using UnityEngine;
using System.Collections;
using LitJson;

[APItype.RequestingData]
public static class DBCstartTribalEventExt {
	public static IEnumerator startTribalEvent(this DatabaseManager dbm, System.Action<OneShotMerchant> res) {
		DBCstartTribalEvent startTribalEvent = new DBCstartTribalEvent(dbm);
		dbm.commandQueue.push(startTribalEvent);
		while (startTribalEvent.executing != DBCommandBase.Status.completed) {
			yield return null;
		}

		res(startTribalEvent.res);
	}
}

public class DBCstartTribalEvent : DBCommandBase {
	public OneShotMerchant res;

	public DBCstartTribalEvent(DatabaseManager dbm) : base(dbm) {
		priority = 100;

		targetAPI = "TribalAction/startTribalEvent";
		apiDebugCode = "STEV";
	}

	public override IEnumerator execute() {
		executing = DBCommandBase.Status.executing;

		yield return dbm.StartCoroutine( this.send() );

		// A failed request leaves res unassigned, so the callback receives the field's initial
		// value.
		if (result.isSuccess) {
			if (result.data.Contains("reward")) {
				res = new OneShotMerchant(JsonToValue.Int(result.data["reward"], "itemId", 0), JsonToValue.Int(result.data["reward"], "amount", 0), JsonToValue.Int(result.data["reward"], "cost", 0), JsonToValue.Int(result.data["reward"], "resourceType", 1));
			} else {
				res = new OneShotMerchant(0, 0, 0, 1);
			}
		}

		executing = DBCommandBase.Status.completed;
	}
}
