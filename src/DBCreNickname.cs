/*
 * Queues a command sending a dino's new nickname and yields each frame until it reports completed.
 */
using System.Collections;

[APItype.InformServerWithoutACK]
public static class DBCreNicknameExt {
	/// <summary>
	/// Renames the dino; the caller has set the name.
	/// </summary>
	public static IEnumerator reNickname(this DatabaseManager dbm, int dinoId, string nickname) {
		DBCreNickname reNickname = new DBCreNickname(dbm, dinoId, nickname);
		dbm.commandQueue.push(reNickname);
		while (reNickname.executing != DBCommandBase.Status.completed) {
			yield return null;
		}
	}
}

public class DBCreNickname : DBCommandBase {
	public DBCreNickname(DatabaseManager dbm, int dinoId, string nickname) : base(dbm) {
		priority = 100;
		targetAPI = "DinoAction/reNickname";
		apiDebugCode = "DRNN";
		data["dinoId"] = dinoId;
		// The string goes into the payload unchanged; no length or content check happens here.
		data["nickname"] = nickname;
	}
}
