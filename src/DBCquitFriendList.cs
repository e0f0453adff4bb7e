/*
 * Queues an empty PvpAction/quitFriendList request. The extension yields a single frame and
 * returns, leaving the command to run in the queue with no result read back here.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

[APItype.InformServerWithoutACK]
public static class DBCquitFriendListExt {
    public static IEnumerator quitFriendList(this DatabaseManager dbm){
        DBCquitFriendList quitFriendList = new DBCquitFriendList(dbm);
        dbm.commandQueue.push(quitFriendList);
        yield return null;
    }
}

public class DBCquitFriendList : DBCommandBase {
    public DBCquitFriendList(DatabaseManager dbm) : base(dbm){
        priority = 100;
        targetAPI = "PvpAction/quitFriendList";
        apiDebugCode = "PQFL";

    }
}
