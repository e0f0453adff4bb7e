/*
 * Asks the server to build a dino zoo and writes its reply into the caller's object. createDinoZoo
 * queues the command and waits each frame for completion; execute sends positionID and, on a
 * successful reply containing dinoZoo, sets that same object's id and profitStartTime.
 */
using System.Collections;
using LitJson;

[APItype.InformServerWithACK]
public static class DBCcreateDinoZooExt {
	/// <summary>
	/// Starts building a dino zoo at the zoo's position; the id the server gives it is written back
	/// into the caller's zoo object.
	/// </summary>
	public static IEnumerator createDinoZoo(this DatabaseManager dbm, DinoZooInfoObject dinoZoo) {
		DBCcreateDinoZoo createDinoZoo = new DBCcreateDinoZoo(dbm, dinoZoo);
		dbm.commandQueue.push(createDinoZoo);
		while (createDinoZoo.executing != DBCommandBase.Status.completed) {
			yield return null;
		}
	}
}

public class DBCcreateDinoZoo : DBCommandBase {
	private DinoZooInfoObject targetZoo;

	public DBCcreateDinoZoo(DatabaseManager dbm, DinoZooInfoObject dinoZoo) : base(dbm) {
		priority = 100;
		targetAPI = "TribalAction/createDinoZoo";
		apiDebugCode = "TCDZ";

		targetZoo = dinoZoo;
		data["dinoZoo"] = new JsonData();
		data["dinoZoo"]["positionID"] = dinoZoo.positionID;
	}

	public override IEnumerator execute() {
		executing = Status.executing;
		yield return dbm.StartCoroutine(send());

		if (result.isSuccess && result.data != null && result.data.Contains("dinoZoo")) {
			// A reply lacking id sets -1, while a lacking profitStartTime keeps the old value.
			targetZoo.id = JsonToValue.Int(result.data["dinoZoo"], "id", Database.INVALID);
			targetZoo.profitStartTime = JsonToValue.Long(result.data["dinoZoo"], "profitStartTime", targetZoo.profitStartTime);
		}
		// Reached on failure too, so the wait loop in createDinoZoo ends.
		executing = Status.completed;
	}
}
