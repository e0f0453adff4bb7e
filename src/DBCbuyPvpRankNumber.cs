/*
 * Pushes an empty PvpAction/buyPvpRankNum command onto dbm's queue. The caller resumes one frame
 * later, before any reply is known, and no success or failure is read back here.
 */
using UnityEngine;
using System.Collections;
using LitJson;

[APItype.InformServerWithoutACK]
public static class DBCbuyPvpRankNumberExt
{
    public static IEnumerator buyPvpRankNumber(this DatabaseManager dbm)
    {
        // API送信用のコマンドを作って
        DBCbuyPvpRankNumber dbCommand = new DBCbuyPvpRankNumber(dbm);
        
        // コマンドの実行をお願いする
        dbm.commandQueue.push(dbCommand);
        
        yield return null;
    }
}
public class DBCbuyPvpRankNumber : DBCommandBase
{
    public DBCbuyPvpRankNumber (DatabaseManager dbm) : base (dbm)
    {
        priority = 100;
        targetAPI = "PvpAction/buyPvpRankNum";
        apiDebugCode = "BPRK";
    }
}
