/*
 * skipCurrentCutscene queues a call to the PveAction/lookedOpCg endpoint with no fields of its own
 * and resumes one frame later, ignoring the response.
 */
using UnityEngine;
using LitJson;

[APItype.InformServerWithoutACK]
public static class DBClookedOpCgExt
{
	public static System.Collections.IEnumerator skipCurrentCutscene(this DatabaseManager dbm)
	{
		DBClookedOpCg skipCurrentCutscene = new DBClookedOpCg(dbm);
		dbm.commandQueue.push(skipCurrentCutscene);
		yield return null;
	}
};

public class DBClookedOpCg : DBCommandBase {
	public DBClookedOpCg(DatabaseManager dbm) : base(dbm) {
		priority = 100;
		targetAPI = "PveAction/lookedOpCg";
		apiDebugCode = "LOPC";
	}
}
