/*
 * Reads recommended bands and passes the "bandList" data to dbm.setRecommendGuildList. The
 * extension queues the command and waits until it is completed.
 */
using System;
using System.Collections;
using System.Collections.Generic;

[APItype.RequestingData]
public static class DBCreadBandRecommendExt {
    public static IEnumerator readBandRecommend(this DatabaseManager dbm) {
        DBCreadBandRecommend readBandRecommend = new DBCreadBandRecommend(dbm);
        dbm.commandQueue.push(readBandRecommend);

        while(readBandRecommend.executing != DBCommandBase.Status.completed) {
            yield return null;
        }
    }
}

public class DBCreadBandRecommend : DBCommandBase {
    public DBCreadBandRecommend(DatabaseManager dbm)
        :base(dbm) {
        priority = 100;
        targetAPI = "BandAction/readBandRecommend";
        apiDebugCode = "RBRE";
    }

    /// <summary>
    /// Sends the request with no parameters; the list setter runs only on success with the key
    /// present.
    /// </summary>
    public override IEnumerator execute() {
        executing = Status.executing;

        // request server
        yield return dbm.StartCoroutine(send());

        // handle result
        if(result.isSuccess && ((IDictionary)result.data).Contains("bandList")) {
            // When "bandList" is absent, the earlier recommendation list stays as it was.
            dbm.setRecommendGuildList( result.data["bandList"] );
        }
        executing = Status.completed;
    }
}
