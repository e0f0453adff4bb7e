using System.Collections;

[APItype.InformServerWithACK]
public static class DBCevolutionDinoExt {
	/// <summary>
	/// Evolves the dino into its next species; the caller takes the relics and updates the dino.
	/// </summary>
	public static IEnumerator evolutionDino(this DatabaseManager dbm, int dinoId) {
		DBCevolutionDino evolutionDino = new DBCevolutionDino(dbm, dinoId);
		dbm.commandQueue.push(evolutionDino);
		while (evolutionDino.executing != DBCommandBase.Status.completed) {
			yield return null;
		}
	}
}

public class DBCevolutionDino : DBCommandBase {
	public DBCevolutionDino(DatabaseManager dbm, int dinoId) : base(dbm) {
		priority = 100;
		targetAPI = "DinoAction/evolutionDino";
		apiDebugCode = "DEVD";
		data["dinoId"] = dinoId;
	}
}
