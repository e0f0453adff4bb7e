/*
 * Asks the server to create a space at a house position, paid with the given resource type, and
 * copies the id the server assigns onto the house given to the constructor. The extension waits
 * for completion without checking success.
 */
using System.Collections;

[APItype.InformServerWithACK]
public static class DBCcreateSpaceExt {
	public static IEnumerator createSpace(this DatabaseManager dbm, HouseDynamicInfoObject targetSpace, int resourceType) {
		DBCcreateSpace createSpace = new DBCcreateSpace(dbm, targetSpace, resourceType);
		dbm.commandQueue.push(createSpace);
		while (createSpace.executing != DBCommandBase.Status.completed) {
			yield return null;
		}
	}
}

public class DBCcreateSpace : DBCommandBase {

	private HouseDynamicInfoObject targetHouse;

	public DBCcreateSpace(DatabaseManager dbm, HouseDynamicInfoObject targetSpace, int resourceType) : base(dbm) {
		priority = Priority.High;
		targetAPI = "TribalAction/createSpace";
		apiDebugCode = "CTSP";

		targetHouse = targetSpace;
		data["house"] = new LitJson.JsonData();
		data["house"]["positionID"] = targetSpace.positionID;
		data["resourceType"] = resourceType;
	}

	public override IEnumerator execute() {
		executing = Status.executing;
		yield return dbm.StartCoroutine(send());

		// Reads house from the response only when the reply carries it.
		if (result.data != null && result.data.IsObject && ((IDictionary)result.data).Contains("house")) {
			// The id is taken from the reply without checking result.isSuccess. A house object
			// lacking an id sets targetHouse.id to -1.
			targetHouse.id = LitJson.JsonToValue.Int(result.data["house"], "id", -1);
		}

		executing = Status.completed;
	}
}
