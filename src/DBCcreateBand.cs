/*
 * Creates a band from a name, short name and resource type. The caller waits on the queued command
 * and sees its error message if there is one. It then receives two callbacks: the success flag
 * first and the new band id second.
 */
using System;
using System.Collections;

[APItype.RequestingData]
public static class DBCcreateBandExt {
	public static IEnumerator createBand(this DatabaseManager dbm, string bandName, string shortName, int resourceType, Action<bool> result, Action<int> ID) {
		DBCcreateBand createBand = new DBCcreateBand(dbm, bandName, shortName, resourceType);
		dbm.commandQueue.push(createBand);
		while (createBand.executing != DBCommandBase.Status.completed) {
			yield return null;
		}
		if (!string.IsNullOrEmpty(createBand.result.message)) {
			yield return dbm.StartCoroutine(SystemDialog.confirmDialog(createBand.getErrorMessage(), ""));
		}
		result(createBand.createSucceed);
		// ID runs even when creation failed, so a handler should check the flag it got through
		// result before using the id.
		ID(createBand.bandID);
	}
}

public class DBCcreateBand : DBCommandBase {
	public bool createSucceed;
	public int bandID;

	public DBCcreateBand(DatabaseManager dbm, string bandName, string shortName, int resourceType) : base(dbm) {
		priority = 100;
		targetAPI = "BandAction/createBand";
		apiDebugCode = "CTBD";
		data["name"] = bandName;
		data["shortName"] = shortName;
		data["resourceType"] = resourceType;
	}

	override public IEnumerator execute() {
		executing = Status.executing;
		yield return dbm.StartCoroutine(send());
		// On success, bandID is read from the reply's bandId. On failure it is set to -1, so ID
		// receives -1 whenever createSucceed is false.
		if (result.isSuccess) {
			createSucceed = true;
			bandID = (int)result.data["bandId"];
		} else {
			createSucceed = false;
			bandID = -1;
		}
		executing = Status.completed;
	}
}
