/*
 * Sends a promotion request for a band member by id. It is queued without waiting for it to run.
 */
using System.Collections;

[APItype.InformServerWithoutACK]
public static class DBCupChairManExt {
    public static IEnumerator promoteGuildMember(this DatabaseManager dbm, int memberID) {
        DBCupChairMan promoteGuildMember = new DBCupChairMan(dbm, memberID);
        dbm.commandQueue.push(promoteGuildMember);

        yield return null;
    }
}

public class DBCupChairMan : DBCommandBase {
    public DBCupChairMan(DatabaseManager dbm, int memberID)
    :base(dbm) {
        priority = 100;
        targetAPI = "BandAction/upChairMan";
        apiDebugCode = "GAUM";

        // The member is sent under "memberId".
        data["memberId"] = memberID;
    }
}
