/*
 * Queues a call to the PveAction/quitPve endpoint and resumes one frame later, ignoring the server
 * reply.
 */
using UnityEngine;
using LitJson;

[APItype.InformServerWithoutACK]
public static class DBCquitPVEExt
{
	public static System.Collections.IEnumerator quitPVE(this DatabaseManager dbm,int dinoID, float attDinoFinishHp)
	{
		DBCquitPVE quitPVE = new DBCquitPVE(dbm, dinoID, attDinoFinishHp);
		dbm.commandQueue.push(quitPVE);
		yield return null;
	}
};

public class DBCquitPVE : DBCommandBase {
	public DBCquitPVE(DatabaseManager dbm, int dinoID, float attDinoFinishHp) : base(dbm) {
		priority = 100;
		targetAPI = "PveAction/quitPve";
		apiDebugCode = "QPVE";
	}
}
