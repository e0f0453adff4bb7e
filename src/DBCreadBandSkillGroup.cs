/*
 * Refreshes the band skills in one group. The extension queues the command and waits for it to
 * complete, then shows any error message in a dialog. On success, execute writes each returned
 * skill's exp and recommend flag into dbm.guildDetail, and its level into dbm.guildSummary.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;

[APItype.RequestingData]
public static class DBCreadBandSkillGroupExt {
    public static IEnumerator readBandSkillGroup(this DatabaseManager dbm, int groupId) {
        DBCreadBandSkillGroup readBandSkillGroup = new DBCreadBandSkillGroup(dbm, groupId);
        dbm.commandQueue.push(readBandSkillGroup);

        while(readBandSkillGroup.executing != DBCommandBase.Status.completed) {
            yield return null;
        }
        // Any non-empty message triggers the dialog, even after a success.
        if(!string.IsNullOrEmpty(readBandSkillGroup.result.message)){
            yield return dbm.StartCoroutine(SystemDialog.confirmDialog(readBandSkillGroup.getErrorMessage(), string.Empty));
        }
    }
}

public class DBCreadBandSkillGroup : DBCommandBase {
    public DBCreadBandSkillGroup(DatabaseManager dbm, int groupId)
        :base(dbm) {
        priority = 100;
        targetAPI = "BandAction/readBandSkillGroup";
        apiDebugCode = "RBSG";
        // Only the group id is sent; the server decides which skills it returns.
        data["groupId"] = groupId;
    }

    public override IEnumerator execute() {
        executing = Status.executing;

        // request server
        yield return dbm.StartCoroutine(send());

        // handle result
        if(result.isSuccess && ((IDictionary)result.data).Contains("bandSkillList")) {
            // update client returned data
            JsonData json = result.data["bandSkillList"];
            // guildDetail and guildSummary must already be loaded, since both are dereferenced for
            // every entry.
            for(int i=0; i<json.Count; ++i) {
                int id = JsonToValue.Int(json[i], "id", -1);
                // For an entry with id 3, exp 120, recommend true and level 2, detail skill 3 gets
                // exp 120 and recommend true.
                dbm.guildDetail.skillInfo[id].exp = JsonToValue.Int(json[i], "exp", -1);
                dbm.guildDetail.skillInfo[id].recommend = JsonToValue.Bool(json[i], "recommend", false);

                // The same entry's level goes into the summary, so summary skill 3 becomes 2.
                dbm.guildSummary.skillInfo[id] = JsonToValue.Int(json[i], "level", -1);
            }
        }

        executing = Status.completed;
    }
}
