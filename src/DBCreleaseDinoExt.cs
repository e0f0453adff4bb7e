using System.Collections;

[APItype.InformServerWithoutACK]
public static class DBCreleaseDinoExt {
	/// <summary>
	/// Releases (deletes) the dino; the caller has removed it from the tribe.
	/// </summary>
	public static IEnumerator releaseDino(this DatabaseManager dbm, int dinoId) {
		DBCreleaseDino releaseDino = new DBCreleaseDino(dbm, dinoId);
		dbm.commandQueue.push(releaseDino);
		while (releaseDino.executing != DBCommandBase.Status.completed) {
			yield return null;
		}
	}
}

public class DBCreleaseDino : DBCommandBase {
	public DBCreleaseDino(DatabaseManager dbm, int dinoId) : base(dbm) {
		priority = 100;
		targetAPI = "DinoAction/releaseDino";
		apiDebugCode = "DRLD";
		data["dinoId"] = dinoId;
	}
}
