/*
 * Refills stamina for a list of people by id and waits until the queued command is completed. The
 * execute override only sends the request and reads nothing back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;

[APItype.InformServerWithoutACK]
public static class DBCpeopleFillStaminaExt {
    public static IEnumerator peopleFillStamina(this DatabaseManager dbm, List<int> peopleIds) {
        DBCpeopleFillStamina peopleFillStamina = new DBCpeopleFillStamina(dbm, peopleIds);
        dbm.commandQueue.push(peopleFillStamina);

        while(peopleFillStamina.executing != DBCommandBase.Status.completed) {
            yield return null;
        }
    }
}

public class DBCpeopleFillStamina : DBCommandBase {

    public DBCpeopleFillStamina(DatabaseManager dbm, List<int> peopleIds)
        :base(dbm) {
        priority = 100;
        targetAPI = "PeopleAction/peopleFullStamina";
        apiDebugCode = "TPFS";

        data["peopleIds"] = new JsonData();
        // Fixes the type as an array so an empty id list is still sent as an array; each Add call
        // sets that type only when at least one id is added.
        data["peopleIds"].SetJsonType(JsonType.Array);
        for (int i=0; i<peopleIds.Count; ++i) {
            data["peopleIds"].Add(peopleIds[i]);
        }
    }

    /// <summary>
    /// Marks itself executing, awaits the request, then completes; any response data is ignored.
    /// </summary>
    public override IEnumerator execute() {
        executing = Status.executing;

        // request server
        yield return dbm.StartCoroutine(send());

        executing = Status.completed;
    }
}
