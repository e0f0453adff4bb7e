/*
 * Queues a black-market purchase for a field and resource type without waiting for it: the
 * extension builds the command, pushes it onto the manager's command queue and yields once, so
 * callers resume before the server answers.
 */
using LitJson;
using System.Collections;
using System.Collections.Generic;

[APItype.InformServerWithoutACK]
public static class DBCbuyBlackMarketItemExt {
    public static IEnumerator purchaseMarketItem(this DatabaseManager dbm , int fieldID , int resourceType) {
        var buyBlackMarketItem = new DBCbuyBlackMarketItem(dbm , fieldID , resourceType);
        dbm.commandQueue.push(buyBlackMarketItem);
        yield return null;
    }
}

public class DBCbuyBlackMarketItem : DBCommandBase {
    public DBCbuyBlackMarketItem(DatabaseManager dbm , int fieldID , int resourceType) : base(dbm) {
        priority = Priority.senBlackMarketInfo;
        targetAPI = "TribalAction/buyBlackMarketItem";
        apiDebugCode = "TRBM";
        data["field"] = fieldID;
        data["resourceType"] = resourceType;
    }
}
