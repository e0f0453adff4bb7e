/*
 * Requests the cash item list for a shop platform. Unlike the plain commands, it overrides execute
 * so a successful reply is parsed into the shop before the command is marked completed. The
 * waiting coroutine therefore resumes only once the shop data is updated, and it has no callback.
 */
using UnityEngine;
using System.Collections;

[APItype.RequestingData]
public static class DBCreadCashItemListExt
{
	public static IEnumerator readCashItemList(this DatabaseManager dbm, Shop.GroupId platform)
	{
		DBCreadCashItemList readCashItemList = new DBCreadCashItemList(dbm, platform);
        
		dbm.commandQueue.push(readCashItemList);
        while (readCashItemList.executing != DBCommandBase.Status.completed) {
            yield return null;
        }

		if (!readCashItemList.result.isSuccess) {
			yield return dbm.StartCoroutine(SystemDialog.confirmDialog(readCashItemList.getErrorMessage(), string.Empty));
		}
	}
}

public class DBCreadCashItemList : DBCommandBase
{
	Shop.GroupId platform;

	public DBCreadCashItemList(DatabaseManager dbm, Shop.GroupId platform) : base(dbm)
	{
		this.priority = 100;
		this.targetAPI = "CashflowAction/readItemList";
		this.apiDebugCode = "RDIL";
		this.data["platform"] = (int)platform;
		// Kept so execute can tell the parser which platform the reply belongs to.
		this.platform = platform;
	}
    
	public override IEnumerator execute()
	{
		// Sets the status before sending, so a queue count of executing commands includes this one
		// while send runs.
		this.executing = Status.executing;
		yield return this.dbm.StartCoroutine(this.send());

		if (this.result.isSuccess) {
			this.dbm.shop.parseCashItemList(this.result.data, this.platform);
		}

		this.executing = Status.completed;
	}
}
