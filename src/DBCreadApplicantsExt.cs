/*
 * Queues a DBCreadApplicants command and polls each frame until it reports completed; nothing is
 * returned.
 */
using System.Collections;

[APItype.RequestingData]
public static class DBCreadApplicantsExt {
	public static IEnumerator readGuildCandidates(this DatabaseManager dbm) {
		DBCreadApplicants readApplicants = new DBCreadApplicants(dbm);
		dbm.commandQueue.push(readApplicants);
		while (readApplicants.executing != DBCommandBase.Status.completed) {
			yield return null;
		}
	}
}
