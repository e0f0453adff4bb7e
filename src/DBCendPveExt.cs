/*
 * Reports the end of a PvE battle. The extension queues a DBCendPvE and polls every frame until it
 * completes. On failure it waits for SystemDialog.confirmDialog with the error message and then
 * calls DatabaseManager.hardRestart. The command gathers the battle outcome under pveSet and puts
 * the used battle items at the top level.
 */
using UnityEngine;
using LitJson;

[APItype.InformServerWithoutACK]
public static class DBCendPveExt
{
	public static System.Collections.IEnumerator endPvE(this DatabaseManager dbm,long pveID, int result, int starLevel, int totemCoin, int dinoID, float attDinoFinishHp, System.Collections.Generic.List<PvPHouseCoinInfoObject> houseCoin, System.Collections.Generic.List<int> battleItem)
	{
		DBCendPvE endPvE = new DBCendPvE(dbm,pveID,result,starLevel,totemCoin,dinoID,attDinoFinishHp,houseCoin,battleItem);
		dbm.commandQueue.push(endPvE);
		while( endPvE.executing != DBCommandBase.Status.completed ){ yield return null; }

		if (!endPvE.result.isSuccess) {
			yield return dbm.StartCoroutine (SystemDialog.confirmDialog(endPvE.getErrorMessage (), string.Empty));
			DatabaseManager.hardRestart ();
		}
	}
};

public class DBCendPvE : DBCommandBase {
	public DBCendPvE(DatabaseManager dbm, long pveID, int result, int starLevel, int tCoin, int dinoID, float attDinoFinishHp, System.Collections.Generic.List<PvPHouseCoinInfoObject> houseCoin, System.Collections.Generic.List<int> battleItem) : base(dbm) {
		priority = 101;
		targetAPI = "PveAction/endPve";
		apiDebugCode = "EPVE";
		
		data["pveSet"] = new JsonData();
		data["pveSet"]["id"] = pveID;
		data["pveSet"]["result"] = result;
		data["pveSet"]["dinoId"] = dinoID;
		data["pveSet"]["dinoHp"] = (double)attDinoFinishHp;
		data["pveSet"]["star"] = 1;
		data["pveSet"]["totemCoin"] = tCoin;
		// The coin list is turned into JSON text and parsed back so it can be nested as a JsonData
		// tree.
		data["pveSet"]["houseCoin"] = JsonMapper.ToObject(JsonMapper.ToJson(houseCoin));
		data["battleItems"] = JsonMapper.ToObject(JsonMapper.ToJson(battleItem));
		// This assignment replaces the 1 written above, so the star value sent is starLevel.
		data["pveSet"]["star"] = starLevel;
	}
}
