/*
 * Queues a request carrying an item id to the soulGemToCoin endpoint and waits a frame at a time
 * until it completes. On failure it runs a confirm dialog with the error message, then passes the
 * success flag to the callback.
 */
using UnityEngine;
using System.Collections;

[APItype.InformServerWithACK]
public static class DBCbuyCashitemExt
{
	public static IEnumerator buyCashItem(this DatabaseManager dbm, string itemId, System.Action<bool> isSuccess)
	{
		DBCbuyCashItem buyCashItem = new DBCbuyCashItem(dbm, itemId);
        
		dbm.commandQueue.push(buyCashItem);
        while (buyCashItem.executing != DBCommandBase.Status.completed) {
            yield return null;
        }

		if (!buyCashItem.result.isSuccess) {
			yield return dbm.StartCoroutine(SystemDialog.confirmDialog(buyCashItem.getErrorMessage(), string.Empty));
		}

		isSuccess(buyCashItem.result.isSuccess);
	}
}

public class DBCbuyCashItem : DBCommandBase
{
	public DBCbuyCashItem(DatabaseManager dbm, string itemId) : base(dbm)
	{
		this.priority = 100;
		this.targetAPI = "CashflowAction/soulGemToCoin";
		this.apiDebugCode = "BYCN";
		this.data["itemId"] = itemId;
	}
}
