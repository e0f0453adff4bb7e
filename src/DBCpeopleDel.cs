/*
 * Queues deletion of one person, sending only its id nested under people, and returns after one
 * frame without waiting for or checking the server reply.
 */
using UnityEngine;
using LitJson;

[APItype.InformServerWithoutACK]
public static class DBCpeopleDelExt
{
	public static System.Collections.IEnumerator peopleDel(this DatabaseManager dbm,People pio)
	{
		DBCpeopleDel peopleDel = new DBCpeopleDel(dbm,pio);
		dbm.commandQueue.push(peopleDel);
		yield return null;
	}
};

public class DBCpeopleDel : DBCommandBase {
	public DBCpeopleDel(DatabaseManager dbm, People pio) : base(dbm) {
		priority = 100;
		targetAPI = "PeopleAction/peopleDel";
		apiDebugCode = "PPDL";
		
		data["people"] = new JsonData();
		data["people"]["id"] = pio.id;
	}
}
