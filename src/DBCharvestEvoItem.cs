/*
 * Asks the server to harvest an evolution item and waits until the queued command is completed.
 */
using System.Collections;
using System.Collections.Generic;

[APItype.InformServerWithACK]
public static class DBCharvestEvoItemExt {
    public static IEnumerator harvestEvoItem(this DatabaseManager dbm, int profitType) {
        DBCharvestEvoItem harvestEvoItem = new DBCharvestEvoItem(dbm, profitType);
        dbm.commandQueue.push(harvestEvoItem);

        while(harvestEvoItem.executing != DBCommandBase.Status.completed) {
            yield return null;
        }        
    }
}

public class DBCharvestEvoItem : DBCommandBase {
    public DBCharvestEvoItem(DatabaseManager dbm,
        int profitType)
        :base(dbm) {
        priority = 100;
        targetAPI = "TribalAction/harvestEvoItem";
        apiDebugCode = "THEI";

        // The profitType argument is sent as the item id.
        data["evoItemId"] = profitType;
    }
}
