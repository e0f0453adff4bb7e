/*
 * Checks the client version against the server. The command sends the version string and a
 * platform code; on success it sets the shared server and resource URLs on DBCommandBase, the
 * review flag and, when present, the chat server host and port. The extension waits for completion
 * and then passes the success flag and the update link to its two callbacks.
 */
using LitJson;
using System.Collections;
using System.Collections.Generic;
using System;

public static class DBCversionCheckExt {
    public static IEnumerator versionCheck(this DatabaseManager dbm , string version , Action<bool> versionResult , Action<string> updateLink) {
        var versionCheck = new DBCversionCheck(dbm , version);
        dbm.commandQueue.push(versionCheck);
        while (versionCheck.executing != DBCommandBase.Status.completed) {
            yield return null;
        }
        versionResult(versionCheck.versionResult);
        updateLink(versionCheck.updateLink);
    }
}

public class DBCversionCheck : DBCommandBase {
    public bool versionResult;
    public string updateLink;
    public DBCversionCheck(DatabaseManager dbm , string version) : base(dbm) {
        priority = Priority.versionCheck;
        targetAPI = "";
        int device;
        // Platforms other than Android and iOS also report 1.
        if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.Android) {
            device = 1;
        }
        else if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.IPhonePlayer) {
            device = 2;
        }
        else {
            device = 1;
        }
        data["ver"] = version;
        data["platform"] = device;
    }
    public override IEnumerator execute() {
        executing = Status.executing;
        yield return dbm.StartCoroutine(send());
        // Success of the request is itself the version verdict: a failed request reports false.
        versionResult = result.isSuccess;
        if (!result.isSuccess) {
            updateLink = string.Empty;
            if (result.data != null) {
                // On failure with data the link comes from the android field of the reply; without
                // data it stays empty.
                updateLink = (string)result.data["android"];
            }
        }
        else {
            // serverURL and resourceURL are static fields, shared by every DBCommandBase instance.
            DBCommandBase.serverURL = (string)result.data["server"];
			DBCommandBase.resourceURL = JsonToValue.String(result.data["resource"], "server");
            // This code only ever sets the flag to true; a false value in the reply leaves it
            // unchanged.
            if ((bool)result.data["isReview"]) dbm.isReviewVersion = true;
			UnityEngine.Debug.LogFormat("isReviewVersion:{0}" , dbm.isReviewVersion);
			if(result.data.Contains("chat")){
                dbm.chatRoom.server = JsonToValue.String(result.data["chat"] , "server");
                dbm.chatRoom.port = JsonToValue.Int(result.data["chat"] , "port");
			}
        }
        executing = Status.completed;
    }
}
