/*
 * Sends a new user name and country name to the server and waits until the command completes;
 * DBCupdateName sets only request data and relies on the base execute, and the extension reads no
 * result, so the caller gets no success or failure signal.
 */
using LitJson;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[APItype.InformServerWithACK]
public static class DBCupdateNameExt {
    public static IEnumerator updateName(this DatabaseManager dbm , string newUsername, string newCountryName) {
        var updateName = new DBCupdateName(dbm , newUsername , newCountryName);
        dbm.commandQueue.push(updateName);
        while (updateName.executing != DBCommandBase.Status.completed) {
            yield return null;
        }
    }
}

public class DBCupdateName : DBCommandBase {
    public DBCupdateName(DatabaseManager dbm , string newUsername , string newCountryName) : base(dbm) {
        priority = Priority.updateName;
        targetAPI = "MemberAction/updateName";
        apiDebugCode = "UPNA";
        data["name"] = newUsername;
        data["countryName"] = newCountryName;
    }
}
