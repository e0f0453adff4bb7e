/*
 * Queues a request with one skill id, waits until it completes, and shows the command's error
 * message if the reply carried one. execute stores the reply's success flag in isSuccess, but this
 * extension method does not pass that value on, so its caller learns nothing of the outcome.
 */
using System.Collections;

[APItype.InformServerWithoutACK]
public static class DBCchangeBandSkillRecommendExt {
	public static IEnumerator changeBandSkillRecommend(this DatabaseManager dbm, int skillID) {
		DBCchangeBandSkillRecommend changeBandSkillRecommend = new DBCchangeBandSkillRecommend(dbm, skillID);
		dbm.commandQueue.push(changeBandSkillRecommend);
		while (changeBandSkillRecommend.executing != DBCommandBase.Status.completed) {
			yield return null;
		}
		if (!string.IsNullOrEmpty(changeBandSkillRecommend.result.message)) {
			yield return dbm.StartCoroutine(SystemDialog.confirmDialog(changeBandSkillRecommend.getErrorMessage(), ""));
		}
	}
}

public class DBCchangeBandSkillRecommend : DBCommandBase {
	public bool isSuccess;
	public DBCchangeBandSkillRecommend(DatabaseManager dbm, int skillID) : base(dbm) {
		priority = 100;
		targetAPI = "BandAction/changeBandSkillRecommend";
		apiDebugCode = "CBSR";
		data["id"] = skillID;
	}

	override public IEnumerator execute () {
		executing = Status.executing;
		yield return dbm.StartCoroutine(send());
		// isSuccess is written before completed is set, so anything that sees completed also sees
		// the final value.
		isSuccess = result.isSuccess;
		executing = Status.completed;
	}
}
