/*
 * Starts producing an evolution item, paying with the given resource type. The caller waits until
 * the queued command is completed.
 */
using System.Collections;
using System.Collections.Generic;

[APItype.InformServerWithACK]
public static class DBCproduceEvoItemExt {
    public static IEnumerator produceEvoItem(this DatabaseManager dbm, int profitType, int resourceType) {
        DBCproduceEvoItem produceEvoItem = new DBCproduceEvoItem(dbm, profitType, resourceType);
        dbm.commandQueue.push(produceEvoItem);

        while(produceEvoItem.executing != DBCommandBase.Status.completed) {
            yield return null;
        }        
    }
}

public class DBCproduceEvoItem : DBCommandBase {
    public DBCproduceEvoItem(DatabaseManager dbm,
		int profitType, int resourceType)
        :base(dbm) {
        priority = 100;
        targetAPI = "TribalAction/produceEvoItem";
        apiDebugCode = "TPEI";

        // The profitType argument is sent as the item id.
        data["evoItemId"] = profitType;
        data["resourceType"] = resourceType;
    }
}
