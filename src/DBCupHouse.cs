/*
 * Sends a tower's id and photo id under a "house" object to TribalAction/upHouse. The upHouse
 * coroutine queues the command, waits frame by frame until it completes, then reports its result.
 */
using UnityEngine;
using System.Collections;
using LitJson;

public class DBCupHouse : DBCommandBase
{
    //==========instance method==========
    public DBCupHouse(DatabaseManager dbm, Tower tower) : base(dbm)
    {
        this.priority = 100;
        this.targetAPI = "TribalAction/upHouse";
        this.apiDebugCode = "TUPH";
        
        this.data["house"] = new JsonData();
        this.data["house"]["id"] = tower.id;
        this.data["house"]["photoID"] = tower.photoID;
    }//method
}//class


[APItype.InformServerWithoutACK]
public static class DBCupHouseExt
{
    public static IEnumerator upHouse(this DatabaseManager dbm, Tower tower, System.Action<ResponseType> setResult)
    {
        var upHouse = new DBCupHouse(dbm, tower);
        dbm.commandQueue.push(upHouse);
        for (;;)
        {
            if (upHouse.executing == DBCommandBase.Status.completed)
            {
                break;
            }//if

            yield return null;
        }//for

        // setResult runs only once the status is completed, so the caller receives the result
        // after the command has finished, not while it is still queued.
        setResult(upHouse.result);
    }//method

}//class
