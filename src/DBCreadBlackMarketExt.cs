/*
 * Loads the black market listing, or resets it when forceRefresh is true, and rebuilds the
 * manager's goods list and reset time from the reply. The extension only queues the command and
 * waits for completion; callers read the results from dbm.
 */
using LitJson;
using System.Collections;
using System.Collections.Generic;

[APItype.RequestingData]
public static class DBCreadBlackMarketExt {
    public static IEnumerator readMarketData(this DatabaseManager dbm , bool forceRefresh = false) {
        var readMarketData = new DBCreadBlackMarket(dbm , forceRefresh);
        dbm.commandQueue.push(readMarketData);
        while (readMarketData.executing != DBCommandBase.Status.completed) {
            yield return null;
        }
    }
}

public class DBCreadBlackMarket : DBCommandBase {
    public DBCreadBlackMarket(DatabaseManager dbm , bool forceRefresh) : base(dbm) {
        priority = Priority.senBlackMarketInfo;
        // forceRefresh picks the endpoint: true calls resetBlackMarket, false calls
        // readBlackMarket; both replies are parsed the same way.
        if (forceRefresh) {
            targetAPI = "TribalAction/resetBlackMarket";
        }
        else {
            targetAPI = "TribalAction/readBlackMarket";
        }
        apiDebugCode = "TRBM";
    }
    public override IEnumerator execute() {
        executing = Status.executing;
        yield return dbm.StartCoroutine(send());
        if (result.isSuccess) {
            dbm.lasetMarketResetTime = JsonToValue.Long(result.data["blackMarket"] , "resetTime");
            // Cleared before refilling so old goods never mix with new ones; on a failed reply the
            // old list and reset time are left as they were.
            dbm.marketGoods.Clear();
            for (int i = 0 ; i < result.data["blackMarket"]["itemIdList"].Count ; i++) {
                dbm.marketGoods.Add(new MarketItemInfoObject(result.data["blackMarket"]["itemIdList"][i]));
            }
        }
        executing = Status.completed;
    }
}
