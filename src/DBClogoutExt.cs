/*
 * Sends a logout request with no payload and waits for the command to complete; DBClogout sets
 * only its priority, endpoint and debug code and relies on the base execute. On failure the raw
 * server message is shown, then reboot is called.
 */
using LitJson;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;  

public static class DBClogoutExt {
    public static IEnumerator logout(this DatabaseManager dbm) {
        var logout = new DBClogout(dbm);
        dbm.commandQueue.push(logout);
        while (logout.executing != DBCommandBase.Status.completed) {
            yield return null;
        }
        if (!logout.result.isSuccess) {
            yield return dbm.StartCoroutine(SystemDialog.confirmDialog(logout.result.message));
            DatabaseManager.reboot();
        }
    }
}

public class DBClogout : DBCommandBase {
    public DBClogout(DatabaseManager dbm) : base(dbm) {
        priority = Priority.logout;
        targetAPI = "MemberAction/logout";
        apiDebugCode = "LGOT";
    }
}
