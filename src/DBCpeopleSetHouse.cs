/*
 * Assigns a person to a house on the server and writes the server-issued id back to the People
 * object; the extension waits for completion so the caller sees the new id.
 */
using UnityEngine;
using LitJson;

[APItype.RequestingData]
public static class DBCpeopleSetHosueExt
{
	public static System.Collections.IEnumerator peopleSetHouse(this DatabaseManager dbm,People pio, int houseID)
	{
		DBCpeopleSetHouse peopleSetHouse = new DBCpeopleSetHouse(dbm,pio,houseID);
		dbm.commandQueue.push(peopleSetHouse);
		while( peopleSetHouse.executing != DBCommandBase.Status.completed ) {
			yield return null;
		}
	}
};

public class DBCpeopleSetHouse : DBCommandBase {
	People targetPeople;
	
	public DBCpeopleSetHouse(DatabaseManager dbm, People pio, int houseID) : base(dbm) {
		priority = 100;
		targetAPI = "PeopleAction/peopleSetHouse";
		apiDebugCode = "PPSH";
		
		targetPeople = pio;
		// The whole serialized person is sent, with houseId overwritten by the target house.
		data["people"] = pio.ToObject();
		data["people"]["houseId"] = houseID;
	}
	public override System.Collections.IEnumerator execute()
	{
		executing = Status.executing;
		yield return dbm.StartCoroutine(  this.send() );
		if(this.result.isSuccess)
		{
			// A reply without an id field stores -1.
			targetPeople.setId( JsonToValue.Int(result.data, "id" , -1) );
		}
		executing = Status.completed;
	}
};
