/*
 * Asks the server for the daily login gift. The extension method only queues the command and
 * yields one frame, never waiting for the reply. No response handling is overridden.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 領取每日登入獎勵API
/// </summary>
[APItype.InformServerWithoutACK]
public static class DBCreceiveDailyBonusExt {
    public static IEnumerator receiveDailyBonus(this DatabaseManager dbm) {
        DBCreceiveDailyBonus receiveDailyBonus = new DBCreceiveDailyBonus(dbm);
        dbm.commandQueue.push(receiveDailyBonus);
        yield return null;
    }
}

public class DBCreceiveDailyBonus : DBCommandBase {
    public DBCreceiveDailyBonus(DatabaseManager dbm) : base(dbm) {
        priority = 100;

        targetAPI = "MessageAction/receiveDailyLoginGift";
        apiDebugCode = "RCDB";
    }
}
