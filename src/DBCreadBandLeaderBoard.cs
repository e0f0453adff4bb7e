/*
 * Reads the band leaderboard and hands the "bandLeaderboard" data to dbm.setLeaderBoardGuildList.
 * The extension queues the command and waits for completion. If the response carries any message,
 * it then shows that error in a confirm dialog and waits for the dialog.
 */
using System;
using System.Collections;
using System.Collections.Generic;

[APItype.RequestingData]
public static class DBCreadBandLeaderBoardExt {
    public static IEnumerator readBandLeaderBoard(this DatabaseManager dbm) {
        DBCreadBandLeaderBoard readBandLeaderBoard = new DBCreadBandLeaderBoard(dbm);
        dbm.commandQueue.push(readBandLeaderBoard);

        while(readBandLeaderBoard.executing != DBCommandBase.Status.completed) {
            yield return null;
        }
        // Any non-empty message counts as an error here, regardless of isSuccess.
        if(!string.IsNullOrEmpty(readBandLeaderBoard.result.message)){
            // The caller's coroutine does not finish until the dialog finishes.
            yield return dbm.StartCoroutine(SystemDialog.confirmDialog(readBandLeaderBoard.getErrorMessage(), string.Empty));
        }
    }
}

public class DBCreadBandLeaderBoard : DBCommandBase {
    public bool isSuccess;
    public DBCreadBandLeaderBoard(DatabaseManager dbm)
        :base(dbm) {
        priority = 100;
        targetAPI = "BandAction/readBandLeaderboard";
        apiDebugCode = "RBLB";
    }

    public override IEnumerator execute() {
        executing = Status.executing;

        // request server
        yield return dbm.StartCoroutine(send());

        // handle result
        if(result.isSuccess && ((IDictionary)result.data).Contains("bandLeaderboard")) {
            // The leaderboard is updated only when the key is present; otherwise the previous list
            // is kept.
            dbm.setLeaderBoardGuildList( result.data["bandLeaderboard"] );
        }
        executing = Status.completed;
    }
}
