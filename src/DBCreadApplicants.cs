/*
 * Fetches the applicants to the player's band and replaces dbm.guildCandidates with them. Only the
 * command class is defined; callers must queue it themselves.
 */
using System;
using System.Collections;

public class DBCreadApplicants : DBCommandBase {
    public DBCreadApplicants(DatabaseManager dbm)
    :base(dbm) {
        priority = 100;
        targetAPI = "BandAction/readApplicants";
        apiDebugCode = "GDRA";
    }

    public override IEnumerator execute() {
        executing = Status.executing;

        // request server
        yield return dbm.StartCoroutine(send());

        // handle result
        if(result.isSuccess && ((IDictionary)result.data).Contains("applications")) {
            // Cleared only when the response holds "applications"; otherwise the earlier list
            // stays as it was.
            dbm.guildCandidates.Clear();
            for(int i=0; i<result.data["applications"].Count; ++i) {
                dbm.guildCandidates.Add(new GuildMemberInfoObject(result.data["applications"][i]));
            }
        }
        executing = Status.completed;
    }
}
