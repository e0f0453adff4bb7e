using System.Collections;
using LitJson;

[APItype.InformServerWithACK]
public static class DBClevelingDinoExt {
	/// <summary>
	/// Feeds the tribute dinos to the dino for exp, paid in coins (resourceType 1) or soul gems
	/// (2); the caller applies the exp and removes the tributes.
	/// </summary>
	public static IEnumerator levelingDino(this DatabaseManager dbm, int dinoId, int[] tributeDinoIds, int resourceType) {
		DBClevelingDino levelingDino = new DBClevelingDino(dbm, dinoId, tributeDinoIds, resourceType);
		dbm.commandQueue.push(levelingDino);
		while (levelingDino.executing != DBCommandBase.Status.completed) {
			yield return null;
		}
	}
}

public class DBClevelingDino : DBCommandBase {
	public DBClevelingDino(DatabaseManager dbm, int dinoId, int[] tributeDinoIds, int resourceType) : base(dbm) {
		priority = 100;
		targetAPI = "DinoAction/levelingDino";
		apiDebugCode = "DLVD";
		data["dinoId"] = dinoId;
		data["tributeDinoIds"] = JsonMapper.ToObject(new JsonReader(JsonMapper.ToJson(tributeDinoIds)));
		data["resourceType"] = resourceType;
	}
}
