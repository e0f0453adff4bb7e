/*
 * Spends soul gems to speed up an evolution item harvest and waits until the queued command is
 * completed.
 */
using System.Collections;
using System.Collections.Generic;
using LitJson;

[APItype.InformServerWithACK]
public static class DBCspeedUpHarvestEvoItemExt {
    public static IEnumerator speedUpHarvestEvoItem(this DatabaseManager dbm, int profitType, int soulGem) {
        DBCspeedUpHarvestEvoItem speedUpHarvestEvoItem = new DBCspeedUpHarvestEvoItem(dbm, profitType, soulGem);
        dbm.commandQueue.push(speedUpHarvestEvoItem);

        while(speedUpHarvestEvoItem.executing != DBCommandBase.Status.completed) {
            yield return null;
        }        
    }
}

public class DBCspeedUpHarvestEvoItem : DBCommandBase {
    public DBCspeedUpHarvestEvoItem(DatabaseManager dbm,
        int profitType, int soulGem)
        :base(dbm) {
        priority = 100;
        targetAPI = "TribalAction/speedUpHarvestEvoItem";
        apiDebugCode = "SHEI";

        // The profitType argument is sent as the item id, with the gem amount beside it.
        data["evoItemId"] = profitType;
        data["soulGem"] = soulGem;
    }
}
