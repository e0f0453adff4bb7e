/*
 * Reports a tower's defended-area people order to the server and hands the raw response back
 * through setResult once the queued command completes. The constructor sends only the leading
 * entries whose slots the tribe's level has unlocked.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;

[APItype.InformServerWithoutACK]
public static class DBCchangeDefendedAreaPeopleSequenceExt {
    public static IEnumerator changeDefendedAreaPeopleSequence(this DatabaseManager dbm, Tower tower, Action<ResponseType> setResult) {
        DBCchangeDefendedAreaPeopleSequence changeDefendedAreaPeopleSequence = new DBCchangeDefendedAreaPeopleSequence(dbm, tower);
        dbm.commandQueue.push(changeDefendedAreaPeopleSequence);

        while(changeDefendedAreaPeopleSequence.executing != DBCommandBase.Status.completed) {
            yield return null;
        }
        // setResult is called on every completion, success or not, so it must not be null.
        setResult(changeDefendedAreaPeopleSequence.result);
    }
}

public class DBCchangeDefendedAreaPeopleSequence : DBCommandBase {
    public DBCchangeDefendedAreaPeopleSequence(DatabaseManager dbm, Tower tower)
        :base(dbm) {
        priority = 100;
        targetAPI = "TribalAction/changeDefendedAreaPeopleSequence";
        apiDebugCode = "TCHS";

        data["house"] = new JsonData();
        data["house"]["id"] = tower.id;
        data["house"]["defendedAreaPeopleSequence"] = new JsonData();
        DatabaseManager dm = DatabaseManager.getRuntime();//anti-cheat user tamper
        // Entries are copied in order, and the first locked slot ends the loop, so later entries
        // are never sent. Suppose slots 1, 2 and 3 need levels 1, 5 and 3, and the tribal level is
        // 4: i=0 passes, i=1 fails and breaks, so only one entry is sent.
        for(int i = 0; i<tower.defendedAreaPeopleSequence.Count; i++){            
            // Requirement tables are indexed from 1, hence i+1 for the i-th entry; the tower's
            // type is cast to HouseType to pick the table.
            int houseLVrequire = dm.defenseAreaRequirements[(HouseType)tower.type][i+1].requiredTribalLv;         
            if (dm.tribeInfo.tribalLevel >= houseLVrequire) {
            	data["house"]["defendedAreaPeopleSequence"].Add(tower.defendedAreaPeopleSequence[i]);
            }else{                
                break;
            }
        }
        
    }
}
