/*
 * Asks the server to convert pieces into a dino of the given static id. The extension queues the
 * command, polls until execute sets the status to completed, then hands the command's output to
 * the caller's delegate.
 */
using LitJson;
using System.Collections;
using System.Collections.Generic;
using System;

[APItype.RequestingData]
public static class DBCconvertBlockDinoExt {
    public static IEnumerator createDinoByPieces(this DatabaseManager dbm , int dinoStaticId , Action<DinoDynamicInfoObject> getDinoDelegate) {
        var createDinoByPieces = new DBCconvertBlockDino(dbm , dinoStaticId);
        dbm.commandQueue.push(createDinoByPieces);
        while (createDinoByPieces.executing != DBCommandBase.Status.completed) {
            yield return null;
        }
        // output is set only on a successful response, so on failure the delegate receives null.
        getDinoDelegate(createDinoByPieces.output);
    }
}

public class DBCconvertBlockDino : DBCommandBase {
    public DinoDynamicInfoObject output;
    public DBCconvertBlockDino(DatabaseManager dbm , int dinoStaticId) : base(dbm) {
        priority = Priority.senBlackMarketInfo;
        targetAPI = "DinoAction/convertBlockDino";
        apiDebugCode = "DCBD";
        data["dinoStaticId"] = dinoStaticId;
    }
    public override IEnumerator execute() {
        executing = Status.executing;
        yield return dbm.StartCoroutine(send());
        if (result.isSuccess) {
            output = new DinoDynamicInfoObject(result.data["dino"]);
        }
        executing = Status.completed;
    }
}
