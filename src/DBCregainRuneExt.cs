using System.Collections;
using LitJson;

[APItype.InformServerWithACK]
public static class DBCregainRuneExt {
	/// <summary>
	/// Takes a rune off the dino back to the backpack for soulGem soul gems; runeIds are the slots
	/// left.
	/// </summary>
	public static IEnumerator regainRune(this DatabaseManager dbm, int dinoId, int[] runeIds, int soulGem) {
		DBCregainRune regainRune = new DBCregainRune(dbm, dinoId, runeIds, soulGem);
		dbm.commandQueue.push(regainRune);
		while (regainRune.executing != DBCommandBase.Status.completed) {
			yield return null;
		}
	}
}

public class DBCregainRune : DBCommandBase {
	public DBCregainRune(DatabaseManager dbm, int dinoId, int[] runeIds, int soulGem) : base(dbm) {
		priority = 100;
		targetAPI = "DinoAction/regainRune";
		apiDebugCode = "DRRN";
		data["dinoId"] = dinoId;
		data["runeIds"] = JsonMapper.ToObject(new JsonReader(JsonMapper.ToJson(runeIds)));
		data["soulGem"] = soulGem;
	}
}
