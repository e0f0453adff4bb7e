/*
 * Sends a fixHouse request for the given house id to repair a watchtower. The extension method
 * queues it and returns after one frame without awaiting the result.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 修理瞭望塔API
/// </summary>
[APItype.InformServerWithoutACK]
public static class DBCrepairTowerExt {
	public static IEnumerator repairTower(this DatabaseManager dbm, int houseId) {
		DBCrepairTower repairTower = new DBCrepairTower(dbm, houseId);
		dbm.commandQueue.push(repairTower);
		yield return null;
	}
}

public class DBCrepairTower : DBCommandBase {
	public DBCrepairTower(DatabaseManager dbm, int houseId) : base(dbm) {
		priority = 100;

		targetAPI = "TribalAction/fixHouse";
		apiDebugCode = "FH";

		data["houseId"] = houseId;
	}
}
