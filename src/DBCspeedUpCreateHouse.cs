/*
 * Spends soul gems to speed up a tower's house construction and waits until the queued command is
 * completed.
 */
using System.Collections;
using System.Collections.Generic;
using LitJson;

[APItype.InformServerWithACK]
public static class DBCspeedUpCreateHouseExt {
    public static IEnumerator speedUpCreateHouse(this DatabaseManager dbm, Tower tower, int soulGem) {
        DBCspeedUpCreateHouse speedUpCreateHouse = new DBCspeedUpCreateHouse(dbm, tower, soulGem);
        dbm.commandQueue.push(speedUpCreateHouse);

        while(speedUpCreateHouse.executing != DBCommandBase.Status.completed) {
            yield return null;
        }
    }
}

public class DBCspeedUpCreateHouse : DBCommandBase {
    
    public DBCspeedUpCreateHouse(DatabaseManager dbm, Tower tower, int soulGem)
        :base(dbm) {
        priority = 100;
        targetAPI = "TribalAction/speedUpCreateHouse";
        apiDebugCode = "TSCH";

        
        // Only the tower id goes under "house".
        data["house"] = new JsonData();        
        data["house"]["id"] = tower.id;
        
        // The gem amount sits at the top level, beside "house".
        data["soulGem"] = soulGem;
    }
}
