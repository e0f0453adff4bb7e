/*
 * Loads the band summary into dbm.guildSummary, and the extension waits until the queued command
 * is completed. A successful response without "bandSummary" still replaces the summary with an
 * object built with no arguments.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;

[APItype.RequestingData]
public static class DBCreadBandSummaryExt {
    public static IEnumerator readGuildSummary(this DatabaseManager dbm) {
        DBCreadBandSummary readGuildSummary = new DBCreadBandSummary(dbm);
        dbm.commandQueue.push(readGuildSummary);

        while(readGuildSummary.executing != DBCommandBase.Status.completed) {
            yield return null;
        }
    }
}

public class DBCreadBandSummary : DBCommandBase {
    public DBCreadBandSummary(DatabaseManager dbm)
    :base(dbm) {
        priority = 100;
        targetAPI = "BandAction/readBandSummary";
        apiDebugCode = "GDRS";
    }

    public override IEnumerator execute() {
        executing = Status.executing;

        // request server
        yield return dbm.StartCoroutine(send());

        // handle result
        if(result.isSuccess) {
            // The key is checked because indexing a missing key would throw.
            if(((IDictionary)result.data).Contains("bandSummary") ){
                dbm.guildSummary = new GuildSummaryInfoObject( result.data["bandSummary"] );
            }else{
                // A success with no summary data replaces the old summary instead of keeping it.
                dbm.guildSummary = new GuildSummaryInfoObject();
            }
        }
        executing = Status.completed;
    }    
}
