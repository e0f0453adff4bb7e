/*
 * Registers a member with a country and gift choice. The extension queues DBCregister, waits for
 * completion, and on failure shows the error dialog and calls reboot. On success the command
 * stores the returned id, login hash and name and calls updateMemberData.
 */
using LitJson;
using System.Collections;
using System.Collections.Generic;

public static class DBCregisterExt {
    public static IEnumerator register(this DatabaseManager dbm , int country , bool haveGift) {
        var register = new DBCregister(dbm , country , haveGift);
        dbm.commandQueue.push(register);
        while (register.executing != DBCommandBase.Status.completed) {
            yield return null;
        }
        if (!register.result.isSuccess) {
            yield return dbm.StartCoroutine(SystemDialog.confirmDialog(register.getErrorMessage()));
            DatabaseManager.reboot();
        }
    }
}

public class DBCregister : DBCommandBase {
    public DBCregister(DatabaseManager dbm , int country , bool haveGift) : base(dbm) {
        priority = Priority.authentication;
        targetAPI = "MemberAction/register";
        apiDebugCode = "RTRG";
        // The current dbm.id goes out as memberId and is then replaced by the id the server
        // returns.
        data["memberId"] = dbm.id;
        data["country"] = country;
        data["haveGift"] = haveGift;
    }
    public override IEnumerator execute() {
        executing = Status.executing;
        yield return dbm.StartCoroutine(send());
        if (result.isSuccess) {
            dbm.id = JsonToValue.Long(result.data["member"] , "id");
            dbm.loginHash = JsonToValue.Long(result.data["member"] , "loginHash");
            // userInfo is created on demand so the returned name can be stored when no userInfo
            // exists yet.
            if (dbm.userInfo == null) {
                dbm.userInfo = new FriendInfoObject();
            }
            dbm.userInfo.name = JsonToValue.String(result.data["member"] , "name");
            dbm.updateMemberData();
        }
        executing = Status.completed;
    }
}
