/*
 * Queues an empty PvpAction/pvpFriendCost request when spendFPforVsFriend is called. The coroutine
 * yields one frame and ends without waiting for the reply or checking it.
 */
using System.Collections;
using UnityEngine;
using LitJson;

[APItype.InformServerWithoutACK]
public static class DBCpvpFriendCostExt{
    public static IEnumerator spendFPforVsFriend(this DatabaseManager dbm){
        DBCpvpFriendCost spendFPforVsFriend = new DBCpvpFriendCost(dbm);
        dbm.commandQueue.push(spendFPforVsFriend);
        yield return null;

    }

}

public class DBCpvpFriendCost : DBCommandBase {
    public DBCpvpFriendCost(DatabaseManager dbm) : base(dbm){
        priority = 100;
        targetAPI = "PvpAction/pvpFriendCost";
        apiDebugCode = "PCFC";

    }
}
