/*
 * Redeems a third-party gift by item id. The extension queues the command, waits until its execute
 * marks it completed, and reports the granted items through the callback, which gets null if the
 * call failed or the reply had no gifts list.
 */
using LitJson;
using System.Collections;
using System.Collections.Generic;
using System;

[APItype.RequestingData]
public static class DBCconvertThirdPartyGiftExt {
	public static IEnumerator convertThirdPartyGift(this DatabaseManager dbm,string itemId , Action<ItemInfoObject[]> resultItem){
		var convertThirdPartyGift = new DBCconvertThirdPartyGift(dbm , itemId);
		dbm.commandQueue.push(convertThirdPartyGift);
		while(convertThirdPartyGift.executing != DBCommandBase.Status.completed){
			yield return null;
		}
		resultItem(convertThirdPartyGift.resultItem);
	}
}

public class DBCconvertThirdPartyGift : DBCommandBase {
	public ItemInfoObject[] resultItem;
	public DBCconvertThirdPartyGift(DatabaseManager dbm , string itemId) : base(dbm){
		priority = Priority.materialChange;
		targetAPI = "MessageAction/convertThirdPartyGift";
		apiDebugCode = "CTPG";
		data["itemId"] = itemId;
	}

	public override IEnumerator execute () {
		executing = Status.executing;
		yield return dbm.StartCoroutine (send());
		if(result.isSuccess){
			if(result.data.Contains("gifts")){
				resultItem = new ItemInfoObject[result.data["gifts"].Count];
				for(int i = 0 ; i < resultItem.Length;i++){
					// Each gift object supplies type and amount; the third constructor argument is
					// fixed at 1 for every entry.
					resultItem[i] = new ItemInfoObject (JsonToValue.Int(result.data["gifts"][i] , "type") , JsonToValue.Int(result.data["gifts"][i] , "amount") ,  1);
				}
			}
		}
		executing = Status.completed;
	}
}
