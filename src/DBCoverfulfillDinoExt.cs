using System.Collections;

[APItype.InformServerWithoutACK]
public static class DBCoverfulfillDinoExt {
	/// <summary>
	/// Raises the dino's level cap by 10 for one growth item; the caller takes the item and raises
	/// the cap.
	/// </summary>
	public static IEnumerator growingDino(this DatabaseManager dbm, int dinoId) {
		DBCoverfulfillDino growingDino = new DBCoverfulfillDino(dbm, dinoId);
		dbm.commandQueue.push(growingDino);
		while (growingDino.executing != DBCommandBase.Status.completed) {
			yield return null;
		}
	}
}

public class DBCoverfulfillDino : DBCommandBase {
	public DBCoverfulfillDino(DatabaseManager dbm, int dinoId) : base(dbm) {
		priority = 100;
		targetAPI = "DinoAction/overfulfillDino";
		apiDebugCode = "DOFD";
		data["dinoId"] = dinoId;
	}
}
