/*
 * Refreshes dbm.formulaList with the recipe ids the member has learnt: the extension queues the
 * command and waits, and execute replaces the list from the reply's "formulas" array.
 */
using System.Collections;
using LitJson;

[APItype.RequestingData]
public static class DBCreadFormulasExt {
	/// <summary>
	/// Reads the battle item formulas (recipes) the member has learnt into formulaList.
	/// </summary>
	public static IEnumerator readFormulas(this DatabaseManager dbm) {
		DBCreadFormulas readFormulas = new DBCreadFormulas(dbm);
		dbm.commandQueue.push(readFormulas);
		while (readFormulas.executing != DBCommandBase.Status.completed) {
			yield return null;
		}
	}
}

public class DBCreadFormulas : DBCommandBase {
	public DBCreadFormulas(DatabaseManager dbm) : base(dbm) {
		priority = 100;
		targetAPI = "TribalAction/readFormulas";
		apiDebugCode = "TRFM";
	}

	public override IEnumerator execute() {
		executing = Status.executing;
		yield return dbm.StartCoroutine(send());

		if (result.isSuccess && result.data != null) {
			// The same list object is reused, so its holders see the update; on failure or null
			// data the old ids remain.
			dbm.formulaList.Clear();
			dbm.formulaList.AddRange(JsonToValue.IntArray(result.data, "formulas"));
		}
		executing = Status.completed;
	}
}
