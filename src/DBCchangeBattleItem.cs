using System.Collections;
using LitJson;

[APItype.InformServerWithoutACK]
public static class DBCchangeBattleItemExt {
	/// <summary>
	/// Sets the dino's battle item slots (-1 empty, -2 locked); the caller has moved the items
	/// between backpack and dino.
	/// </summary>
	public static IEnumerator changeBattleItem(this DatabaseManager dbm, int dinoId, int[] battleItems) {
		DBCchangeBattleItem changeBattleItem = new DBCchangeBattleItem(dbm, dinoId, battleItems);
		dbm.commandQueue.push(changeBattleItem);
		while (changeBattleItem.executing != DBCommandBase.Status.completed) {
			yield return null;
		}
	}
}

public class DBCchangeBattleItem : DBCommandBase {
	public DBCchangeBattleItem(DatabaseManager dbm, int dinoId, int[] battleItems) : base(dbm) {
		priority = 100;
		targetAPI = "DinoAction/changeBattleItem";
		apiDebugCode = "DCBI";
		data["dinoId"] = dinoId;
		data["battleItems"] = JsonMapper.ToObject(new JsonReader(JsonMapper.ToJson(battleItems)));
	}
}
