using System.Collections;

[APItype.InformServerWithoutACK]
public static class DBCbuyDinoSkinExt {
	/// <summary>
	/// Buys a skin with soul gems; the caller has added it and taken the gems.
	/// </summary>
	public static IEnumerator buyDinoSkin(this DatabaseManager dbm, int skinId) {
		DBCbuyDinoSkin buyDinoSkin = new DBCbuyDinoSkin(dbm, skinId);
		dbm.commandQueue.push(buyDinoSkin);
		while (buyDinoSkin.executing != DBCommandBase.Status.completed) {
			yield return null;
		}
	}
}

public class DBCbuyDinoSkin : DBCommandBase {
	public DBCbuyDinoSkin(DatabaseManager dbm, int skinId) : base(dbm) {
		priority = 100;
		targetAPI = "DinoAction/buyDinoSkin";
		apiDebugCode = "DBDS";
		data["skinId"] = skinId;
	}
}
