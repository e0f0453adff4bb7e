/*
 * Reads devotion gifts not yet received and appends one GuildReceiveRewardInfoObject per gift type
 * to dbm.guildReceiveRewardList. The extension queues the command and waits for it to complete.
 * Afterwards it shows any response message in a confirm dialog and waits for that dialog.
 */
using System;
using System.Collections;
using System.Collections.Generic;

[APItype.RequestingData]
public static class DBCreadNeverReceiveDevoteGiftsExt {
    public static IEnumerator readNeverReceiveDevoteGifts(this DatabaseManager dbm) {
        DBCreadNeverReceiveDevoteGifts readNeverReceiveDevoteGifts = new DBCreadNeverReceiveDevoteGifts(dbm);
        dbm.commandQueue.push(readNeverReceiveDevoteGifts);

        while(readNeverReceiveDevoteGifts.executing != DBCommandBase.Status.completed) {
            yield return null;
        }
        // Any non-empty message counts as an error to display.
        if(!string.IsNullOrEmpty(readNeverReceiveDevoteGifts.result.message)){
            yield return dbm.StartCoroutine(SystemDialog.confirmDialog(readNeverReceiveDevoteGifts.getErrorMessage(), string.Empty));
        }
    }
}

public class DBCreadNeverReceiveDevoteGifts : DBCommandBase {
    public bool isSuccess;
    public DBCreadNeverReceiveDevoteGifts(DatabaseManager dbm)
        :base(dbm) {
        priority = 100;
        targetAPI = "BandAction/readNeverReceiveDevoteGifts";
        apiDebugCode = "RRDG";
    }

    public override IEnumerator execute() {
        executing = Status.executing;

        // request server
        yield return dbm.StartCoroutine(send());

        // handle result
        if(result.isSuccess && ((IDictionary)result.data).Contains("gifts")) {
        	// "gifts" is read as an object keyed by gift type, not as an array.
        	foreach (string giftType in result.data["gifts"].Keys) {
        		// Appends without clearing first, so entries from an earlier call stay in the
        		// list; each entry receives the key and its value.
        		dbm.guildReceiveRewardList.Add(new GuildReceiveRewardInfoObject(
					giftType,
        			result.data["gifts"][giftType]
				));
        	}
        }
        executing = Status.completed;
    }
}
