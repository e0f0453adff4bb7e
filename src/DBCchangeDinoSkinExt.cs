/*
 * Queues a command telling the server a dino's skin changed: changeDinoSkin pushes it onto
 * dbm.commandQueue, then yields every frame until its status reads completed.
 */
using System.Collections;

[APItype.InformServerWithoutACK]
public static class DBCchangeDinoSkinExt {
	/// <summary>
	/// Puts an owned skin on the dino; the caller has set curSkin.
	/// </summary>
	public static IEnumerator changeDinoSkin(this DatabaseManager dbm, int dinoId, int skinId) {
		DBCchangeDinoSkin changeDinoSkin = new DBCchangeDinoSkin(dbm, dinoId, skinId);
		dbm.commandQueue.push(changeDinoSkin);
		// If the status never reaches completed, the calling coroutine never finishes.
		while (changeDinoSkin.executing != DBCommandBase.Status.completed) {
			yield return null;
		}
	}
}

public class DBCchangeDinoSkin : DBCommandBase {
	public DBCchangeDinoSkin(DatabaseManager dbm, int dinoId, int skinId) : base(dbm) {
		priority = 100;
		targetAPI = "DinoAction/changeDinoSkin";
		apiDebugCode = "DCDS";
		data["dinoId"] = dinoId;
		data["skinId"] = skinId;
	}
}
