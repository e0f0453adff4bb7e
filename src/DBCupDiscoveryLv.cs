using UnityEngine;
using System.Collections;
using LitJson;

public class DBCupDiscoveryLv : DBCommandBase
{
    /// <summary>
    /// Initializes a new instance of the <see cref="DBCupDiscoveryLv"/> class.
    /// </summary>
    /// <param name="dbm">Dbm.</param>
    /// <param name="discoverId">Discover identifier.</param>
    public DBCupDiscoveryLv(DatabaseManager dbm, int discoverId) : base(dbm)
    {
        priority = 100;
        targetAPI = "TribalAction/upDiscoveryLv";
        apiDebugCode = "TUDV";
    
        data["discoverId"] = discoverId;

    }//method

    //if you need any receiver, use this technique
    public override IEnumerator execute()
    {
        executing = Status.executing;

        yield return dbm.StartCoroutine(send());

        if (result.isSuccess == true)
        {
        }//if

        // Callers poll this status, so it has to be set even when the request fails, or they wait
        // forever.
        executing = Status.completed;

    }//method
}//class




[APItype.RequestingData]
public static class DBCupDiscoveryLvExt
{
    /// <summary>
    /// Waits for completion and hands nothing back, so the caller cannot tell success from failure.
    /// </summary>
    public static IEnumerator upDiscoveryLv(this DatabaseManager dbm, int discoverId)
    {
        var upDiscoveryLv = new DBCupDiscoveryLv(dbm, discoverId);
        dbm.commandQueue.push(upDiscoveryLv);
        for (;;)
        {
            if (upDiscoveryLv.executing == DBCommandBase.Status.completed)
            {
                break;
            }

            yield return null;
        }
    }
}
