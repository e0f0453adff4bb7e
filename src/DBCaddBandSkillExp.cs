/*
 * Sends a skill id, resource type and amount to the server. When a successful reply contains
 * bandSkillList, each entry's exp and recommend are copied into guildDetail.skillInfo and its
 * level into guildSummary.skillInfo, keyed by the entry's id. The caller waits on the queued
 * command, sees a fixed localized dialog if any reply message came back, and receives the success
 * flag.
 */
using System;
using System.Collections;

[APItype.RequestingData]
public static class DBCaddBandSkillExpExt {
	public static IEnumerator addBandSkillExp(this DatabaseManager dbm, int skillID, ResourceType resourceType, int amount, Action<bool> result) {
		DBCaddBandSkillExp addBandSkillExp = new DBCaddBandSkillExp(dbm, skillID, resourceType, amount);
		dbm.commandQueue.push(addBandSkillExp);
		while (addBandSkillExp.executing != DBCommandBase.Status.completed) {
			yield return null;
		}
		if (!string.IsNullOrEmpty(addBandSkillExp.result.message)) {
			yield return dbm.StartCoroutine(SystemDialog.confirmDialog(dbm.localeString("dialogs", "guildSkillFullExp", "description"), ""));
		}
		result(addBandSkillExp.result.isSuccess);
	}
}

public class DBCaddBandSkillExp : DBCommandBase {
	public DBCaddBandSkillExp(DatabaseManager dbm, int skillID, ResourceType resourceType, int amount) : base(dbm) {
		priority = 100;
		targetAPI = "BandAction/addBandSkillExp";
		apiDebugCode = "ABSE";
		data["id"] = skillID;
		// The enum is sent as its integer value.
		data["resourceType"] = (int)resourceType;
		data["amount"] = amount;
	}

	override public IEnumerator execute() {
		executing = Status.executing;
		yield return dbm.StartCoroutine(send());
		// Checking Contains first means a successful reply without the list leaves all skill info
		// untouched.
		if (result.isSuccess && ((IDictionary)result.data).Contains("bandSkillList")) {
			LitJson.JsonData json = result.data["bandSkillList"];
			for (int i = 0; i < json.Count; i++) {
				// An entry without an id gives -1, which is then used as the key into both
				// skillInfo collections; missing exp and level also become -1 and missing
				// recommend becomes false.
				int id = LitJson.JsonToValue.Int(json[i], "id", -1);
				dbm.guildDetail.skillInfo[id].exp = LitJson.JsonToValue.Int(json[i], "exp", -1);
				dbm.guildDetail.skillInfo[id].recommend = LitJson.JsonToValue.Bool(json[i], "recommend", false);
				dbm.guildSummary.skillInfo[id] = LitJson.JsonToValue.Int(json[i], "level", -1);
			}
		}
		executing = Status.completed;
	}
}
