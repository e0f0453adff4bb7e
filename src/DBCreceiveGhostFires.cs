/*
 * Claims ghost fires on the server by queuing a request and yielding a single frame. The caller is
 * not told whether it succeeded, and the command adds no handling of its own.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 領取鬼火API
/// </summary>
[APItype.InformServerWithoutACK]
public static class DBCreceiveGhostFiresExt {
	public static IEnumerator receiveGhostFires(this DatabaseManager dbm) {
		DBCreceiveGhostFires receiveGhostFires = new DBCreceiveGhostFires(dbm);
		dbm.commandQueue.push(receiveGhostFires);
		yield return null;
	}
}

public class DBCreceiveGhostFires : DBCommandBase {
	public DBCreceiveGhostFires(DatabaseManager dbm) : base(dbm) {
		priority = 100;

		targetAPI = "TribalAction/ReceiveGhostFires";
		apiDebugCode = "RCGF";
	}
}
