using System.Collections;
using LitJson;

[APItype.InformServerWithACK]
public static class DBCchangeRuneExt {
	/// <summary>
	/// Sets the dino's rune slots (-1 empty); the rune put in comes out of the backpack.
	/// </summary>
	public static IEnumerator changeRune(this DatabaseManager dbm, int dinoId, int[] runeIds) {
		DBCchangeRune changeRune = new DBCchangeRune(dbm, dinoId, runeIds);
		dbm.commandQueue.push(changeRune);
		while (changeRune.executing != DBCommandBase.Status.completed) {
			yield return null;
		}
	}
}

public class DBCchangeRune : DBCommandBase {
	public DBCchangeRune(DatabaseManager dbm, int dinoId, int[] runeIds) : base(dbm) {
		priority = 100;
		targetAPI = "DinoAction/changeRune";
		apiDebugCode = "DCRN";
		data["dinoId"] = dinoId;
		data["runeIds"] = JsonMapper.ToObject(new JsonReader(JsonMapper.ToJson(runeIds)));
	}
}
