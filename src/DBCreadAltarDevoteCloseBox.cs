/*
 * Fetches close-box items. When a successful reply holds altarDevoteCloseBox, one
 * GuildCloseBoxItemInfoObjec per element is appended to the manager's guildCloseBoxItemList.
 * Callers wait on the queued command and get nothing directly.
 */
using System;
using System.Collections;

[APItype.RequestingData]
public static class DBCreadAltarDevoteCloseBoxExt {
	public static IEnumerator readAltarDevoteCloseBox(this DatabaseManager dbm) {
		DBCreadAltarDevoteCloseBox readAltarDevoteCloseBox = new DBCreadAltarDevoteCloseBox(dbm);
		dbm.commandQueue.push(readAltarDevoteCloseBox);
		while (readAltarDevoteCloseBox.executing != DBCommandBase.Status.completed) {
			yield return null;
		}
	}
}

public class DBCreadAltarDevoteCloseBox : DBCommandBase {

	public DBCreadAltarDevoteCloseBox(DatabaseManager dbm) : base(dbm) {
		priority = 100;
		targetAPI = "BandAction/readAltarDevoteCloseBox";
		apiDebugCode = "GDRCB";
	}

	override public IEnumerator execute() {
		executing = Status.executing;
		yield return dbm.StartCoroutine(send());
		if(result.isSuccess && result.data.Keys.Contains("altarDevoteCloseBox")) {
			LitJson.JsonData closeBoxItemList = result.data["altarDevoteCloseBox"];
			for (int i = 0; i < closeBoxItemList.Count; i++ ) {
				// Items are appended rather than replacing the list, so two reads in a row leave
				// both batches in it unless something else clears it.
				dbm.guildCloseBoxItemList.Add(new GuildCloseBoxItemInfoObjec(closeBoxItemList[i]));
			}
		}
		executing = Status.completed;
	}
}
