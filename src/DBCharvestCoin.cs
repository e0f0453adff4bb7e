/*
 * Reports coins harvested from a house and returns the server's response through setResult after
 * the queued command completes. The body groups houseId and the coin amount under "harvest".
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;

[APItype.InformServerWithoutACK]
public static class DBCharvestCoinExt {
    public static IEnumerator harvestCoin(this DatabaseManager dbm, 
                                          int houseID, int profit,
                                          Action<ResponseType> setResult) {
        DBCharvestCoin harvestCoin = new DBCharvestCoin(dbm, houseID, profit);
        dbm.commandQueue.push(harvestCoin);

        while(harvestCoin.executing != DBCommandBase.Status.completed) {
            yield return null;
        }
        // Invoked on failure as well; callers must inspect the response themselves.
        setResult(harvestCoin.result);
    }
}

public class DBCharvestCoin : DBCommandBase {
    
    public DBCharvestCoin(DatabaseManager dbm, 
                          int houseID, int profit)
        :base(dbm) {
        priority = 100;
        targetAPI = "TribalAction/harvestCoin";
        apiDebugCode = "THVC";

        // The profit argument is sent under the key "harvestCoin".
        data["harvest"] = new JsonData();
        data["harvest"]["houseId"] = houseID;
        data["harvest"]["harvestCoin"] = profit;
    }
}
