/*
 * Reports a finished friend match. The extension queues a command whose payload nests the match id
 * and result code under pvpSet, then yields once without waiting for the reply.
 */
using System.Collections;
using UnityEngine;
using LitJson;

[APItype.InformServerWithoutACK]
public static class DBCendFriendPVPExt
{
    public static IEnumerator endFriendPvP(this DatabaseManager dbm, long pvpID, int result)
    {
        // API送信用のコマンドを作って
        DBCendFriendPVP dbCommand = new DBCendFriendPVP(dbm, pvpID, result);

        // コマンドの実行をお願いする
        dbm.commandQueue.push(dbCommand);

        yield return null;
    }
}
public class DBCendFriendPVP : DBCommandBase
{
    public DBCendFriendPVP(DatabaseManager dbm, long pvpID, int result)
        : base(dbm)
    {
        priority = 100;
        targetAPI = "PvpAction/endFriendPvp";
        apiDebugCode = "PEFP";

		// pvpSet must exist as a JsonData object before its id and result keys can be set on it.
		data["pvpSet"] = new JsonData ();
        data["pvpSet"]["id"] = pvpID;
        data["pvpSet"]["result"] = result;

    }
}
