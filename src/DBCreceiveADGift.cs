/*
 * Claims an ad gift and passes the awarded items to the callback once the command completes.
 */
using UnityEngine;
using LitJson;

[APItype.InformServerWithACK]
public static class DBCreceiveADGiftExt
{
	public static System.Collections.IEnumerator receiveADGift(this DatabaseManager dbm,System.Action<ItemInfoObject[]> resultItem)
	{
		DBCreceiveADGift receiveADGift = new DBCreceiveADGift(dbm);
		dbm.commandQueue.push(receiveADGift);
		while( receiveADGift.executing != DBCommandBase.Status.completed ) {
			yield return null;
		}
		
		resultItem(receiveADGift.resultItem);
	}
};

public class DBCreceiveADGift : DBCommandBase {
	public ItemInfoObject[] resultItem;

	public DBCreceiveADGift(DatabaseManager dbm) : base(dbm) {
		priority = 100;
		targetAPI = "MessageAction/receiveADGift";
		apiDebugCode = "MRCD";		
	}
	
	public override System.Collections.IEnumerator execute()
	{
		executing = Status.executing;

		yield return dbm.StartCoroutine( this.send() );
		// On success both branches build an array: one item per gifts entry, or an empty array
		// when gifts is absent. On failure resultItem stays null and the callback receives null.
		if (this.result.isSuccess) {
			if(result.data.Contains("gifts"))
			{
				resultItem = new ItemInfoObject[result.data["gifts"].Count];
				// Each item takes type and amount from its gift entry, -1 if missing, with 1 as
				// the third argument.
				for(int i=0;i<resultItem.Length;i++)
					resultItem[i] = new ItemInfoObject(
					JsonToValue.Int(result.data["gifts"][i], "type", -1),
					JsonToValue.Int(result.data["gifts"][i], "amount", -1 ),1);
			}
			else
				resultItem = new ItemInfoObject[0];
		}
		
		executing = Status.completed;
	}	
};
