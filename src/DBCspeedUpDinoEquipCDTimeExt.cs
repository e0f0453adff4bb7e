using System.Collections;

[APItype.InformServerWithoutACK]
public static class DBCspeedUpDinoEquipCDTimeExt {
	/// <summary>
	/// Ends the dino's soul equip cooldown for soulGem soul gems; the caller has cleared it and
	/// taken the gems.
	/// </summary>
	public static IEnumerator speedUpDinoEquipCDTime(this DatabaseManager dbm, int dinoId, int soulGem) {
		DBCspeedUpDinoEquipCDTime speedUpDinoEquipCDTime = new DBCspeedUpDinoEquipCDTime(dbm, dinoId, soulGem);
		dbm.commandQueue.push(speedUpDinoEquipCDTime);
		while (speedUpDinoEquipCDTime.executing != DBCommandBase.Status.completed) {
			yield return null;
		}
	}
}

public class DBCspeedUpDinoEquipCDTime : DBCommandBase {
	public DBCspeedUpDinoEquipCDTime(DatabaseManager dbm, int dinoId, int soulGem) : base(dbm) {
		priority = 100;
		targetAPI = "DinoAction/speedUpDinoEquipCDTime";
		apiDebugCode = "DSEC";
		data["dinoId"] = dinoId;
		data["soulGem"] = soulGem;
	}
}
