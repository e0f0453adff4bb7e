/*
 * Asks the server to buy a blessing, sent as a nested blessing object holding its id. The
 * extension waits until the command reports completed but checks no result and changes no local
 * state.
 */
using System.Collections;
[APItype.InformServerWithACK]
public static class DBCbuyBlessingExt {
	public static IEnumerator buyBlessing(this DatabaseManager dbm, int blessingTypeID) {
		DBCbuyBlessing buyBlessing = new DBCbuyBlessing(dbm, blessingTypeID);
		dbm.commandQueue.push(buyBlessing);
		while (buyBlessing.executing != DBCommandBase.Status.completed) {
			yield return null;
		}
	}
}

public class DBCbuyBlessing : DBCommandBase {

	public DBCbuyBlessing(DatabaseManager dbm, int blessingTypeID) : base(dbm) {
		priority = Priority.High;
		targetAPI = "TribalAction/buyBlessing";
		apiDebugCode = "BYBL";
		data["blessing"] = new LitJson.JsonData();
		data["blessing"]["id"] = blessingTypeID;
	}
}
