/*
 * Asks the server to grant the devotion gifts not yet received. The extension waits for the queued
 * command, then shows any response message in a confirm dialog.
 */
using System.Collections;
using System.Collections.Generic;

[APItype.RequestingData]
public static class DBCreceiveNeverReceiveDevoteGiftsExt {
    public static IEnumerator receiveNeverReceiveDevoteGifts(this DatabaseManager dbm) {
        DBCreceiveNeverReceiveDevoteGifts receiveNeverReceiveDevoteGifts = new DBCreceiveNeverReceiveDevoteGifts(dbm);
        dbm.commandQueue.push(receiveNeverReceiveDevoteGifts);

        while(receiveNeverReceiveDevoteGifts.executing != DBCommandBase.Status.completed) {
            yield return null;
        }
        // The message is checked after completion whether or not the request succeeded.
        if(!string.IsNullOrEmpty(receiveNeverReceiveDevoteGifts.result.message)){
            yield return dbm.StartCoroutine(SystemDialog.confirmDialog(receiveNeverReceiveDevoteGifts.getErrorMessage(), string.Empty));
        }
    }
}

public class DBCreceiveNeverReceiveDevoteGifts : DBCommandBase {
    public bool isSuccess;
    public DBCreceiveNeverReceiveDevoteGifts(DatabaseManager dbm)
        :base(dbm) {
        priority = 100;
        targetAPI = "BandAction/receiveNeverReceiveDevoteGifts";
        apiDebugCode = "RNRD";
    }

    /// <summary>
    /// Sends the request and marks itself completed; no client state is changed from the response.
    /// </summary>
    public override IEnumerator execute() {
        executing = Status.executing;

        // request server
        yield return dbm.StartCoroutine(send());

        // handle result
        if(result.isSuccess) {
        }
        executing = Status.completed;
    }
}
