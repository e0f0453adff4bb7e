/*
 * Sends a person's current nickname with its id and returns one frame after queueing, so the
 * caller neither waits for nor learns the server's response.
 */
using UnityEngine;
using LitJson;

[APItype.InformServerWithoutACK]
public static class DBCupdatePeopleNicknameExt
{
	public static System.Collections.IEnumerator updatePeopleNickname(this DatabaseManager dbm,People pio)
	{
		DBCupdatePeopleNickname updatePeopleNickname = new DBCupdatePeopleNickname(dbm,pio);
		dbm.commandQueue.push(updatePeopleNickname);
		yield return null;
	}
};

public class DBCupdatePeopleNickname : DBCommandBase {
	public DBCupdatePeopleNickname(DatabaseManager dbm, People pio) : base(dbm) {
		priority = 100;
		targetAPI = "PeopleAction/updatePeopleNickname";
		apiDebugCode = "PUPN";
		
		data["peopleId"] = pio.id;
		data["nickname"] = pio.nickname;
	}
}
