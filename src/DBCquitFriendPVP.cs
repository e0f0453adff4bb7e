/*
 * Sends PvpAction/quitFriendPvp with no payload through the command queue. The caller continues
 * after one frame, before the request has necessarily been sent or answered.
 */
using System.Collections;
using UnityEngine;
using LitJson;

[APItype.InformServerWithoutACK]
public static class DBCquitFriendPVPExt
{
    public static IEnumerator quitFriendPvP(this DatabaseManager dbm)
    {
        // API送信用のコマンドを作って
        DBCquitFriendPVP dbCommand = new DBCquitFriendPVP(dbm);

        // コマンドの実行をお願いする
        dbm.commandQueue.push(dbCommand);

        yield return null;
    }
}
public class DBCquitFriendPVP : DBCommandBase
{
    public DBCquitFriendPVP(DatabaseManager dbm)
        : base(dbm)
    {
        priority = 100;
        targetAPI = "PvpAction/quitFriendPvp";
        apiDebugCode = "PQFP";

    }
}
