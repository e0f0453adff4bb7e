using System.Collections;
using LitJson;

[APItype.RequestingData]
public static class DBCreadDinoInfoExt {
	/// <summary>
	/// Reloads one dino from the server; the tribe's entry with the same id is replaced by it.
	/// </summary>
	public static IEnumerator readDinoInfo(this DatabaseManager dbm, int dinoId) {
		DBCreadDinoInfo readDinoInfo = new DBCreadDinoInfo(dbm, dinoId);
		dbm.commandQueue.push(readDinoInfo);
		while (readDinoInfo.executing != DBCommandBase.Status.completed) {
			yield return null;
		}
	}
}

public class DBCreadDinoInfo : DBCommandBase {
	public DBCreadDinoInfo(DatabaseManager dbm, int dinoId) : base(dbm) {
		priority = 100;
		targetAPI = "DinoAction/readDinoInfo";
		apiDebugCode = "DRDI";
		data["dinoId"] = dinoId;
	}

	public override IEnumerator execute() {
		executing = Status.executing;
		yield return dbm.StartCoroutine(send());

		if (result.isSuccess && result.data != null && result.data.Contains("dino")) {
			DinoDynamicInfoObject dino = new DinoDynamicInfoObject(result.data["dino"]);
			int index = dbm.tribeInfo.dinos.FindIndex(x => x.id == dino.id);
			if (index >= 0) {
				DinoDynamicInfoObject old = dbm.tribeInfo.dinos[index];
				dbm.tribeInfo.dinos[index] = dino;
				// its riders now guard the new entry
				foreach (People p in dbm.tribeInfo.people) {
					if (p.getDino() == old) p.updateDino(dino);
				}
			}
		}
		executing = Status.completed;
	}
}
