/*
 * Sends a person's equipment to the server without waiting: the extension queues the command and
 * resumes one frame later, and the constructor packs the person id and equipment slots.
 */
using UnityEngine;
using LitJson;

[APItype.InformServerWithoutACK]
public static class DBCchangePeopleEquipmentsExt
{
	public static System.Collections.IEnumerator changePeopleEquipments(this DatabaseManager dbm, People pio)
	{
		DBCchangePeopleEquipments changePeopleEquipments = new DBCchangePeopleEquipments(dbm,pio);
		dbm.commandQueue.push(changePeopleEquipments);
		yield return null;
	}
};

public class DBCchangePeopleEquipments : DBCommandBase {
	public DBCchangePeopleEquipments(DatabaseManager dbm, People pio) : base(dbm) {
		priority = 100;
		targetAPI = "PeopleAction/changePeopleEquipments";
		apiDebugCode = "PCPE";
		
		data["peopleId"] = pio.id;
		data["equipments"] = new JsonData();
		// Only slots 0 to 2 are sent, so pio.equipments must hold at least three entries or the
		// indexer throws.
		for(int i=0;i<3;i++)
		{
			data["equipments"].Add(pio.equipments[i]);
		}
	}
}
