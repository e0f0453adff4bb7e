/*
 * Reports the tribe's current totem to the server. The totem photo id is read from dbm.tribeInfo
 * when the command is constructed, and the extension method returns one frame after queuing it.
 */
using UnityEngine;
using System.Collections;
using LitJson;

/// <summary>
/// 更新圖騰狀態API
/// </summary>
[APItype.InformServerWithoutACK]
public static class DBCupTotemExt {
	public static IEnumerator upTotem(this DatabaseManager dbm) {
		DBCupTotem upTotem = new DBCupTotem(dbm);
		dbm.commandQueue.push(upTotem);
		yield return null;
	}
}

public class DBCupTotem : DBCommandBase {
	public DBCupTotem(DatabaseManager dbm) : base(dbm) {
		priority = 100;

		targetAPI = "TribalAction/upTotem";
		apiDebugCode = "UPTM"; // update totem

		data["tribe"] = new JsonData();
		data["tribe"]["totem"] = dbm.tribeInfo.photoID_Totem;
	}
}
