/*
 * Claims third-party gifts and hands the resulting items to the callback after the command
 * completes; each gift becomes an item from its type and amount, -1 when absent, with 1 as the
 * third argument.
 */
using UnityEngine;
using LitJson;

[APItype.RequestingData]
public static class DBCreceiveThirdPartyGiftExt
{
	public static System.Collections.IEnumerator receiveThirdPartyGift(this DatabaseManager dbm,System.Action<ItemInfoObject[]> resultItem)
	{
		DBCreceiveThirdPartyGift receiveThirdPartyGift = new DBCreceiveThirdPartyGift(dbm);
		dbm.commandQueue.push(receiveThirdPartyGift);
		while( receiveThirdPartyGift.executing != DBCommandBase.Status.completed ) {
			yield return null;
		}
		
		resultItem(receiveThirdPartyGift.resultItem);
	}
};

public class DBCreceiveThirdPartyGift : DBCommandBase {
	public ItemInfoObject[] resultItem;
	
	public DBCreceiveThirdPartyGift(DatabaseManager dbm) : base(dbm) {
		priority = 100;
		targetAPI = "MessageAction/receiveThirdPartyGift";
		apiDebugCode = "RTPG";		
	}
	
	public override System.Collections.IEnumerator execute()
	{
		executing = Status.executing;
		yield return dbm.StartCoroutine( this.send() );
		// Unlike DBCreceiveADGift, a success without gifts or a failure builds no array, so the
		// callback gets whatever resultItem already held, null for a new command.
		if (this.result.isSuccess && result.data.Contains("gifts")) {
			resultItem = new ItemInfoObject[result.data["gifts"].Count];
			for(int i=0;i<resultItem.Length;i++)
				resultItem[i] = new ItemInfoObject(
				JsonToValue.Int(result.data["gifts"][i], "type", -1),
				JsonToValue.Int(result.data["gifts"][i], "amount", -1 ), 1);
		}
		
		executing = Status.completed;
	}	
};
