/*
 * Registers a development member, either with no payload or with a country and gift flag. Both
 * extension overloads queue a DBCdevRegister, poll until it completes, and on failure show the
 * error in a confirm dialog and then call DatabaseManager.reboot. On success the command stores
 * the returned member id and login hash on the manager and calls updateMemberData.
 */
using LitJson;
using System.Collections;
using System.Collections.Generic;

public static class DBCdevRegisterExt {
    public static IEnumerator devRegister(this DatabaseManager dbm) {
        var devRegister = new DBCdevRegister(dbm);
        dbm.commandQueue.push(devRegister);
        while (devRegister.executing != DBCommandBase.Status.completed) {
            yield return null;
        }
        if (!devRegister.result.isSuccess) {
            yield return dbm.StartCoroutine(SystemDialog.confirmDialog(devRegister.getErrorMessage()));
            DatabaseManager.reboot();
        }
    }

	public static IEnumerator devRegister(this DatabaseManager dbm , int selectCountry , bool haveGift) {
		var devRegister = new DBCdevRegister(dbm, selectCountry , haveGift);
		dbm.commandQueue.push(devRegister);
		while (devRegister.executing != DBCommandBase.Status.completed) {
			yield return null;
		}
		if (!devRegister.result.isSuccess) {
			yield return dbm.StartCoroutine(SystemDialog.confirmDialog(devRegister.getErrorMessage()));
			DatabaseManager.reboot();
		}
	}
}

public class DBCdevRegister : DBCommandBase {
    public DBCdevRegister(DatabaseManager dbm) : base(dbm) {
        priority = Priority.authentication;
        targetAPI = "MemberAction/devRegister";
        apiDebugCode = "DVRG";
    }
	/// <summary>
	/// Same endpoint as the parameterless form; only this overload adds country and haveGift to the
	/// request data.
	/// </summary>
	public DBCdevRegister(DatabaseManager dbm , int selectCountry , bool haveGift) : base(dbm) {
		priority = Priority.authentication;
		targetAPI = "MemberAction/devRegister";
		apiDebugCode = "DVRG";
		data["country"] = selectCountry;
		data["haveGift"] = haveGift;
	}
    public override IEnumerator execute() {
        executing = Status.executing;
        yield return dbm.StartCoroutine(send());
        if (result.isSuccess) {
            // Both values come from the member object of the reply and are assigned before
            // updateMemberData runs.
            dbm.id = JsonToValue.Long(result.data["member"], "id");
            dbm.loginHash = JsonToValue.Long(result.data["member"], "loginHash");
            dbm.updateMemberData();
        }
        executing = Status.completed;
    }
}
