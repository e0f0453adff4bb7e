/*
 * Tells the server to remove a blessing's effect, sending the enum value as blessing.id inside a
 * nested JSON object. The extension method queues the request and yields one frame without
 * waiting.
 */
using System.Collections;
using LitJson;

/// <summary>
/// 移除祝禱的影響API
/// </summary>
[APItype.InformServerWithoutACK]
public static class DBCremoveBlessingExt {
	public static IEnumerator removeBlessing(this DatabaseManager dbm, DatabaseManager.BlessingID blessingID) {
		DBCremoveBlessing removeBlessing = new DBCremoveBlessing(dbm, blessingID);
		dbm.commandQueue.push(removeBlessing);
		yield return null;
	}
}

public class DBCremoveBlessing : DBCommandBase {
	public DBCremoveBlessing(DatabaseManager dbm, DatabaseManager.BlessingID blessingID) : base(dbm) {
		priority = 100;

		targetAPI = "TribalAction/removeBlessing";
		apiDebugCode = "RMBL";

		data["blessing"] = new JsonData();
		data["blessing"]["id"] = (int)(blessingID);
	}
}
