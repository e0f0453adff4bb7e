/*
 * Harvests a resource production slot and reports three results back through callbacks: the
 * stamina spent, the resource gained and any equipment produced. The extension queues the command,
 * waits for completion, then calls the callbacks in that order. The command overrides execute to
 * parse these values from the server response into its public fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;

[APItype.InformServerWithoutACK]
public static class DBCharvestProduceResourceExt {
    public static IEnumerator harvestProduceResource(this DatabaseManager dbm, 
                                          int produceId,
                                          Action<int> staminaCost,
                                          Action<ItemInfoObject> resultItem,
                                          Action<ItemInfoObject> produceEquipment) {
        DBCharvestProduceResource harvestProduceResource = new DBCharvestProduceResource(dbm, produceId);
        dbm.commandQueue.push(harvestProduceResource);

        while(harvestProduceResource.executing != DBCommandBase.Status.completed) {
            yield return null;
        }
        // All three callbacks run even after a failure; staminaCost is then 0, and both items are
        // null.
        staminaCost(harvestProduceResource.staminaCost);
        resultItem(harvestProduceResource.resultItem);
        produceEquipment(harvestProduceResource.produceEquipment);
    }
}

public class DBCharvestProduceResource : DBCommandBase {
    /// <summary>
    /// Built on every successful response, even when its keys are missing; type and amount then
    /// fall back to -1.
    /// </summary>
    public ItemInfoObject resultItem;        
    /// <summary>
    /// Null unless the response carries a "produceEquipment" object.
    /// </summary>
    public ItemInfoObject produceEquipment;
    public int staminaCost;

    public DBCharvestProduceResource(DatabaseManager dbm, 
        int produceId)
        :base(dbm) {
        priority = 100;
        targetAPI = "TribalAction/harvestProduceResource";
        apiDebugCode = "THPR";

        data["produceId"] = produceId;                
    }
    
    public override IEnumerator execute() {
        executing = Status.executing;
        
        yield return dbm.StartCoroutine(send());
             
        if (result.isSuccess) {
            // Reset first so a response without the optional object reports null.
            produceEquipment = null;
            // Read from the top level of the response, with -1 as the fallback.
            staminaCost = JsonToValue.Int(result.data, "staminaCost", -1);
            // A successful response with resourceType 2 and resourceAmount 50 yields an item of
            // type 2, amount 50, count 1.
            resultItem = new ItemInfoObject(
                JsonToValue.Int(result.data, "resourceType", -1),
                JsonToValue.Int(result.data, "resourceAmount", -1),
                1f
            );
            // Optional section; checked before indexing because a missing key would throw.
            if (((IDictionary)result.data).Contains("produceEquipment")) {
                produceEquipment = new ItemInfoObject(
                    JsonToValue.Int(result.data["produceEquipment"], "itemId", -1),
                    JsonToValue.Int(result.data["produceEquipment"], "amount", -1),
                    1f
                );
            }
        }

        executing = Status.completed;
    }
}
