using System.Collections;

[APItype.InformServerWithACK]
public static class DBCaddDinoLimitExt {
	/// <summary>
	/// Buys more dino space for soul gems; the caller adds the space and takes the gems.
	/// </summary>
	public static IEnumerator addDinoLimit(this DatabaseManager dbm) {
		DBCaddDinoLimit addDinoLimit = new DBCaddDinoLimit(dbm);
		dbm.commandQueue.push(addDinoLimit);
		while (addDinoLimit.executing != DBCommandBase.Status.completed) {
			yield return null;
		}
	}
}

public class DBCaddDinoLimit : DBCommandBase {
	public DBCaddDinoLimit(DatabaseManager dbm) : base(dbm) {
		priority = 100;
		targetAPI = "TribalAction/addDinoLimit";
		apiDebugCode = "TADL";
	}
}
