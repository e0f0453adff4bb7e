/*
 * Sets priority 100 and the API path TribalAction/startCreateHouse, and packs the tower's id, type
 * and profit start time under a "house" object in the command data.
 */
using UnityEngine;
using LitJson;

public class DBCstartCreateHosue : DBCommandBase
{
    //==========instance method==========
    public DBCstartCreateHosue(DatabaseManager dbm, Tower tower) : base(dbm)
    {
        priority = 100;
        targetAPI = "TribalAction/startCreateHouse";
        apiDebugCode = "TSCH";
        
        data["house"] = new JsonData();
        data["house"]["id"] = tower.id;
        data["house"]["type"] = tower.type;
        data["house"]["profitStartTime"] = tower.profitStartTime;
    }//method
}//class
