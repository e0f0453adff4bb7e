/*
 * Tells the server to add a house to the live area. The extension only queues the command and
 * yields one frame, so callers resume without waiting for the request to run or succeed.
 */
using System.Collections;

[APItype.InformServerWithoutACK]
public static class DBCaddHouseLiveAreaExt {
	public static IEnumerator addHouseLiveArea(this DatabaseManager dbm, int houseId) {
		DBCaddHouseLiveArea addHouseLiveArea = new DBCaddHouseLiveArea(dbm, houseId);
		dbm.commandQueue.push(addHouseLiveArea);
		yield return null;
	}
}

public class DBCaddHouseLiveArea : DBCommandBase {
	public DBCaddHouseLiveArea(DatabaseManager dbm, int houseId) : base(dbm) {
		priority = Priority.High;
		targetAPI = "TribalAction/addHouseLiveArea";
		apiDebugCode = "AHLA";

		data["houseId"] = houseId;
	}
}
