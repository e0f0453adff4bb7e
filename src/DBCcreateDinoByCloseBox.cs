/*
 * Asks for a number of dino creations. On success, execute builds one DinoDynamicInfoObject per
 * element of the reply's dino array and hands that array to the caller. No dialog is shown.
 */
using System;
using System.Collections;

[APItype.RequestingData]
public static class DBCcreateDinoByCloseBoxExt {
	public static IEnumerator createDinoByCloseBox(this DatabaseManager dbm, int createDinoTimes, Action<DinoDynamicInfoObject[]> dinoList) {
		DBCcreateDinoByCloseBox createDinoByCloseBox = new DBCcreateDinoByCloseBox(dbm, createDinoTimes);
		dbm.commandQueue.push(createDinoByCloseBox);
		while (createDinoByCloseBox.executing != DBCommandBase.Status.completed) {
			yield return null;
		}
		// After a failed reply, output is never assigned, so the callback receives null.
		dinoList(createDinoByCloseBox.output);
	}
}


public class DBCcreateDinoByCloseBox : DBCommandBase {
	public DinoDynamicInfoObject[] output;
	public DBCcreateDinoByCloseBox(DatabaseManager dbm, int createDinoTimes) : base(dbm) {
		priority = 100;
		targetAPI = "BandAction/createDinoByCloseBox";
		apiDebugCode = "GDCDCB";
		data["num"] = createDinoTimes;
	}

	override public IEnumerator execute() {
		executing = Status.executing;
		yield return dbm.StartCoroutine(send());
		if (result.isSuccess) {
			// The array size follows the reply, not the num that was sent; a reply with three
			// entries gives three objects whatever num was.
			output = new DinoDynamicInfoObject[result.data["dino"].Count];
			for (int i = 0; i < output.Length; i++)
				output[i] = new DinoDynamicInfoObject(result.data["dino"][i]);
		}
		executing = Status.completed;
	}
}
