/*
 * Refreshes dbm.nationWarStatus from the NationWarDymanic object in the PvpAction/readNationWar
 * reply. The extension waits until the command completes but does not check success, so after a
 * failure callers see the previous status unchanged.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

[APItype.RequestingData]
public static class DBCreadNationWarStatusExt{
    public static IEnumerator readNationWarStatus(this DatabaseManager dbm){
        DBCreadNationWarStatus readNationWarStatus = new DBCreadNationWarStatus(dbm);
        dbm.commandQueue.push(readNationWarStatus);
        while(readNationWarStatus.executing != DBCommandBase.Status.completed){
            yield return null;
        }
    }
}

public class DBCreadNationWarStatus : DBCommandBase{
    public DBCreadNationWarStatus(DatabaseManager dbm) : base(dbm){
        priority = 100;
        targetAPI = "PvpAction/readNationWar";
        apiDebugCode = "RDNW";
    }

    public override IEnumerator execute(){
        executing = Status.executing;
        yield return dbm.StartCoroutine (send ());
        if (result.isSuccess) {
            // The object is replaced rather than updated, so references taken earlier keep the old
            // values.
            dbm.nationWarStatus = new NationWarDymanicInfoObject (result.data ["NationWarDymanic"]);
        }
        executing = Status.completed;
        yield break;
    }
}
