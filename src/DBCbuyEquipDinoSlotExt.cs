using System.Collections;

[APItype.InformServerWithoutACK]
public static class DBCbuyEquipDinoSlotExt {
	/// <summary>
	/// Unlocks the next soul slot of a dino (targetType 0) or building (its HouseType) for soul
	/// gems; the caller has opened it and taken the gems.
	/// </summary>
	public static IEnumerator buyEquipDinoSlot(this DatabaseManager dbm, int targetType, int targetId) {
		DBCbuyEquipDinoSlot buyEquipDinoSlot = new DBCbuyEquipDinoSlot(dbm, targetType, targetId);
		dbm.commandQueue.push(buyEquipDinoSlot);
		while (buyEquipDinoSlot.executing != DBCommandBase.Status.completed) {
			yield return null;
		}
	}
}

public class DBCbuyEquipDinoSlot : DBCommandBase {
	public DBCbuyEquipDinoSlot(DatabaseManager dbm, int targetType, int targetId) : base(dbm) {
		priority = 100;
		targetAPI = "DinoAction/buyEquipDinoSlot";
		apiDebugCode = "DBES";
		data["targetType"] = targetType;
		data["targetId"] = targetId;
	}
}
