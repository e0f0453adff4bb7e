/*
 * Asks the server to draw gifts and passes them to a callback: drawGifts queues a DBCdrawGifts,
 * waits each frame until its execute marks it completed, then hands on the gifts array that
 * execute filled from the reply.
 */
using System;
using System.Collections;
using LitJson;

[APItype.RequestingData]
public static class DBCdrawGiftsExt {
	/// <summary>
	/// Draws drawCount gifts of the draw drawId (summon), paid with resourceType; the callback gets
	/// the gifts (none on failure). forceItem asks for items only.
	/// </summary>
	public static IEnumerator drawGifts(this DatabaseManager dbm, int drawId, int drawCount, int resourceType, Action<ItemInfoObject[]> getGifts, bool forceItem) {
		DBCdrawGifts drawGifts = new DBCdrawGifts(dbm, drawId, drawCount, resourceType, forceItem);
		dbm.commandQueue.push(drawGifts);
		while (drawGifts.executing != DBCommandBase.Status.completed) {
			yield return null;
		}
		getGifts(drawGifts.gifts);
	}
}

public class DBCdrawGifts : DBCommandBase {
	/// <summary>
	/// Starts empty, so a failed call or a reply without "gifts" hands the callback a zero-length
	/// array, not null.
	/// </summary>
	public ItemInfoObject[] gifts = new ItemInfoObject[0];

	public DBCdrawGifts(DatabaseManager dbm, int drawId, int drawCount, int resourceType, bool forceItem) : base(dbm) {
		priority = 100;
		targetAPI = "TribalAction/drawGifts";
		apiDebugCode = "TDRG";
		data["drawId"] = drawId;
		data["drawCount"] = drawCount;
		data["resourceType"] = resourceType;
		data["forceItem"] = forceItem;
	}

	public override IEnumerator execute() {
		executing = Status.executing;
		yield return dbm.StartCoroutine(send());

		if (result.isSuccess && result.data != null && result.data.Contains("gifts")) {
			// A "gifts" list of 3 entries gives a length-3 array, each entry built by
			// ItemInfoObject from its JSON.
			gifts = new ItemInfoObject[result.data["gifts"].Count];
			for (int i = 0; i < gifts.Length; i++) {
				gifts[i] = new ItemInfoObject(result.data["gifts"][i]);
			}
		}
		executing = Status.completed;
	}
}
