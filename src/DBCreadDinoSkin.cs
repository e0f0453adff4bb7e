/*
 * Refreshes dbm.possessDinoSkinsList, the skin ids the member owns: the extension queues the
 * command and waits, and execute replaces the list's contents from the reply's "dinoSkins" array.
 */
using System.Collections;
using LitJson;

[APItype.RequestingData]
public static class DBCreadDinoSkinExt {
	/// <summary>
	/// Reads the dino skins the member owns into possessDinoSkinsList.
	/// </summary>
	public static IEnumerator readDinoSkin(this DatabaseManager dbm) {
		DBCreadDinoSkin readDinoSkin = new DBCreadDinoSkin(dbm);
		dbm.commandQueue.push(readDinoSkin);
		while (readDinoSkin.executing != DBCommandBase.Status.completed) {
			yield return null;
		}
	}
}

public class DBCreadDinoSkin : DBCommandBase {
	public DBCreadDinoSkin(DatabaseManager dbm) : base(dbm) {
		priority = 100;
		targetAPI = "DinoAction/readDinoSkin";
		apiDebugCode = "DRDS";
	}

	public override IEnumerator execute() {
		executing = Status.executing;
		yield return dbm.StartCoroutine(send());

		if (result.isSuccess && result.data != null) {
			// Cleared and refilled in place, so holders of this list see the new ids; a failed
			// reply leaves the old ones.
			dbm.possessDinoSkinsList.Clear();
			dbm.possessDinoSkinsList.AddRange(JsonToValue.IntArray(result.data, "dinoSkins"));
		}
		executing = Status.completed;
	}
}
