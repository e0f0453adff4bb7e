/*
 * Starts a friend PvP match with the chosen dino. The extension waits for completion, and on
 * failure it shows the error dialog and soft-restarts. execute stamps the server's match id onto
 * the existing dbm.pvpSetInfoObject and empties its win rewards.
 */
using System.Collections;

[APItype.RequestingData]
public static class DBCstartFriendPvPExt {
	public static IEnumerator startFriendPvP(this DatabaseManager dbm, int dinoID) {
		DBCstartFriendPvP startFriendPvP = new DBCstartFriendPvP(dbm, dinoID);
		dbm.commandQueue.push(startFriendPvP);
		while (startFriendPvP.executing != DBCommandBase.Status.completed) {
			yield return null;
		}

		if (startFriendPvP.result.isSuccess == false) {
			yield return dbm.StartCoroutine(SystemDialog.confirmDialog(startFriendPvP.getErrorMessage()));
			DatabaseManager.softRestart();
		}
	}
}

public class DBCstartFriendPvP : DBCommandBase {
	public DBCstartFriendPvP (DatabaseManager dbm, int dinoID) : base(dbm) {
		priority = Priority.High;
		targetAPI = "PvpAction/startFriendPvp";
		apiDebugCode = "PSFP";

		data["dinoId"] = dinoID;
	}

	public override IEnumerator execute() {
		executing = Status.executing;
		yield return dbm.StartCoroutine(send());

		if (result.isSuccess) {
			// dbm.pvpSetInfoObject must already exist when this runs, because it is updated rather
			// than created. A reply without pvpId sets the id to -1.
			dbm.pvpSetInfoObject.id = LitJson.JsonToValue.Long(result.data, "pvpId", -1L);
			// After success winRewards is always an empty list, whether it was null or filled
			// before.
			if (dbm.pvpSetInfoObject.winRewards == null) {
				dbm.pvpSetInfoObject.winRewards = new System.Collections.Generic.List<ItemInfoObject>();
			} else {
				dbm.pvpSetInfoObject.winRewards.Clear();
			}
		}
		executing = Status.completed;
	}
}
