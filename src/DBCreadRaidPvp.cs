/*
 * Finds a raid opponent for the given resource type. The extension queues a fresh command, waits
 * for it, and on failure shows the error and soft-restarts. On success execute replaces
 * dbm.pvpSetInfoObject, enemyTribeInfo and enemyGuildSummary from the reply, and fills in rewards
 * when both the set and the tribe came back.
 */
using UnityEngine;
using System.Collections;
using LitJson;

[APItype.RequestingData]
public static class DBCreadRaidPvpExt{
    public static IEnumerator readRaidPvp(this DatabaseManager dbm, int resourceType, bool isTest = false){
        //毎回新規に作ること．
        DBCreadRaidPvp readRaidPvp = new DBCreadRaidPvp(dbm, resourceType, isTest);
        dbm.commandQueue.push(readRaidPvp);
        while(readRaidPvp.executing != DBCommandBase.Status.completed){
            yield return null;
        }
        if (!readRaidPvp.result.isSuccess) {
            yield return dbm.StartCoroutine(SystemDialog.confirmDialog (readRaidPvp.getErrorMessage (), string.Empty));	
            DatabaseManager.softRestart();	
        }
    }
}

public class DBCreadRaidPvp : DBCommandBase{
    public DBCreadRaidPvp(DatabaseManager dbm, int resourceType, bool isTest) : base(dbm){
        priority = 100;
        // isTest switches to the test listing endpoint; resourceType is sent either way.
        if(isTest){
            targetAPI = "PvpAction/readPvpListTest";
        }else{
            targetAPI = "PvpAction/readRaidPvp";
        }
        
        apiDebugCode = "RDPL";
        data["resourceType"] = resourceType;
    }

    public override IEnumerator execute(){
        executing = Status.executing;
        
        yield return dbm.StartCoroutine(send());
        if(result.isSuccess){

            if(result.data.Contains("pvpSet")){//標準機能キャラを使う場合の設定
                dbm.pvpSetInfoObject = new  PvPSetInfoObject(result.data["pvpSet"]);
                // The mode is fixed to raid here, whatever the parsed set held.
                dbm.pvpSetInfoObject.pvpMode = PvpModeSet.raid;

            }else{//恐竜回収の場合は取得できない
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
                // Without bandSummary the summary is an empty object, never null.
                dbm.enemyGuildSummary = new GuildSummaryInfoObject();
            }

            // Rewards are filled only when both the set and the tribe exist. A set without a tribe
            // is left without fillinRewards.
            if (dbm.pvpSetInfoObject!=null && dbm.enemyTribeInfo != null) {
                PvPSetInfoObject.fillinRewards(dbm.pvpSetInfoObject);
            }
        }
        executing = Status.completed;
        yield break;
    }
}
