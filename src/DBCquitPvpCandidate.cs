/*
 * Queues an empty request to PvpAction/quitCandidate and lets the caller go on after one frame.
 * Nothing here waits for completion or reacts to a failed call.
 */
using System.Collections;
using UnityEngine;
using LitJson;

[APItype.InformServerWithoutACK]
public static class DBCquitPvpCandidateExt
{
    public static IEnumerator quitPvpCandidate(this DatabaseManager dbm)
    {
        // API送信用のコマンドを作って
        DBCquitPvpCandidate dbCommand = new DBCquitPvpCandidate(dbm);
        
        // コマンドの実行をお願いする
        dbm.commandQueue.push(dbCommand);
        
        yield return null;
    }
}
public class DBCquitPvpCandidate : DBCommandBase
{
    public DBCquitPvpCandidate(DatabaseManager dbm) : base(dbm)
    {
        priority = 100;
        targetAPI = "PvpAction/quitCandidate";
        apiDebugCode = "PQCD";
    }
}
