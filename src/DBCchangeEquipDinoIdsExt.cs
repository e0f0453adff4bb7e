/*
 * Queues a command telling the server which souls sit on a dino or building, then yields each
 * frame until the command reports completed; no reply data is read.
 */
using System.Collections;
using LitJson;

[APItype.InformServerWithoutACK]
public static class DBCchangeEquipDinoIdsExt {
	/// <summary>
	/// Sets the souls equipped on a dino (targetType 0) or building (its HouseType), -1 for an
	/// empty slot.
	/// </summary>
	public static IEnumerator changeEquipDinoIds(this DatabaseManager dbm, int targetType, int targetId, int[] equipDinoIds) {
		DBCchangeEquipDinoIds changeEquipDinoIds = new DBCchangeEquipDinoIds(dbm, targetType, targetId, equipDinoIds);
		dbm.commandQueue.push(changeEquipDinoIds);
		while (changeEquipDinoIds.executing != DBCommandBase.Status.completed) {
			yield return null;
		}
	}
}

public class DBCchangeEquipDinoIds : DBCommandBase {
	public DBCchangeEquipDinoIds(DatabaseManager dbm, int targetType, int targetId, int[] equipDinoIds) : base(dbm) {
		priority = 100;
		targetAPI = "DinoAction/changeEquipDinoIds";
		apiDebugCode = "DCED";
		data["targetType"] = targetType;
		data["targetId"] = targetId;
		// Round-tripping the array through JSON text makes a JSON array node, keeping each slot,
		// -1 included, at its index.
		data["equipDinoIds"] = JsonMapper.ToObject(new JsonReader(JsonMapper.ToJson(equipDinoIds)));
	}
}
