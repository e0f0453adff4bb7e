/*
 * Queues a command that ends a tribal event for the given friend and options, then returns after
 * one frame without waiting for it to run.
 */
using System.Collections;

[APItype.InformServerWithoutACK]
public static class DBCendTribalEventExt {
	public static IEnumerator endTribalEvent(this DatabaseManager dbm, int friendID, int eventType, bool acceptBuying, int resourceType) {
		DBCendTribalEvent endTribalEvent = new DBCendTribalEvent(dbm, friendID, eventType, acceptBuying, resourceType);
		dbm.commandQueue.push(endTribalEvent);
		yield return null;
	}
}
