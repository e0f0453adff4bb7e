/*
 * Sends a tower's new photo choice to the server. The extension method builds the command and
 * pushes it on the database manager's command queue. It then yields one frame at a time until the
 * command's status is completed. The request body nests the house id and photoID under "house" and
 * puts resourceType at the top level.
 */
using System.Collections;
using System.Collections.Generic;
using LitJson;

[APItype.InformServerWithACK]
public static class DBCbuyHousePhotoExt {
    public static IEnumerator buyHousePhoto(this DatabaseManager dbm, Tower tower, int skinID, int resourceType, int cost) {
        DBCbuyHousePhoto buyHousePhoto = new DBCbuyHousePhoto(dbm, tower, skinID, resourceType, cost);
        dbm.commandQueue.push(buyHousePhoto);

        // Blocks the calling coroutine until the command has run; no response data is read
        // afterwards.
        while(buyHousePhoto.executing != DBCommandBase.Status.completed) {
            yield return null;
        }
    }
}

public class DBCbuyHousePhoto : DBCommandBase {
    
    public DBCbuyHousePhoto(DatabaseManager dbm, Tower tower, int skinID, int resourceType, int cost)
        :base(dbm) {
        priority = 100;
        targetAPI = "TribalAction/buyHousePhoto";
        apiDebugCode = "TBHP";

        // The nested object must be created before its keys are set.
        data["house"] = new JsonData();
        data["house"]["id"] = tower.id;
        data["house"]["photoID"] = skinID;
        
        data["resourceType"] = resourceType;
    }
}
