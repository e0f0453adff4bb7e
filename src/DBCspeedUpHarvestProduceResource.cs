/*
 * Spends soul gems to speed up a resource production slot. The extension waits until the queued
 * command is completed.
 */
using System.Collections;
using System.Collections.Generic;
using LitJson;

[APItype.RequestingData]
public static class DBCspeedUpHarvestProduceResourceExt {
    public static IEnumerator speedUpProduceResource(this DatabaseManager dbm, 
                                          int produceId,
                                          int soulGem) {
        DBCspeedUpHarvestProduceResource speedUpProduceResource = new DBCspeedUpHarvestProduceResource(dbm, produceId, soulGem);
        dbm.commandQueue.push(speedUpProduceResource);

        while(speedUpProduceResource.executing != DBCommandBase.Status.completed) {
            yield return null;
        }
    }
}

public class DBCspeedUpHarvestProduceResource : DBCommandBase {   
    
    public DBCspeedUpHarvestProduceResource(DatabaseManager dbm, 
        int produceId, int soulGem)
        :base(dbm) {
        priority = 100;
        targetAPI = "TribalAction/speedUpHarvestProduceResource";
        apiDebugCode = "TSHPR";

        // The slot is named by produceId, the same key used by the normal harvest request.
        data["produceId"] = produceId;
        data["soulGem"] = soulGem;
    }

    /// <summary>
    /// Sends the request and marks itself completed; nothing from the response is stored or
    /// returned.
    /// </summary>
    public override IEnumerator execute() {
        executing = Status.executing;
        
        yield return dbm.StartCoroutine(send());
             
        if (result.isSuccess) {
        }

        // Callers learn only that the request finished, not whether it succeeded.
        executing = Status.completed;
    }
}
