/*
 * Loads the band's detail record into dbm.guildDetail. The extension queues the command and waits
 * until it is completed.
 */
using System;
using System.Collections;

[APItype.RequestingData]
public static class DBCreadBandDetailExt {
    public static IEnumerator readGuildDetail(this DatabaseManager dbm) {
        DBCreadBandDetail readGuildDetail = new DBCreadBandDetail(dbm);
        dbm.commandQueue.push(readGuildDetail);

        while(readGuildDetail.executing != DBCommandBase.Status.completed) {
            yield return null;
        }
    }
}

public class DBCreadBandDetail : DBCommandBase {
    public DBCreadBandDetail(DatabaseManager dbm)
    :base(dbm) {
        priority = 100;
        targetAPI = "BandAction/readBandDetail";
        apiDebugCode = "GDRD";
    }

    /// <summary>
    /// The only state changed is dbm.guildDetail, which is replaced by a new object built from
    /// "bandDetail".
    /// </summary>
    public override IEnumerator execute() {
        executing = Status.executing;

        // request server
        yield return dbm.StartCoroutine(send());

        // handle result
        if(result.isSuccess && ((IDictionary)result.data).Contains("bandDetail")) {
        
            //guildBase info
            dbm.guildDetail = new GuildDetailInfoObject(result.data["bandDetail"]);
        }
        // Also reached on failure, leaving guildDetail untouched, so waiting callers still resume.
        executing = Status.completed;
    }        
}
