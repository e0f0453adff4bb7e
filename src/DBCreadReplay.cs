/*
 * Loads a stored battle for replay. The extension waits for the command. On success execute parses
 * the pvpprocess string into dbm.replayInfo and builds a replay-mode dbm.pvpSetInfoObject from the
 * log's opponent details and the replay's result. It then records on the log entry whether loading
 * worked.
 */
using UnityEngine;
using System.Collections;
using LitJson;

[APItype.RequestingData]
public static class DBCreadReplayExt{
    public static IEnumerator readReplay(this DatabaseManager dbm, PvPlogSummaryInfoObject activatedLogInfo){
        DBCreadReplay command = new DBCreadReplay(dbm, activatedLogInfo);
        dbm.commandQueue.push(command);
        while(command.executing != DBCommandBase.Status.completed){
            yield return null;
        }
    }
}

public class DBCreadReplay : DBCommandBase{

    public PvPlogSummaryInfoObject activatedLogInfo;

    public DBCreadReplay(DatabaseManager dbm, PvPlogSummaryInfoObject activatedLogInfo) : base(dbm){
        priority = 100;
        targetAPI = "PvpAction/readReplay";
        apiDebugCode = "RDLL";
        data["pvpId"] = activatedLogInfo.pvpID;
        this.activatedLogInfo = activatedLogInfo;

    }

    public override IEnumerator execute(){
        executing = Status.executing;
        yield return dbm.StartCoroutine (send ());
        if (result.isSuccess) {
            try{
                // Any exception while parsing or building the set lands in the catch, which marks
                // the log as not loadable instead of failing the coroutine.
                ReplayInfoObject pvpprocess = new ReplayInfoObject(result.data["pvpprocess"].ToString());
                dbm.replayInfo = null;
                dbm.replayInfo = pvpprocess;
                dbm.replayInfo.pvpid = activatedLogInfo.pvpID;
                // The set has id -1, and each of rank, exp, coin and summonPoint is passed twice
                // from the same replay result. The four item arrays are empty.
                dbm.pvpSetInfoObject = new PvPSetInfoObject (-1, (int)PvpModeSet.replay, activatedLogInfo.opponentName, activatedLogInfo.opponentImage, pvpprocess.result.rank, pvpprocess.result.rank, pvpprocess.result.exp, pvpprocess.result.exp, pvpprocess.result.coin, pvpprocess.result.coin, pvpprocess.result.summonPoint, pvpprocess.result.summonPoint, activatedLogInfo.opponentCountryName, pvpprocess.result.houseCoin.ToArray (), new ItemInfoObject[0], new ItemInfoObject[0], new ItemInfoObject[0], new ItemInfoObject[0],false); 
                activatedLogInfo.isLoadReplayCorrect = true;
            }catch{
                Debug.LogWarning("Error PVPID : " + activatedLogInfo.pvpID);
                // If the set constructor throws, replayInfo has already been replaced by the time
                // this flag turns false. On a failed request the flag is not touched at all.
                activatedLogInfo.isLoadReplayCorrect = false;
            }

         }
        executing = Status.completed;
        yield break;
    }
}
