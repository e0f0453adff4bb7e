/*
 * Tells the server to give up people keeping: the command carries nothing beyond its endpoint, and
 * the extension queues it and returns one frame later without reading the result.
 */
using UnityEngine;
using LitJson;

[APItype.InformServerWithoutACK]
public static class DBCgiveUpPeopleKeepingExt
{
	public static System.Collections.IEnumerator giveUpPeopleKeeping(this DatabaseManager dbm)
	{
		DBCgiveUpPeopleKeeping giveUpPeopleKeeping = new DBCgiveUpPeopleKeeping(dbm);
		dbm.commandQueue.push(giveUpPeopleKeeping);
		yield return null;
	}
};

public class DBCgiveUpPeopleKeeping : DBCommandBase {
	public DBCgiveUpPeopleKeeping(DatabaseManager dbm) : base(dbm) {
		priority = 100;
		targetAPI = "PeopleAction/giveUpPeopleKeeping";
		apiDebugCode = "PGPK";
	}
}
