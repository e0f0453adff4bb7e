/*
 * Quits a PvP battle and blocks the caller until the server answers. The extension polls the
 * queued command each frame; on failure it shows the error dialog and hard-restarts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

[APItype.InformServerWithACK]
public static class DBQuitPVPExt{
    public static IEnumerator quitPVP(this DatabaseManager dbm, int dinoID, float attDinoFinishHp){

        // API送信用のコマンドを作って
        DBCquitPVP dbCommand = new DBCquitPVP(dbm, dinoID, attDinoFinishHp);
        // コマンドの実行をお願いする
        dbm.commandQueue.push(dbCommand);

        // 完了するまで待つ
        while (dbCommand.executing != DBCommandBase.Status.completed){
            yield return null;
        }
        
        // 結果
        if (!dbCommand.result.isSuccess){
            yield return dbm.StartCoroutine(SystemDialog.confirmDialog (dbCommand.getErrorMessage (), string.Empty));
            DatabaseManager.hardRestart();	
        }
    }
}
public class DBCquitPVP : DBCommandBase{
    public DBCquitPVP(DatabaseManager dbm, int dinoID, float attDinoFinishHp) : base(dbm){
        priority = 100;
        targetAPI = "PvpAction/quitPvp";
        apiDebugCode = "PQUP";
    }
}
