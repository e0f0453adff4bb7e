/*
 * Queues a daily-income harvest request and yields each frame until its status is completed. On
 * failure it awaits a confirm dialog with the error text, and only then reports the success flag
 * to the callback.
 */
using UnityEngine;
using System.Collections;

[APItype.InformServerWithACK]
public static class DBCharvestDailyIncomeExt
{
	public static IEnumerator harvestDailyIncome(this DatabaseManager dbm, System.Action<bool> isSuccess)
	{
		DBCharvestDailyIncome harvestDailyIncome = new DBCharvestDailyIncome(dbm);

		dbm.commandQueue.push(harvestDailyIncome);
		while (harvestDailyIncome.executing != DBCommandBase.Status.completed) {
			yield return null;
		}
        
		if (!harvestDailyIncome.result.isSuccess) {
			yield return dbm.StartCoroutine(SystemDialog.confirmDialog(harvestDailyIncome.getErrorMessage(), string.Empty));
		}
        
		isSuccess(harvestDailyIncome.result.isSuccess);
	}
}

public class DBCharvestDailyIncome : DBCommandBase
{
	public DBCharvestDailyIncome(DatabaseManager dbm) : base(dbm)
	{
		this.priority = 100;
		this.targetAPI = "TribalAction/harvestDailyIncome";
		this.apiDebugCode = "THDI";
	}
}
