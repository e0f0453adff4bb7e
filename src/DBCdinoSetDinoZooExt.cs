using System.Collections;

[APItype.InformServerWithoutACK]
public static class DBCdinoSetDinoZooExt {
	/// <summary>
	/// Moves a dino into the zoo, or the zoo's dino out with dinoId -1.
	/// </summary>
	public static IEnumerator dinoSetDinoZoo(this DatabaseManager dbm, int zooId, int dinoId) {
		DBCdinoSetDinoZoo dinoSetDinoZoo = new DBCdinoSetDinoZoo(dbm, zooId, dinoId);
		dbm.commandQueue.push(dinoSetDinoZoo);
		while (dinoSetDinoZoo.executing != DBCommandBase.Status.completed) {
			yield return null;
		}
	}
}

public class DBCdinoSetDinoZoo : DBCommandBase {
	public DBCdinoSetDinoZoo(DatabaseManager dbm, int zooId, int dinoId) : base(dbm) {
		priority = 100;
		targetAPI = "TribalAction/dinoSetDinoZoo";
		apiDebugCode = "TDSZ";
		data["zooId"] = zooId;
		data["dinoId"] = dinoId;
	}
}
