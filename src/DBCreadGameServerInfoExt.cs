/*
 * Fetches the list of game servers into dbm.gameServerList. The extension queues the command,
 * waits for completion, and on failure shows the error dialog and calls reboot.
 */
using LitJson;
using System.Collections;
using System.Collections.Generic;

public static class DBCreadGameServerInfoExt {
    public static IEnumerator readGameServerInfo(this DatabaseManager dbm) {
        var readGameServerInfo = new DBCreadGameServerInfo(dbm);
        dbm.commandQueue.push(readGameServerInfo);
        while (readGameServerInfo.executing != DBCommandBase.Status.completed) {
            yield return null;
        }
        if (!readGameServerInfo.result.isSuccess) {
            yield return dbm.StartCoroutine(SystemDialog.confirmDialog(readGameServerInfo.getErrorMessage()));
            DatabaseManager.reboot();
        }
    }
}

public class DBCreadGameServerInfo : DBCommandBase {
    public DBCreadGameServerInfo(DatabaseManager dbm) : base(dbm) {
        priority = Priority.update;
        targetAPI = "MemberAction/readGameServerInfo";
        apiDebugCode = "RGSI";
    }
    public override IEnumerator execute() {
        executing = Status.executing;
        yield return dbm.StartCoroutine(send());
        if (result.isSuccess) {
            // Cleared only on success, so a failed request keeps the previous list; each entry is
            // logged with its index and host URL as it is added.
            dbm.gameServerList.Clear();
            for (int i = 0 ; i < result.data["gameServerInfoList"].Count ; i++) {
                dbm.gameServerList.Add(new GameServerInfoObject(result.data["gameServerInfoList"][i]));
                UnityEngine.Debug.LogFormat("GameServer[{0}]:{1}" , i , dbm.gameServerList[i].hostUrl);
            }
        }
        executing = Status.completed;
    }
}
