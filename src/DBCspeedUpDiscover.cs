/*
 * Spends soul gems to finish an exploration early and returns the granted gifts. The extension
 * queues the command, waits for completion, then passes the items to resultItem. Apart from the
 * extra soulGem field and the endpoint, it matches the end-of-discover command.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;

[APItype.RequestingData]
public static class DBCspeedUpDiscoverExt {
    public static IEnumerator speedupExplore(this DatabaseManager dbm, int discoverId, int dinoId, int soulGem, Action<ItemInfoObject[]> resultItem) {
        DBCspeedUpDiscover speedupExplore = new DBCspeedUpDiscover(dbm, discoverId, dinoId, soulGem);
        dbm.commandQueue.push(speedupExplore);

        while(speedupExplore.executing != DBCommandBase.Status.completed) {
            yield return null;
        }
        // resultItem is null after a failure or a response without "gifts"; the callback must
        // accept that.
        resultItem(speedupExplore.resultItem);     
    }
}

public class DBCspeedUpDiscover : DBCommandBase {
    public ItemInfoObject[] resultItem;

    public DBCspeedUpDiscover(DatabaseManager dbm, int discoverId, int dinoId, int soulGem)
        :base(dbm) {
        priority = 100;
        targetAPI = "TribalAction/speedUpDiscover";
        apiDebugCode = "TSDV";

        data["discoverId"] = discoverId;
        data["dinoId"] = dinoId;
        data["soulGem"] = soulGem;
    }

    public override IEnumerator execute() {
        executing = Status.executing;
        
        yield return dbm.StartCoroutine(send());

        // handle result
        if(result.isSuccess && ((IDictionary)result.data).Contains("gifts")) {
        	// One item per gift in response order, with -1 as the fallback for type and amount.
        	resultItem = new ItemInfoObject[result.data["gifts"].Count];
        	// The loop is bound by the array just sized from the gift count.
        	for (int i=0; i<resultItem.Length; ++i) {
        		resultItem[i] = new ItemInfoObject(
					JsonToValue.Int(result.data["gifts"][i], "type", -1),
        			JsonToValue.Int(result.data["gifts"][i], "amount", -1),
					1
				);
        	}
        }

        // Set last, so the waiting extension reads resultItem only after parsing is done.
        executing = Status.completed;
    }
}
