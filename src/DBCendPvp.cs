/*
 * Ends a PvP battle and waits for the server's answer. The extension queues the command and polls
 * its status each frame until it completes; on failure it shows the error in a dialog and then
 * hard-restarts. The command packs the match result, dino state, coin gains and serialised battle
 * record into pvpSet, with the battle items beside it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

[APItype.InformServerWithACK]
public static class DBCendPvpExt{
    public static IEnumerator endPvP(this DatabaseManager dbm, long pvpID, int result, int totemCoin, int dinoID, float attDinoFinishHp, int damagePositionId, List<PvPHouseCoinInfoObject> houseCoin, Dictionary<string, string> pvpprocess, List<int> battleItem){
        // API送信用のコマンドを作って
        DBCendPvp dbCommand = new DBCendPvp(dbm, pvpID, result, totemCoin, dinoID, attDinoFinishHp, damagePositionId, houseCoin, pvpprocess, battleItem);
        // コマンドの実行をお願いする
        dbm.commandQueue.push(dbCommand);
        // 完了するまで待つ
        while (dbCommand.executing != DBCommandBase.Status.completed) {
            yield return null;
        }
        // 結果
        if (!dbCommand.result.isSuccess) {
            // hardRestart runs only after the confirmDialog coroutine has finished.
            yield return dbm.StartCoroutine(SystemDialog.confirmDialog (dbCommand.getErrorMessage (), string.Empty));	
            DatabaseManager.hardRestart();	

        }
    }
}

public class DBCendPvp : DBCommandBase{

    public DBCendPvp(DatabaseManager dbm, long pvpID, int result, int totemCoin, int dinoID, float attDinoFinishHp, int damagePositionId, List<PvPHouseCoinInfoObject> houseCoin, Dictionary<string, string> pvpprocess, List<int> battleItem) : base(dbm){
        priority = 101;
        targetAPI = "PvpAction/endPvp";
        apiDebugCode = "PENP";



        //結果番号は(0:Lose, 1:Win, 2:Escape, 3:上の数値以外の正常終了, 4:異常終了)
        data["pvpSet"] = new JsonData();
        data["pvpSet"]["id"] = pvpID;
        data["pvpSet"]["result"] = result;
        data["pvpSet"]["dinoId"] = dinoID;
        data["pvpSet"]["dinoHp"] = attDinoFinishHp;
        data["pvpSet"]["totemCoin"] = totemCoin;
        // A serialise-and-parse round trip turns houseCoin into a JSON array of objects.
        data["pvpSet"]["houseCoin"] = JsonMapper.ToObject(JsonMapper.ToJson(houseCoin));
        // Unlike the other values, battle items sit at the top level of data rather than inside
        // pvpSet.
        data ["battleItems"] = JsonMapper.ToObject(JsonMapper.ToJson (battleItem));

        // ToJson returns a string, so pvpprocess is sent as a single JSON-encoded string value
        // rather than as a nested object.
        data["pvpSet"]["pvpprocess"] = JsonMapper.ToJson(pvpprocess);
        data["pvpSet"]["damagePositionId"] = damagePositionId;
    }
}
