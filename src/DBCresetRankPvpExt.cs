/*
 * Queues a fresh DBCresetRankPvp command, passing isTest through, and waits until it completes. If
 * it failed, the server's error message is shown, and the game soft-restarts once the dialog
 * coroutine ends.
 */
using UnityEngine;
using System.Collections;

[APItype.RequestingData]
public static class DBCresetRankPvpExt{
    public static IEnumerator resetRankPvp(this DatabaseManager dbm, bool isTest = false){
        //毎回新規に作ること．
        DBCresetRankPvp resetRankPvp = new DBCresetRankPvp(dbm, isTest);
        dbm.commandQueue.push(resetRankPvp);
        while(resetRankPvp.executing != DBCommandBase.Status.completed){
            yield return null;
        }
        if (!resetRankPvp.result.isSuccess) {
            yield return dbm.StartCoroutine(SystemDialog.confirmDialog (resetRankPvp.getErrorMessage (), string.Empty));	
            DatabaseManager.softRestart();	
        }
    }
}
