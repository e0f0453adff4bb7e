/*
 * Loads the tribe record into dbm.tribeInfo, replaces the mission list from its tasks and attaches
 * House of Chiefs member info from plusInfo. The extension method waits for completion. If the
 * request failed, it shows the server message in a confirm dialog and then hard-restarts the
 * application.
 */
using UnityEngine;
using System.Collections;

[APItype.RequestingData]
public static class DBCreadTribalExt {
	public static IEnumerator readTribal(this DatabaseManager dbm) {
		DBCreadTribal readTribal = new DBCreadTribal(dbm);
		dbm.commandQueue.push(readTribal);
		while (readTribal.executing != DBCommandBase.Status.completed) {
			yield return null;
		}

		// if connection success, check if result is HTTP_OK
		// or show error message box
		if (readTribal.result.isSuccess == false) {
			yield return dbm.StartCoroutine(SystemDialog.confirmDialog(readTribal.result.message, string.Empty));
			DatabaseManager.hardRestart();	// Restart application
		}
	}
}

public class DBCreadTribal : DBCommandBase {
	public DBCreadTribal(DatabaseManager dbm) : base(dbm) {
		priority = 100;

		targetAPI = "TribalAction/readTribal";
		apiDebugCode = "RDTL";
	}

	public override IEnumerator execute() {
		executing = DBCommandBase.Status.executing;

		yield return dbm.StartCoroutine( this.send() );

		if (result.isSuccess == true) {
			// save tribe info
			dbm.tribeInfo = new TribalInfoObject(result.data["tribe"]);

			if (result.data["tribe"].Contains("tasks")) {
				// Missions are only cleared when tasks is present; otherwise the old list stays.
				dbm.missionCenter.missions.Clear();
				for (int i = 0; i < result.data["tribe"]["tasks"].Count; i++) {
					dbm.missionCenter.missions.Add(new MissionDynamicInfoObject(result.data["tribe"]["tasks"][i]));
				}
			}

			if (result.data["tribe"].Contains("plusInfo")) {
				dbm.tribeInfo.hocMemberInfo = new HouseOfChiefsMemberInfoObject(result.data["tribe"]["plusInfo"]);
			}
		}

		executing = DBCommandBase.Status.completed;
	}
}
