using System.Collections;

[APItype.InformServerWithACK]
public static class DBCspeedFeedDinoExt {
	/// <summary>
	/// Feeds the dino amount of itemType (its food or clovers) to restore stamina; the caller has
	/// taken the food and adds the stamina.
	/// </summary>
	public static IEnumerator speedFeedDino(this DatabaseManager dbm, int dinoId, int itemType, int amount) {
		DBCspeedFeedDino speedFeedDino = new DBCspeedFeedDino(dbm, dinoId, itemType, amount);
		dbm.commandQueue.push(speedFeedDino);
		while (speedFeedDino.executing != DBCommandBase.Status.completed) {
			yield return null;
		}
	}
}

public class DBCspeedFeedDino : DBCommandBase {
	public DBCspeedFeedDino(DatabaseManager dbm, int dinoId, int itemType, int amount) : base(dbm) {
		priority = 100;
		targetAPI = "DinoAction/speedFeedDino";
		apiDebugCode = "DSFD";
		data["dinoId"] = dinoId;
		data["itemType"] = itemType;
		data["amount"] = amount;
	}
}
