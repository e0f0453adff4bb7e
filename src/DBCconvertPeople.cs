/*
 * Queues a request to convert a person, identified by a create-setting id, and returns after one
 * frame without checking the outcome; the command only fills the payload and names the endpoint.
 */
using UnityEngine;
using LitJson;

[APItype.InformServerWithoutACK]
public static class DBCconvertPeopleExt
{
	public static System.Collections.IEnumerator convertPeople(this DatabaseManager dbm, int itemID)
	{
		DBCconvertPeople convertPeople = new DBCconvertPeople(dbm,itemID);
		dbm.commandQueue.push(convertPeople);
		yield return null;
	}
};

public class DBCconvertPeople : DBCommandBase {
	public DBCconvertPeople(DatabaseManager dbm, int itemID) : base(dbm) {
		priority = 100;
		targetAPI = "PeopleAction/convertPeople";
		apiDebugCode = "PACP";
		
		data["peopleCreateSettingId"] = itemID;
	}
}
