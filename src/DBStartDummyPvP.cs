/*
 * Starts a PvP match against a fixed defender id with the given dino. It then loads the enemy
 * tribe from defTribal and the match from pvpSet into dbm and logs the match JSON. The extension
 * waits for completion and does no error handling.
 */
using UnityEngine;
using System.Collections;


public static class DBStartDummyPvPExt {

	public static IEnumerator startDummyPvP(this DatabaseManager dbm, int dinoIDm) {
		DBStartDummyPvP startDummyPvP = new DBStartDummyPvP(dbm, dinoIDm);
		dbm.commandQueue.push(startDummyPvP);
		while (startDummyPvP.executing != DBCommandBase.Status.completed) {
			yield return null;
		}
	}
}

public class DBStartDummyPvP : DBCommandBase {

	public DBStartDummyPvP(DatabaseManager dbm, int dinoID) : base(dbm) {
		priority = 101;
		targetAPI = "PvpAction/startPvp";

		data["pvpSet"] = new LitJson.JsonData();
		// Unlike the normal start command, the defender and dino ids are sent nested inside a
		// pvpSet object.
		data["pvpSet"]["defendId"] = 111;
		data["pvpSet"]["dinoId"] = dinoID;
	}

	public override IEnumerator execute() {
		executing = Status.executing;
		yield return dbm.StartCoroutine(send());

		if (result.isSuccess) {
			// The enemy tribe is read from the defTribal key, whereas the other PvP commands here
			// read tribal.
			dbm.enemyTribeInfo = new TribalInfoObject(result.data["defTribal"]);
			dbm.enemyTribeInfo = new TribalInfoObject(result.data["defTribal"]);
			dbm.pvpSetInfoObject = new PvPSetInfoObject(result.data["pvpSet"]);
			Debug.Log("PVPID : " + result.data["pvpSet"].ToString());
		}
		executing = Status.completed;
	}
}
