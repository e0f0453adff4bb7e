/*
 * Queues a request to PvpAction/buyNationWar with an empty payload. The extension pushes the
 * command and yields once, without waiting for or checking the server's reply.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

[APItype.InformServerWithoutACK]
public static class DBCbuyNationWarExt{
    public static IEnumerator buyNationWar(this DatabaseManager dbm){
        DBCbuyNationWar dbCommand = new DBCbuyNationWar(dbm);
        dbm.commandQueue.push(dbCommand);
        yield return null;
    }
}

public class DBCbuyNationWar : DBCommandBase{
    public DBCbuyNationWar (DatabaseManager dbm) : base(dbm) {
        priority = 100;
        targetAPI = "PvpAction/buyNationWar";
        apiDebugCode = "BNWM";
    }
}
