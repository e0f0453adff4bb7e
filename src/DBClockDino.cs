using System.Collections;

[APItype.InformServerWithoutACK]
public static class DBClockDinoExt {
	/// <summary>
	/// Locks the dino against release and tribute, or unlocks it; the caller has set the flag.
	/// </summary>
	public static IEnumerator lockDino(this DatabaseManager dbm, int dinoId, bool isLocked) {
		DBClockDino lockDino = new DBClockDino(dbm, dinoId, isLocked);
		dbm.commandQueue.push(lockDino);
		while (lockDino.executing != DBCommandBase.Status.completed) {
			yield return null;
		}
	}
}

public class DBClockDino : DBCommandBase {
	public DBClockDino(DatabaseManager dbm, int dinoId, bool isLocked) : base(dbm) {
		priority = 100;
		targetAPI = "DinoAction/lockDino";
		apiDebugCode = "DLKD";
		data["dinoId"] = dinoId;
		data["isLocked"] = isLocked;
	}
}
