/*
 * Asks the server to raise the tribe's level. Unlike the fire-and-forget commands, the extension
 * method polls each frame until the command completes, though it reads no result.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 提升部落等級API
/// </summary>
[APItype.InformServerWithACK]
public static class DBCupTribalLvExt {
	public static IEnumerator upTribalLv(this DatabaseManager dbm) {
		DBCupTribalLv upTribalLv = new DBCupTribalLv(dbm);
		dbm.commandQueue.push(upTribalLv);
		while (upTribalLv.executing != DBCommandBase.Status.completed) {
			yield return null;
		}
	}
}

public class DBCupTribalLv : DBCommandBase {
	public DBCupTribalLv(DatabaseManager dbm) : base(dbm) {
		priority = 100;

		targetAPI = "TribalAction/upTribalLv";
		apiDebugCode = "UPTL";
	}
}
