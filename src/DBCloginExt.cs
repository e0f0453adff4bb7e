/*
 * Logs the member in. DBClogin packs push token, country, locale and a platform code into a
 * loginInfo object, and on a successful reply with data stores the member id and login hash and
 * calls updateMemberData. The extension queues the command, polls until completed, and on failure
 * shows the error dialog and calls reboot.
 */
using LitJson;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class DBCloginExt {
    public static IEnumerator login(this DatabaseManager dbm) {
        var login = new DBClogin(dbm);
        dbm.commandQueue.push(login);
        while (login.executing != DBCommandBase.Status.completed) {
            yield return null;
        }
        if (!login.result.isSuccess) {
            yield return dbm.StartCoroutine(SystemDialog.confirmDialog(login.getErrorMessage()));
            DatabaseManager.reboot();
        }
    }
}

public class DBClogin : DBCommandBase {
    public DBClogin(DatabaseManager dbm) : base(dbm) {
        priority = Priority.login;
        targetAPI = "MemberAction/login";
        apiDebugCode = "LGIN";
		data["loginInfo"] = new JsonData();
		data["loginInfo"]["pushToken"] = GFManager.Instance.pushToken;
		data["loginInfo"]["country"] = GFManager.Instance.country;
		data["loginInfo"]["language"] = dbm.locale;
		// Platform codes sent: 1 for Android, 2 for iOS, 99 for every other runtime, including the
		// editor and desktop builds.
		if (Application.platform == RuntimePlatform.Android) {
			data["loginInfo"]["platform"] = 1; //android
		}
		else if (Application.platform == RuntimePlatform.IPhonePlayer) {
			data["loginInfo"]["platform"] = 2; //ios
		}
		else {
			data["loginInfo"]["platform"] = 99; //other
		}
    }
    public override IEnumerator execute() {
        executing = Status.executing;
        yield return dbm.StartCoroutine(send());
        // The null check lets a success reply with no data pass without touching the stored id or
        // hash.
        if (result.isSuccess && result.data != null) {
            dbm.id = JsonToValue.Long(result.data["member"], "id");
            dbm.loginHash = JsonToValue.Long(result.data["member"], "loginHash");
            dbm.updateMemberData();
        }
        executing = Status.completed;
    }
}
