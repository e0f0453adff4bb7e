/*
 * Sends a Google purchase, made of product id, token, transaction id and deposit id, to the server
 * as a queued command. The coroutine waits frame by frame for completion and awaits an error
 * dialog on failure. The callback receives the result only after that dialog coroutine finishes.
 */
using UnityEngine;
using System.Collections;

[APItype.InformServerWithACK]
public static class DBCpurchaseGoogleProductsExt
{
	public static IEnumerator purchaseGoogleProducts(this DatabaseManager dbm, string productId, string token, string transactionId, int depositId, System.Action<bool> isSuccess)
	{
		DBCpurchaseGoogleProducts purchaseGoogleProducts = new DBCpurchaseGoogleProducts(dbm, productId, token, transactionId, depositId);

		dbm.commandQueue.push(purchaseGoogleProducts);
		while (purchaseGoogleProducts.executing != DBCommandBase.Status.completed) {
			yield return null;
		}
        
		if (!purchaseGoogleProducts.result.isSuccess) {
			yield return dbm.StartCoroutine(SystemDialog.confirmDialog(purchaseGoogleProducts.getErrorMessage(), string.Empty));
		}

		isSuccess(purchaseGoogleProducts.result.isSuccess);
	}
}

public class DBCpurchaseGoogleProducts : DBCommandBase
{
	public DBCpurchaseGoogleProducts(DatabaseManager dbm, string productId, string token, string transactionId, int depositId) : base(dbm)
	{
		this.priority = 100;
		this.targetAPI = "CashflowAction/purchaseGoogleProducts";
		this.apiDebugCode = "PCGP";
		this.data["productId"] = productId;
		this.data["token"] = token;
		this.data["transactionId"] = transactionId;
		// Stored as text here, whereas the cash item list request stores its platform as an int.
		this.data["depositId"] = depositId.ToString();
	}
}
