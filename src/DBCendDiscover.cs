/*
 * Ends an exploration for a given discover and dino id and returns the gifts the server grants.
 * The extension queues the command, waits for completion, then passes the parsed items to
 * resultItem. The command overrides execute to send the request and turn the "gifts" array into
 * ItemInfoObject entries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;

[APItype.RequestingData]
public static class DBCendDiscoverExt {
    public static IEnumerator endExplore(this DatabaseManager dbm, int discoverId, int dinoId, Action<ItemInfoObject[]> resultItem) {
        DBCendDiscover endExplore = new DBCendDiscover(dbm, discoverId, dinoId);
        dbm.commandQueue.push(endExplore);

        while(endExplore.executing != DBCommandBase.Status.completed) {
            yield return null;
        }
        // resultItem is still null if the request failed or the response had no "gifts", so the
        // callback must accept null.
        resultItem(endExplore.resultItem);       
    }
}

public class DBCendDiscover : DBCommandBase {
    /// <summary>
    /// Filled only by execute after a successful response.
    /// </summary>
    public ItemInfoObject[] resultItem;

    public DBCendDiscover(DatabaseManager dbm, int discoverId, int dinoId)
        :base(dbm) {
        priority = 100;
        targetAPI = "TribalAction/endDiscover";
        apiDebugCode = "TEDC";

        data["discoverId"] = discoverId;
        data["dinoId"] = dinoId;
    }

    public override IEnumerator execute() {
        executing = Status.executing;
        
        // Waits for the whole request to finish before the response is read.
        yield return dbm.StartCoroutine(send());

        // handle result
        if(result.isSuccess && ((IDictionary)result.data).Contains("gifts")) {
        	// One item per gift, in response order; type and amount fall back to -1 when absent,
        	// with a count of 1 passed as the third argument.
        	resultItem = new ItemInfoObject[result.data["gifts"].Count];
        	for (int i=0; i<resultItem.Length; ++i) {
        		resultItem[i] = new ItemInfoObject(
					JsonToValue.Int(result.data["gifts"][i], "type", -1),
        			JsonToValue.Int(result.data["gifts"][i], "amount", -1),
					1
				);
        	}
        }

        executing = Status.completed;
    }
}
