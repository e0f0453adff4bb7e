using System;
using System.Collections;
using LitJson;

[APItype.RequestingData]
public static class DBCproduceBattleItemExt {
	/// <summary>
	/// Makes a battle item from a learnt formula; the callback gets the item made (amount 0 on
	/// failure). The caller adds it and takes the ingredients.
	/// </summary>
	public static IEnumerator produceBattleItem(this DatabaseManager dbm, int formulaId, Action<ItemInfoObject> getItem) {
		DBCproduceBattleItem produceBattleItem = new DBCproduceBattleItem(dbm, formulaId);
		dbm.commandQueue.push(produceBattleItem);
		while (produceBattleItem.executing != DBCommandBase.Status.completed) {
			yield return null;
		}
		getItem(produceBattleItem.item);
	}
}

public class DBCproduceBattleItem : DBCommandBase {
	public ItemInfoObject item = new ItemInfoObject(Database.INVALID, 0);

	public DBCproduceBattleItem(DatabaseManager dbm, int formulaId) : base(dbm) {
		priority = 100;
		targetAPI = "TribalAction/produceBattleItem";
		apiDebugCode = "TPBI";
		data["formulaId"] = formulaId;
	}

	public override IEnumerator execute() {
		executing = Status.executing;
		yield return dbm.StartCoroutine(send());

		if (result.isSuccess && result.data != null && result.data.Contains("item")) {
			item = new ItemInfoObject(result.data["item"]);
		}
		executing = Status.completed;
	}
}
