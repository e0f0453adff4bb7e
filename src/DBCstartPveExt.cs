/*
 * Starts a PvE stage with a stage id, a dino id and per-person stamina costs. On success execute
 * stores the returned pveId in dbm.pvpSetInfoObject and rebuilds its first-clear and pass reward
 * lists from pveStage; the extension waits for this, so the caller can read those fields right
 * after.
 */
using UnityEngine;
using LitJson;
using System.Collections.Generic;

[APItype.RequestingData]
public static class DBCstartPveExt
{
	public static System.Collections.IEnumerator startPvE(this DatabaseManager dbm,int stageID, int dinoID, List<int> peopleStaminaCost)
	{
		DBCstartPvE startPvE = new DBCstartPvE(dbm,stageID,dinoID,peopleStaminaCost);
		dbm.commandQueue.push(startPvE);
		while( startPvE.executing != DBCommandBase.Status.completed ){ yield return null; }
	}
};

public class DBCstartPvE : DBCommandBase {
	public DBCstartPvE(DatabaseManager dbm,int stageID, int dinoID, List<int> peopleStaminaCost) : base(dbm) {
		priority = 101;
		targetAPI = "PveAction/startPve";
		apiDebugCode = "SPVE";
		
		data["pveSet"] = new JsonData();
		data["pveSet"]["pveStageId"] = stageID;
		data["pveSet"]["dinoId"] = dinoID;
		// The int list is written as JSON text and read back to nest it as a JsonData array, for
		// example [2, 0, 5].
		data["pveSet"]["peopleStaminaCost"] = JsonMapper.ToObject(new JsonReader(JsonMapper.ToJson(peopleStaminaCost)));
	}
	
	public override System.Collections.IEnumerator execute()
	{
		executing = Status.executing;
		yield return dbm.StartCoroutine(  this.send() );
		if(this.result.isSuccess)
		{
			// A reply without pveId stores -1.
			dbm.pvpSetInfoObject.id = JsonToValue.Long(result.data,"pveId",-1);
			dbm.pvpSetInfoObject.extraWinRewards = new System.Collections.Generic.List<ItemInfoObject>();// 初始化勝利額外獎勵
			// Each firstGifts entry such as type 5, amount 20 becomes ItemInfoObject(5, 20, 1);
			// without firstGifts the list stays empty.
			if( result.data["pveStage"].Contains("firstGifts") )
				for(int i=0;i<result.data["pveStage"]["firstGifts"].Count;i++)
			{
				int type = JsonToValue.Int(result.data["pveStage"]["firstGifts"][i],"type",-1);
				int amount = JsonToValue.Int(result.data["pveStage"]["firstGifts"][i],"amount",-1);
				
				dbm.pvpSetInfoObject.extraWinRewards.Add(new ItemInfoObject(type,amount,1));
			}
			// winRewards is rebuilt the same way from passGifts, so a successful start drops the
			// rewards of an earlier stage.
			dbm.pvpSetInfoObject.winRewards = new System.Collections.Generic.List<ItemInfoObject>();
			if( result.data["pveStage"].Contains("passGifts") )
				for(int i=0;i<result.data["pveStage"]["passGifts"].Count;i++)
			{
				int type = JsonToValue.Int(result.data["pveStage"]["passGifts"][i],"type",-1);
				int amount = JsonToValue.Int(result.data["pveStage"]["passGifts"][i],"amount",-1);
				
				dbm.pvpSetInfoObject.winRewards.Add(new ItemInfoObject(type,amount,1));
			}
		}
		executing = Status.completed;
	}
}
