/// <summary>
/// Builds a request to end a tribal event, sending the accept-buying flag, friend member id, event
/// type and resource type.
/// </summary>
public class DBCendTribalEvent : DBCommandBase {
	public DBCendTribalEvent(DatabaseManager dbm, int friendID, int eventType, bool acceptBuying, int resourceType) : base(dbm) {
		priority = 100;

		targetAPI = "TribalAction/endTribalEvent";
		apiDebugCode = "ETEV";

		data["accept"] = acceptBuying;
		data["memberId"] = friendID;
		data["eventId"] = eventType;
		data["resourceType"] = resourceType;
	}
}
