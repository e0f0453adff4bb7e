/*
 * Asks the server to change which dino assists in HOC. When the reply names the dino that was
 * replaced, it refreshes that dino in the local tribe data. The extension just waits for
 * completion.
 */
using System.Collections;

[APItype.RequestingData]
public static class DBCchangeHOCAssistedDinoExt {
	public static IEnumerator changeHOCAssistedDino(this DatabaseManager dbm, int dinoID) {
		DBCchangeHOCAssistedDino changeHOCAssistedDino = new DBCchangeHOCAssistedDino(dbm, dinoID);
		dbm.commandQueue.push(changeHOCAssistedDino);
		while (changeHOCAssistedDino.executing != DBCommandBase.Status.completed) {
			yield return null;
		}
	}
}

public class DBCchangeHOCAssistedDino : DBCommandBase {

	public DBCchangeHOCAssistedDino(DatabaseManager dbm, int dinoID) : base(dbm) {
		priority = Priority.High;
		targetAPI = "TribalAction/changeHOCAssistedDino";
		apiDebugCode = "HOCC";
		data["dinoId"] = dinoID;
	}

	public override IEnumerator execute() {
		executing = Status.executing;
		yield return dbm.StartCoroutine(send());

		if (result.isSuccess && result.data.Contains("oldInHocDino")) {
			DinoDynamicInfoObject dino = new DinoDynamicInfoObject(result.data["oldInHocDino"]);
			// The previous dino's entry is swapped for the freshly parsed copy and flagged as out
			// of HOC. The loop stops at the first id match, and nothing changes if no local dino
			// has that id.
			for (int i = 0; i < dbm.tribeInfo.dinos.Count; ++i) {
				if (dbm.tribeInfo.dinos[i].id == dino.id) {
					dbm.tribeInfo.dinos[i] = dino;
					dbm.tribeInfo.dinos[i].isInHOC = false;
					break;
				}
			}
		}
		executing = Status.completed;
	}
}
