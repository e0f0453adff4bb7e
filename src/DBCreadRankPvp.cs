/*
 * Finds a ranked PvP opponent. The extension queues a new command, waits for completion, and on
 * failure shows the server's error before a soft restart. A successful reply replaces
 * dbm.pvpSetInfoObject (tagged rank), enemyTribeInfo and enemyGuildSummary, with rewards filled in
 * only when both the set and the tribe are present.
 */
using UnityEngine;
using System.Collections;
using LitJson;

[APItype.RequestingData]
public static class DBCreadRankPvpExt{
    public static IEnumerator readRankPvp(this DatabaseManager dbm, bool isTest = false){
        //毎回新規に作ること．
        DBCreadRankPvp readRankPvp = new DBCreadRankPvp(dbm, isTest);
        dbm.commandQueue.push(readRankPvp);
        while(readRankPvp.executing != DBCommandBase.Status.completed){
            yield return null;
        }
        if (!readRankPvp.result.isSuccess) {
            yield return dbm.StartCoroutine(SystemDialog.confirmDialog (readRankPvp.getErrorMessage (), string.Empty));	
            DatabaseManager.softRestart();	
        }
    }
}

public class DBCreadRankPvp : DBCommandBase{
    long pvpRankCandidataTimeOut;

    public DBCreadRankPvp(DatabaseManager dbm, bool isTest) : base(dbm){
        priority = 100;
        // In test mode this uses the same endpoint as the raid read. No payload is sent for rank
        // reads.
        if(isTest){
            targetAPI = "PvpAction/readPvpListTest";
        }else{
            targetAPI = "PvpAction/readRankPvp";
        }
        
        apiDebugCode = "RDRP";
    }

    public override IEnumerator execute(){
        executing = Status.executing;
        
        yield return dbm.StartCoroutine(send());
        if(result.isSuccess){

            if(result.data.Contains("pvpSet")){//標準機能キャラを使う場合の設定
                dbm.pvpSetInfoObject = new  PvPSetInfoObject(result.data["pvpSet"]);
                dbm.pvpSetInfoObject.pvpMode = PvpModeSet.rank;

            }else{//恐竜回収の場合は取得できない
                // A reply without pvpSet sets the shared set to null, so callers have to check it
                // before use.
                dbm.pvpSetInfoObject=null; 
            }
            if(result.data.Contains("tribal")){//敵部族情報の取得
                dbm.enemyTribeInfo = new TribalInfoObject(result.data["tribal"]);
            }else{
                dbm.enemyTribeInfo = null;
            }
            if(result.data.Contains("bandSummary")){//敵ギルド情報の取得
                dbm.enemyGuildSummary = new GuildSummaryInfoObject(result.data["bandSummary"]);
            }else{//操れる味方が見つからない場合
                // An empty summary stands in when bandSummary is absent.
                dbm.enemyGuildSummary = new GuildSummaryInfoObject();
            }

            // Standings points are left as parsed; only fillinRewards runs.
            if (dbm.pvpSetInfoObject!=null && dbm.enemyTribeInfo != null) {
                PvPSetInfoObject.fillinRewards(dbm.pvpSetInfoObject);
            }
        }
        executing = Status.completed;
        yield break;
    }
}
