/*
 * Sends an iOS purchase, made of product id, receipt data, transaction id and deposit id, as a
 * queued command. It polls each frame until the command completes, shows the error message in a
 * confirm dialog on failure, then passes the success flag to the callback.
 */
using UnityEngine;
using System.Collections;

[APItype.InformServerWithACK]
public static class DBCpurchaseIOSProductsExt
{
	public static IEnumerator purchaseIOSProducts(this DatabaseManager dbm, string productId, string receiptData, string transactionId, int depositId, System.Action<bool> isSuccess)
	{
		DBCpurchaseIOSProducts purchaseIOSProducts = new DBCpurchaseIOSProducts(dbm, productId, receiptData, transactionId, depositId);

		dbm.commandQueue.push(purchaseIOSProducts);
		while (purchaseIOSProducts.executing != DBCommandBase.Status.completed) {
			yield return null;
		}
        
		if (!purchaseIOSProducts.result.isSuccess) {
			yield return dbm.StartCoroutine(SystemDialog.confirmDialog(purchaseIOSProducts.getErrorMessage(), string.Empty));
		}

		isSuccess(purchaseIOSProducts.result.isSuccess);
	}
}

public class DBCpurchaseIOSProducts : DBCommandBase
{
	public DBCpurchaseIOSProducts(DatabaseManager dbm, string productId, string receiptData, string transactionId, int depositId) : base(dbm)
	{
		this.priority = 100;
		this.targetAPI = "CashflowAction/purchaseIOSProducts";
		this.apiDebugCode = "PCIP";
		this.data["productId"] = productId;
		// This is the only key in these requests spelled with a hyphen.
		this.data["receipt-data"] = receiptData;
		this.data["transactionId"] = transactionId;
		this.data["depositId"] = depositId.ToString();
	}
}
