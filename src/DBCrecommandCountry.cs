/*
 * Asks the server for a recommended country and a list of gift items, then hands both to the
 * caller's callbacks. The extension method waits for completion. On failure, it shows the server
 * message and hard-restarts before invoking the callbacks.
 */
using UnityEngine;
using System.Collections;
using LitJson;

[APItype.RequestingData]
public static class DBCrecommandCountryExt {
	public static IEnumerator getRecommandCountry(this DatabaseManager dbm, System.Action<int> recommand, System.Action<ItemInfoObject[]> items) {
		DBCrecommandCountry recommandCountry = new DBCrecommandCountry(dbm);
		dbm.commandQueue.push(recommandCountry);

		while (recommandCountry.executing != DBCommandBase.Status.completed) {
			yield return null;
		}

		if (!recommandCountry.result.isSuccess) {
			yield return dbm.StartCoroutine(SystemDialog.confirmDialog(recommandCountry.result.message, string.Empty));
			DatabaseManager.hardRestart(); // Restart application
		}

		recommand(recommandCountry.recommand);
		items(recommandCountry.itemInfos);
	}
}

public class DBCrecommandCountry : DBCommandBase {

	public int recommand;
	public ItemInfoObject[] itemInfos;

	public DBCrecommandCountry (DatabaseManager dbm) : base(dbm) {
		priority = 0;
		targetAPI = "TribalAction/recommendCountry";
		apiDebugCode = "RCCN";
	}

	public override IEnumerator execute() {
		executing = DBCommandBase.Status.executing;

		yield return dbm.StartCoroutine (this.send ());

		if (result.isSuccess && result.data != null) {
			recommand = JsonToValue.Int(result.data, "country", -1);

			if (result.data.Contains("gifts")) {
				// The array is sized from the gifts count and filled index by index, so a reply
				// with 3 gifts yields items 0 to 2, each built from that gift's type and amount.
				itemInfos = new ItemInfoObject[result.data["gifts"].Count];
				for (var i = 0; i < result.data["gifts"].Count; i++) {
					itemInfos[i] = new ItemInfoObject(
						JsonToValue.Int(result.data["gifts"][i], "type", -1),
						JsonToValue.Int(result.data["gifts"][i], "amount", -1),
						1
					);
				}
			}
			else {
				// Without a gifts key the array is set to empty rather than left null, so a
				// successful reply always gives the items callback an array.
				itemInfos = new ItemInfoObject[0];
			}
		}

		executing = DBCommandBase.Status.completed;
	}
}
