/*
 * Moves a person to another house and waits for the server. A failure runs
 * SystemDialog.confirmDialog and then DatabaseManager.softRestart, except when the error type is
 * houseIsDamaged, which is left to the caller. The optional setResult then receives the response.
 */
using UnityEngine;
using LitJson;

[APItype.InformServerWithACK]
public static class DBCpeopleChangeHouseExt
{
	public static System.Collections.IEnumerator peopleChangeHouse(this DatabaseManager dbm,People pio, int newHouseID,System.Action<ResponseType> setResult = null)
	{
		DBCpeopleChangeHouse peopleChangeHouse = new DBCpeopleChangeHouse(dbm,pio,newHouseID);
		dbm.commandQueue.push(peopleChangeHouse);
		while( peopleChangeHouse.executing != DBCommandBase.Status.completed ) {
			yield return null;
		}

		if (!peopleChangeHouse.result.isSuccess && peopleChangeHouse.result.type != (int)ResponseType.ErrorType.houseIsDamaged) {
			yield return dbm.StartCoroutine (SystemDialog.confirmDialog(peopleChangeHouse.getErrorMessage (), string.Empty));
			DatabaseManager.softRestart ();
		}

		// setResult may be omitted; when given, it runs after any dialog and restart call, for
		// success and failure alike.
		if (setResult != null)
			setResult.Invoke(peopleChangeHouse.result);
	}
};

public class DBCpeopleChangeHouse : DBCommandBase {
	public DBCpeopleChangeHouse(DatabaseManager dbm, People pio, int newHouseID) : base(dbm) {
		priority = 100;
		targetAPI = "PeopleAction/peopleChangHouse";
		apiDebugCode = "PPCH";
		
		data["people"] = new JsonData();
		data["people"]["id"] = pio.id;
		data["people"]["houseId"] = newHouseID;
	}
}
