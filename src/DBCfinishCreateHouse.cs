/*
 * Tells the server a tower's house construction is finished. It sends only the tower id.
 */
using System.Collections;
using System.Collections.Generic;
using LitJson;

[APItype.InformServerWithoutACK]
public static class DBCfinishCreateHouseExt {
    public static IEnumerator finishCreateHosue(this DatabaseManager dbm, Tower tower) {
        DBCfinishCreateHosue finishCreateHosue = new DBCfinishCreateHosue(dbm, tower);
        dbm.commandQueue.push(finishCreateHosue);

        // Does not wait for the command; the caller resumes one frame later with no result.
        yield return null;
    }
}

public class DBCfinishCreateHosue : DBCommandBase {
    
    public DBCfinishCreateHosue(DatabaseManager dbm, Tower tower)
        :base(dbm) {
        priority = 100;
        targetAPI = "TribalAction/finishCreateHouse";
        apiDebugCode = "TFCH";

        data["house"] = new JsonData();
        data["house"]["id"] = tower.id;
    }
}
