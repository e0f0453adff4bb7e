using System;
using System.Collections;
using LitJson;

[APItype.RequestingData]
public static class DBClevelingRuneExt {
	/// <summary>
	/// Tries to craft the rune runeId from two of the level below, paid in coins (resourceType 1)
	/// or soul gems (2). The callback gets whether it succeeded; the caller pays either way and
	/// moves the runes on success.
	/// </summary>
	public static IEnumerator levelingRune(this DatabaseManager dbm, int runeId, int resourceType, Action<bool> isSuccess) {
		DBClevelingRune levelingRune = new DBClevelingRune(dbm, runeId, resourceType);
		dbm.commandQueue.push(levelingRune);
		while (levelingRune.executing != DBCommandBase.Status.completed) {
			yield return null;
		}
		isSuccess(levelingRune.levelUp);
	}
}

public class DBClevelingRune : DBCommandBase {
	public bool levelUp;

	public DBClevelingRune(DatabaseManager dbm, int runeId, int resourceType) : base(dbm) {
		priority = 100;
		targetAPI = "TribalAction/levelingRune";
		apiDebugCode = "TLVR";
		data["runeId"] = runeId;
		data["resourceType"] = resourceType;
	}

	public override IEnumerator execute() {
		executing = Status.executing;
		yield return dbm.StartCoroutine(send());

		levelUp = result.isSuccess && result.data != null && JsonToValue.Bool(result.data, "success", false);
		executing = Status.completed;
	}
}
