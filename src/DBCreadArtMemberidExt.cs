/*
 * Looks up the member id tied to a platform account id, push token and country. The extension
 * queues the command and waits; on failure it shows the error dialog and calls reboot, and then in
 * either case reports the success flag to the callback. A successful reply with data sets the
 * manager's id from the top-level id field.
 */
using LitJson;
using System.Collections;
using System.Collections.Generic;
using System;

public static class DBCreadArtMemberidExt {
    public static IEnumerator readArtMemberId(this DatabaseManager dbm , string gameCenterId , string pushToken , string country , Action<bool> result) {
        var readArtMemberId = new DBCreadArtMemberId(dbm , gameCenterId , pushToken , country);
        dbm.commandQueue.push(readArtMemberId);
        while (readArtMemberId.executing != DBCommandBase.Status.completed) {
            yield return null;
        }
        if (!readArtMemberId.result.isSuccess) {
            yield return dbm.StartCoroutine(SystemDialog.confirmDialog(readArtMemberId.getErrorMessage()));

			DatabaseManager.reboot();
        }
        result.Invoke(readArtMemberId.result.isSuccess);
    }
}

public class DBCreadArtMemberId : DBCommandBase {
    public DBCreadArtMemberId(DatabaseManager dbm , string gameCenterId , string pushToken , string country) : base(dbm) {
        priority = Priority.authentication;
        targetAPI = "MemberAction/readArtMemberId";
        apiDebugCode = "RAID";
		// The gameCenterId argument is sent under the googlePlayId key.
		data["googlePlayId"] = gameCenterId;
        data["pushToken"] = pushToken;
        data["countryName"] = country;

    }
    public override IEnumerator execute() {
        executing = Status.executing;
        yield return dbm.StartCoroutine(send());
        if (result.isSuccess && result.data != null) {
            dbm.id = JsonToValue.Long(result.data , "id");
        }
        executing = Status.completed;
    }
}
