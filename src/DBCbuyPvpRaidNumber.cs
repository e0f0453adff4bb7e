/*
 * Sends an empty request to PvpAction/buyPvpRaidNum through the command queue. The extension
 * returns after one frame, so the caller gets no result and this code never inspects the outcome.
 */
using UnityEngine;
using System.Collections;
using LitJson;

[APItype.InformServerWithoutACK]
public static class DBCbuyPvpRaidNumberExt
{
    public static IEnumerator buyPvpRaidNumber(this DatabaseManager dbm)
    {
        // API送信用のコマンドを作って
        DBCbuyPvpRaidNumber dbCommand = new DBCbuyPvpRaidNumber(dbm);

        // コマンドの実行をお願いする
        dbm.commandQueue.push(dbCommand);

        yield return null;
    }
}
public class DBCbuyPvpRaidNumber : DBCommandBase
{
    public DBCbuyPvpRaidNumber (DatabaseManager dbm) : base (dbm)
    {
        priority = 100;
        targetAPI = "PvpAction/buyPvpRaidNum";
        apiDebugCode = "BPRD";
    }
}
