/*
 * Reports a harvest of summon points. The command is queued, and the caller resumes one frame
 * later without waiting for it to run.
 */
using System.Collections;
using System.Collections.Generic;

[APItype.InformServerWithoutACK]
public static class DBCharvestSpExt {
    public static IEnumerator harvestSummonPoint(this DatabaseManager dbm, int profit) {
        DBCharvestSp harvestSp = new DBCharvestSp(dbm, profit);
        dbm.commandQueue.push(harvestSp);

        yield return null;
    }
}

public class DBCharvestSp : DBCommandBase {
    public DBCharvestSp(DatabaseManager dbm, int profit)
        :base(dbm) {
        priority = 100;
        targetAPI = "TribalAction/harvestSp";
        apiDebugCode = "THVS";

        // The whole body is the single harvested amount.
        data["harvestSp"] = profit;
    }
}
