/*
 * Converts several dino static ids through one server call and returns the created dinos as an
 * array. The extension queues the command, waits until execute marks it completed, and passes
 * output to the callback.
 */
using LitJson;
using System.Collections;
using System.Collections.Generic;
using System;

[APItype.RequestingData]
public static class DBCconvertDinoExt {
    public static IEnumerator createDinoByItem(this DatabaseManager dbm , int[] dinoStaticIDs , Action<DinoDynamicInfoObject[]> getDinoDelegate) {
        var createDinoByItem = new DBCconvertDino(dbm , dinoStaticIDs);
        dbm.commandQueue.push(createDinoByItem);
        while (createDinoByItem.executing != DBCommandBase.Status.completed) {
            yield return null;
        }
        getDinoDelegate(createDinoByItem.output);
    }
}

public class DBCconvertDino : DBCommandBase {
    public DinoDynamicInfoObject[] output;
    public DBCconvertDino(DatabaseManager dbm , int[] dinoStaticIDs) : base(dbm) {
        priority = Priority.senBlackMarketInfo;
        targetAPI = "DinoAction/convertDino";
        apiDebugCode = "DACD";
        // A fresh JsonData followed by Add calls makes this field a JSON array; for ids {3, 7} the
        // payload becomes [3, 7].
        data["dinoStaticIds"] = new JsonData();
        for (int i = 0 ; i < dinoStaticIDs.Length ; i++) {
            data["dinoStaticIds"].Add(dinoStaticIDs[i]);
        }
    }
    public override IEnumerator execute() {
        executing = Status.executing;
        yield return dbm.StartCoroutine(send());
        if (result.isSuccess) {
			// A successful reply without a dino list yields an empty array rather than null; a
			// failed reply leaves output null.
			if (result.data.Contains("dino")) {
				output = new DinoDynamicInfoObject[result.data["dino"].Count];
				for (int i = 0 ; i < output.Length ; i++) {
					output[i] = new DinoDynamicInfoObject(result.data["dino"][i]);
				}
			}
			else {
				output = new DinoDynamicInfoObject[0];
			}
        }
        executing = Status.completed;
    }
}
