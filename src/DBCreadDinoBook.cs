/*
 * Refreshes dbm.dinoBookList, a map from species id to a collected flag: execute sends the request
 * and, on a successful reply, rewrites the flags in place; on failure they stay as they were.
 */
using System.Collections;
using LitJson;

[APItype.RequestingData]
public static class DBCreadDinoBookExt {
	/// <summary>
	/// Reads which species the member has collected into dinoBookList.
	/// </summary>
	public static IEnumerator readDinoBook(this DatabaseManager dbm) {
		DBCreadDinoBook readDinoBook = new DBCreadDinoBook(dbm);
		dbm.commandQueue.push(readDinoBook);
		while (readDinoBook.executing != DBCommandBase.Status.completed) {
			yield return null;
		}
	}
}

public class DBCreadDinoBook : DBCommandBase {
	public DBCreadDinoBook(DatabaseManager dbm) : base(dbm) {
		priority = 100;
		targetAPI = "DinoAction/readDinoBook";
		apiDebugCode = "DRDB";
	}

	public override IEnumerator execute() {
		executing = Status.executing;
		yield return dbm.StartCoroutine(send());

		if (result.isSuccess && result.data != null) {
			// every species from the static data, collected ones true
			System.Collections.Generic.List<int> ids = new System.Collections.Generic.List<int>(dbm.dinoBookList.Keys);
			foreach (int id in ids) {
				dbm.dinoBookList[id] = false;
			}
			foreach (int id in JsonToValue.IntArray(result.data, "dinoBook")) {
				// Only species already in the map change: with keys {1,2,3} and a reply of [2,5],
				// the map becomes 1 false, 2 true, 3 false, and 5 is ignored.
				if (dbm.dinoBookList.ContainsKey(id)) dbm.dinoBookList[id] = true;
			}
		}
		executing = Status.completed;
	}
}
