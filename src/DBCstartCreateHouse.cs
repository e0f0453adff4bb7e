using System.Collections;
using System.Collections.Generic;
using LitJson;

[APItype.InformServerWithoutACK]
public static class DBCstartCreateHouseExt {
    /// <summary>
    /// Queued without waiting; the caller continues one frame later.
    /// </summary>
    public static IEnumerator startCreateHosue(this DatabaseManager dbm, Tower tower) {
        DBCstartCreateHosue startCreateHosue = new DBCstartCreateHosue(dbm, tower);
        dbm.commandQueue.push(startCreateHosue);

        yield return null;
    }
}

#if false // a second copy that sends less: DBCstartCreateHosue.cs holds the one built
public class DBCstartCreateHosue : DBCommandBase {
    
    public DBCstartCreateHosue(DatabaseManager dbm, Tower tower)
        :base(dbm) {
        priority = 100;
        targetAPI = "TribalAction/startCreateHouse";
        // Same debug code as speedUpCreateHouse, so logs cannot tell the two apart.
        apiDebugCode = "TSCH";

        data["house"] = new JsonData();
        data["house"]["id"] = tower.id;
    }
}
#endif
