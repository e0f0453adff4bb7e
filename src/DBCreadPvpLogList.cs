/*
 * Loads the player's PvP history from PvpAction/readPvpLog and sorts it into four lists on dbm.
 * Raid logs and rank logs are each split into attacks the player made and attacks the player
 * received. The extension waits for completion without checking the result.
 */
using UnityEngine;
using System.Collections;
using LitJson;

[APItype.RequestingData]
public static class DBCreadPvpLogListExt{
    public static IEnumerator readPvpLogList(this DatabaseManager dbm){
        DBCreadPvpLogList command = new DBCreadPvpLogList(dbm);
        dbm.commandQueue.push(command);
        while(command.executing != DBCommandBase.Status.completed){
            yield return null;
        }
    }
}

public class DBCreadPvpLogList : DBCommandBase{
    public DBCreadPvpLogList(DatabaseManager dbm) : base(dbm){
        priority = 100;
        targetAPI = "PvpAction/readPvpLog";
        apiDebugCode = "RDPL";
    }

    public override IEnumerator execute(){
        executing = Status.executing;
        yield return dbm.StartCoroutine (send ());
        if (result.isSuccess) {
            // The lists are cleared only after a successful reply, so a failed request leaves the
            // previous logs in place.
            dbm.pvpAttackerRaidLogs.Clear ();
            dbm.pvpDefenderRaidLogs.Clear ();
            for (int i = 0; i < result.data ["pvpRaidLogViewList"].Count; ++i) {
                PvPlogSummaryInfoObject logInfo = new PvPlogSummaryInfoObject (result.data ["pvpRaidLogViewList"] [i]);
                // A log counts as the player's attack when its attackerID equals the tribe's
                // memberID; any other attacker puts it in the defender list.
                if(logInfo.attackerID == dbm.tribeInfo.memberID){
                    dbm.pvpAttackerRaidLogs.Add (logInfo);
                }else{
                    dbm.pvpDefenderRaidLogs.Add (logInfo);
                }
            }

            dbm.pvpAttackerRankLogs.Clear ();
            dbm.pvpDefenderRankLogs.Clear ();
            // Rank logs follow the same split as raid logs.
            for (int i = 0; i < result.data ["pvpRankLogViewList"].Count; ++i) {
                PvPlogSummaryInfoObject logInfo = new PvPlogSummaryInfoObject (result.data ["pvpRankLogViewList"] [i]);
                if(logInfo.attackerID == dbm.tribeInfo.memberID){
                    dbm.pvpAttackerRankLogs.Add (logInfo);
                }else{
                    dbm.pvpDefenderRankLogs.Add (logInfo);
                }
                
            }         
        }
        executing = Status.completed;
        yield break;
    }
}
