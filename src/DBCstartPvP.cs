/*
 * Starts a normal PvP match with a dino and a per-person stamina cost list, then records the match
 * id on dbm.pvpSetInfoObject, which must already be set. On failure the extension shows the error
 * dialog and soft-restarts.
 */
using System.Collections;
using System.Collections.Generic;

[APItype.RequestingData]
public static class DBCstartPvPExt {
	public static IEnumerator startPvP(this DatabaseManager dbm, int dinoID, List<int> peopleStaminaCost) {
		DBCstartPvP startPvP = new DBCstartPvP(dbm, dinoID, peopleStaminaCost);
		dbm.commandQueue.push(startPvP);
		while (startPvP.executing != DBCommandBase.Status.completed) {
			yield return null;
		}

		if (startPvP.result.isSuccess == false) {
			yield return dbm.StartCoroutine(SystemDialog.confirmDialog(startPvP.getErrorMessage()));
			DatabaseManager.softRestart();
		}
	}
}

public class DBCstartPvP : DBCommandBase {
	public DBCstartPvP(DatabaseManager dbm, int dinoID, List<int> peopleStaminaCost) : base(dbm) {
		priority = 101;
		targetAPI = "PvpAction/startPvp";
		apiDebugCode = "PSNP";

		data["dinoId"] = dinoID;
		// The list is serialized to a JSON string and parsed back so that it becomes a JsonData
		// array; [2, 3] is sent as a JSON array rather than a single value.
		data["peopleStaminaCost"] = LitJson.JsonMapper.ToObject(new LitJson.JsonReader(LitJson.JsonMapper.ToJson(peopleStaminaCost)));
	}

	public override IEnumerator execute() {
		executing = Status.executing;
		yield return dbm.StartCoroutine(send());

		if (result.isSuccess) {
			dbm.pvpSetInfoObject.id = LitJson.JsonToValue.Long(result.data, "pvpId", -1L);
			if (dbm.pvpSetInfoObject.isRaidMode()) {
				// Backdates the defence time by one protection duration: with now 1000 and
				// duration 300, lastRaidDefTime becomes 700. Modes that are neither raid nor rank
				// leave both times alone.
				dbm.tribeInfo.lastRaidDefTime = DatabaseManager.now - dbm.pvpRaidProtectionDuration;
			} else if (dbm.pvpSetInfoObject.isRankMode()) {
				dbm.tribeInfo.lastRankDefTime = DatabaseManager.now - dbm.pvpRankProtectionDuration;
			}
		}
		executing = Status.completed;
	}
}
