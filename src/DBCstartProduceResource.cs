using UnityEngine;
using System.Collections;
using LitJson;

public class DBCstartProduceResource : DBCommandBase
{
    /// <summary>
    /// Initializes a new instance of the <see cref="DBCstartProduceResource"/> class.
    /// </summary>
    /// <param name="dbm">Dbm.</param>
    /// <param name="produceId">Produce identifier.</param>
	/// <param name="peopleId">People identifier.</param>
	/// <param name="resourceType">Resource type.</param>
	public DBCstartProduceResource(DatabaseManager dbm, int produceId, int peopleId, int resourceType) : base(dbm)
    {
        priority = 100;
        targetAPI = "TribalAction/startProduceResource";
        apiDebugCode = "TSPR";

        data["produceId"] = produceId;
        data["peopleId"] = peopleId;
		data["resourceType"] = resourceType;


	}//method
}//class




/// <summary>
/// Start produce resource extension.
/// </summary>
[APItype.InformServerWithACK]
public static class DBCstartProduceResourceExt
{
    /// <summary>
    /// Same queue-and-wait pattern as startExplore, and it returns no result to the caller.
    /// </summary>
    public static IEnumerator startProduceResource(this DatabaseManager dbm, int produceId, int peopleId, int resourceType)
    {
        var startProduceResource = new DBCstartProduceResource(dbm, produceId, peopleId, resourceType);
        dbm.commandQueue.push(startProduceResource);
        for (;;)
        {
            if (startProduceResource.executing == DBCommandBase.Status.completed)
            {
                break;
            }

            // Waits one frame per check, so the caller stays blocked until the queue has run the
            // command.
            yield return null;
        }
    }
}
