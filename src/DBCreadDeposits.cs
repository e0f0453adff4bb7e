/*
 * Fetches deposit records through the readDeposits endpoint and rebuilds the shop's store event
 * list from them. It also refreshes member cash info. The extension method only waits for
 * completion and shows no error dialog.
 */
using UnityEngine;
using System.Collections;

[APItype.RequestingData]
public static class DBCreadDepositsExt
{
	public static IEnumerator readStoreEventProgress(this DatabaseManager dbm)
	{
		DBCreadDeposits readStoreEventProgress = new DBCreadDeposits(dbm);
        
		dbm.commandQueue.push(readStoreEventProgress);
        while (readStoreEventProgress.executing != DBCommandBase.Status.completed) {
            yield return null;
        }
	}
}

public class DBCreadDeposits : DBCommandBase
{
	public DBCreadDeposits(DatabaseManager dbm) : base(dbm)
	{
		this.priority = 100;
		this.targetAPI = "MessageAction/readDeposits";
		this.apiDebugCode = "RSEP";
	}
    
	public override IEnumerator execute()
	{
		this.executing = Status.executing;
		yield return this.dbm.StartCoroutine(this.send());

		if (this.result.isSuccess) {
			// Cleared before rebuilding, so the list holds only the latest reply's entries. On
			// failure the old list is kept.
			this.dbm.shop.storeEvents.Clear();
			for (int i = 0; i < this.result.data["deposit"].Count; ++i) {
				this.dbm.shop.storeEvents.Add(new StoreEventDynamicInfoObejct(this.result.data["deposit"][i]));
			}

			this.dbm.shop.parseMemberCashInfo(this.result.data);
		}

		this.executing = Status.completed;
	}
}
