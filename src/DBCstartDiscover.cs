/*
 * Defines a command that carries a discover id, dino id and resource type for the
 * TribalAction/startDiscover API. It also adds a DatabaseManager extension coroutine,
 * startExplore, which pushes one such command onto the manager's command queue and waits for it.
 */
using UnityEngine;
using System.Collections;
using LitJson;

public class DBCstartDiscover : DBCommandBase
{
    /// <summary>
    /// Initializes a new instance of the <see cref="DBCstartDiscover"/> class.
    /// </summary>
    /// <param name="dbm">Dbm.</param>
    /// <param name="discoverId">Discover identifier.</param>
    public DBCstartDiscover(DatabaseManager dbm, int discoverId, int dinoId, int resourceType) : base(dbm)
    {
        priority = 100;
        targetAPI = "TribalAction/startDiscover";
        apiDebugCode = "TSDV";

        data["discoverId"] = discoverId;
        data["dinoId"] = dinoId;
        data["resourceType"] = resourceType;


    }//method
}//class




/// <summary>
/// Start explore extension.
/// </summary>
[APItype.InformServerWithACK]
public static class DBCstartDiscoverExt
{
    public static IEnumerator startExplore(this DatabaseManager dbm, int discoverId, int dinoId, int resourceType)
    {
        var startExplore = new DBCstartDiscover(dbm, discoverId, dinoId, resourceType);
        dbm.commandQueue.push(startExplore);
        // Polls once per frame through yield return null and ends only when the command's status
        // reaches completed; no result is passed back to the caller.
        for (;;)
        {
            if (startExplore.executing == DBCommandBase.Status.completed)
            {
                break;
            }

            yield return null;
        }
    }
}
