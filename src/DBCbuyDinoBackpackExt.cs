using System.Collections;

[APItype.InformServerWithoutACK]
public static class DBCbuyDinoBackpackExt {
	/// <summary>
	/// Unlocks the dino's first locked battle item slot for soul gems; the caller has opened it and
	/// taken the gems.
	/// </summary>
	public static IEnumerator buyDinoBackpack(this DatabaseManager dbm, int dinoId) {
		DBCbuyDinoBackpack buyDinoBackpack = new DBCbuyDinoBackpack(dbm, dinoId);
		dbm.commandQueue.push(buyDinoBackpack);
		while (buyDinoBackpack.executing != DBCommandBase.Status.completed) {
			yield return null;
		}
	}
}

public class DBCbuyDinoBackpack : DBCommandBase {
	public DBCbuyDinoBackpack(DatabaseManager dbm, int dinoId) : base(dbm) {
		priority = 100;
		targetAPI = "DinoAction/buyDinoBackpack";
		apiDebugCode = "DBDB";
		data["dinoId"] = dinoId;
	}
}
