/*
 * Posts the band's bulletin texts. The command is queued, and the caller resumes one frame later
 * without waiting.
 */
using System.Collections;
using System.Collections.Generic;

[APItype.InformServerWithoutACK]
public static class DBCupBulletinExt {
    /// <summary>
    /// outerBulletin defaults to an empty string and is sent even when the caller omits it.
    /// </summary>
    public static IEnumerator updateGuildBulletin(this DatabaseManager dbm, string bulletin, string outerBulletin = "") {
        DBCupBulletin updateGuildBulletin = new DBCupBulletin(dbm, bulletin, outerBulletin);
        dbm.commandQueue.push(updateGuildBulletin);

        yield return null;
    }
}

public class DBCupBulletin : DBCommandBase {
    public DBCupBulletin(DatabaseManager dbm, string bulletin, string outerBulletin)
        :base(dbm) {
        priority = 100;
        targetAPI = "BandAction/upBulletin";
        apiDebugCode = "GAUB";

        data["bulletin"] = bulletin;
        // Both texts are always sent together.
        data["outerBulletin"] = outerBulletin;
    }
}
