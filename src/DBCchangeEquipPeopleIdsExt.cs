/*
 * Queues a command telling the server which villagers ride a dino and yields each frame until it
 * reports completed; no reply is read back.
 */
using System.Collections;
using System.Collections.Generic;
using LitJson;

[APItype.InformServerWithoutACK]
public static class DBCchangeEquipPeopleIdsExt {
	/// <summary>
	/// Sets the villagers riding the dino, -1 for an empty slot.
	/// </summary>
	public static IEnumerator changeEquipPeopleIds(this DatabaseManager dbm, int dinoId, List<int> equipPeopleIds) {
		DBCchangeEquipPeopleIds changeEquipPeopleIds = new DBCchangeEquipPeopleIds(dbm, dinoId, equipPeopleIds);
		dbm.commandQueue.push(changeEquipPeopleIds);
		while (changeEquipPeopleIds.executing != DBCommandBase.Status.completed) {
			yield return null;
		}
	}
}

public class DBCchangeEquipPeopleIds : DBCommandBase {
	public DBCchangeEquipPeopleIds(DatabaseManager dbm, int dinoId, List<int> equipPeopleIds) : base(dbm) {
		priority = 100;
		targetAPI = "DinoAction/changeEquipPeopleIds";
		apiDebugCode = "DCEP";
		data["dinoId"] = dinoId;
		// The List is round-tripped through JSON text to become a JSON array, so an empty slot's
		// -1 stays at its index.
		data["equipPeopleIds"] = JsonMapper.ToObject(new JsonReader(JsonMapper.ToJson(equipPeopleIds)));
	}
}
