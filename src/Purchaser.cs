/*
 * Wraps Unity IAP for consumable products and reports outcomes through the onPurchaseFinish event.
 * initProduct must run first: it registers product ids from the shop data and waits until the
 * store's initialisation callback fires. Buy starts a purchase carrying a JSON developer payload.
 * The store then calls ProcessPurchase, which hands the product to completePurchase; that passes
 * the receipt data to dbManager.purchaseGoogleProducts and confirms the purchase to the store only
 * when that call succeeds.
 */
using System;
using System.Collections;       
using System.Collections.Generic;
using UnityEngine;
// Unity IAP
using UnityEngine.Purchasing;
using LitJson;

public class Purchaser : IStoreListener
{
	/// <summary>
	/// None and Success sit below zero so they cannot clash with the values from 0 to 2.
	/// OnInitializeFailed produces those values by casting the store's failure reason, so these
	/// numbers must keep matching that enum.
	/// </summary>
	public enum InitializationResule
	{
		None = -2,

		Success = -1,

		/// <summary>
		/// IAP is not supported for the platform and store combination, or the store is not enabled or available on this device.
		/// </summary>
		PurchasingUnavailable = 0,

        NoProductsAvailable = 1,

		AppNotKnown = 2
	}

	/// <summary>
	/// Values from 0 up come from casting the store's PurchaseFailureReason in OnPurchaseFailed, so
	/// their order must match it. completePurchase also reports PaymentDeclined when the server
	/// call fails.
	/// </summary>
	public enum PurchaseResult
	{
        None = -2,
		Success = -1,		
		PurchasingUnavailable = 0,
		ExistingPurchasePending = 1,
		ProductUnavailable = 2,
		SignatureInvalid = 3,
		UserCancelled = 4,
        PaymentDeclined = 5,
        Unknown = 6
	}

	public delegate void onPurchaseFinishDelegate(PurchaseResult result);
	public event onPurchaseFinishDelegate onPurchaseFinish; 

    DatabaseManager dbManager;
	private IStoreController m_StoreController;
	private IExtensionProvider m_StoreExtensionProvider;

	/// <summary>
	/// Stays None until OnInitialized or OnInitializeFailed runs; initProduct polls it.
	/// </summary>
	private InitializationResule initializationResule;

	void Initialize()
	{
        dbManager = DatabaseManager.getRuntime();

		m_StoreController = null;
		m_StoreExtensionProvider = null;
		initializationResule = InitializationResule.None;

		// Product ids come from three shop lists, all registered as Consumable; entries with an
		// empty itemId are skipped.
		var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

		foreach (var data in dbManager.shop.validStoreEvents) {
			// Static data is looked up by event id, so each id must exist in storeEventData.
			var staticInfo = dbManager.shop.storeEventData[data.id];
			if (staticInfo.itemId != string.Empty) {
                Debug.LogFormat("init staticInfo.itemId:{0}", staticInfo.itemId);
				builder.AddProduct (staticInfo.itemId, ProductType.Consumable);
			}
		}
        foreach (var data in dbManager.shop.dailyIncomeEvents) {
            var staticInfo = dbManager.shop.storeEventData[data.id];
            if (staticInfo.itemId != string.Empty)
            {
                Debug.LogFormat("init staticInfo.itemId:{0}", staticInfo.itemId);
                builder.AddProduct(staticInfo.itemId, ProductType.Consumable);
            }
        }
        foreach (var data in dbManager.shop.cashToSoulGemItemList)
        {
            if (data.itemId != string.Empty)
            {
                Debug.LogFormat("cashToSoulGemItemList.itemId:{0}", data.itemId);
                builder.AddProduct(data.itemId, ProductType.Consumable);
            }
        }
		// Asynchronous: the result arrives later through OnInitialized or OnInitializeFailed.
		UnityPurchasing.Initialize(this, builder);
	}



	private bool IsInitialized()
	{
		// Both references are set together only on success, so failed or unfinished initialisation
		// counts as not ready.
		return m_StoreController != null && m_StoreExtensionProvider != null;
	}



    public IEnumerator initProduct()
	{		
		Initialize ();
		// The loop also ends on failure, because OnInitializeFailed replaces None with a reason
		// value.
		while (initializationResule == InitializationResule.None) {
			yield return null;
		}
	}

	// 購買
    public void Buy(int depositId, string productId)
	{		
		if (IsInitialized()) { 			
                        
			// Produces a developerPayload such as {"productId":"x","depositId":5};
			// completePurchase later reads depositId back out of the receipt.
			Dictionary<string, object> payload = new Dictionary<string, object>();
			payload.Add("productId", productId);
            payload.Add("depositId", depositId);
			string developerPayload = JsonMapper.ToJson(payload);
						
            Product product = m_StoreController.products.WithID(productId);
			
			if (product != null && product.availableToPurchase) {
				Debug.Log (string.Format ("Purchasing product asychronously: '{0}'", product.definition.id));
				m_StoreController.InitiatePurchase (product, developerPayload);

                // Recorded and saved before the store answers, and reset to -1 in completePurchase
                // only after a successful server call.
                dbManager.currentDepositId = depositId;
                dbManager.updateMemberData();
				return;
			} else {
				// An unknown or unavailable id fails at once with ProductUnavailable, and nothing
				// is sent to the store.
				if (onPurchaseFinish != null) {
					onPurchaseFinish (PurchaseResult.ProductUnavailable);
				}
				return;
			}
		}
		else {
			if (onPurchaseFinish != null) {
				onPurchaseFinish (PurchaseResult.PurchasingUnavailable);
			}
			
			return;
		}
	}

    public Product getProduct(string productId) {
        if (IsInitialized())
        {
            return m_StoreController.products.WithID(productId);
        }
        return null;
    }

    public string getLocalePriceString(string productId)
    {
        if (IsInitialized())
        {
            Product product = m_StoreController.products.WithID(productId);
            if (product == null) { return string.Empty; }
            // Gives the currency code and localized price, e.g. USD 0.99, or an empty string when
            // the store is not ready or the id is unknown.
            return product.metadata.isoCurrencyCode + " " + product.metadata.localizedPrice.ToString();
        }
        return string.Empty;
    }


	#region IStoreListener impolemented

	public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
	{
		// Purchasing has succeeded initializing. Collect our Purchasing references.		
		Debug.Log("OnInitialized: PASS");
			
		m_StoreController = controller;
		m_StoreExtensionProvider = extensions;
		initializationResule = InitializationResule.Success;
	}


	public void OnInitializeFailed(InitializationFailureReason error)
	{
		// Purchasing set-up has not succeeded. 
		Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
		initializationResule = (InitializationResule)error;
	}


	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
	{    
		Debug.Log("ProcessPurchase id: " + args.purchasedProduct.definition.id);
            
        Debug.Log("ProcessPurchase storeSpecificId:  " + args.purchasedProduct.definition.storeSpecificId);

        Debug.Log("ProcessPurchase receipt: " + args.purchasedProduct.receipt);


		// The product is handled in a coroutine so the server call can span several frames.
		EmptyGameObject.Instance.StartCoroutine (completePurchase(args.purchasedProduct));

        // Pending keeps the transaction open with the store until ConfirmPendingPurchase is called
        // after a successful server call.
        return PurchaseProcessingResult.Pending;
	}   
	

	public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
	{
		// A product purchase attempt did not succeed. Check failureReason for more detail.
		Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}",product.definition.storeSpecificId, failureReason));

		if (onPurchaseFinish != null) {
			// The cast relies on PurchaseResult using the same numbering as the store's reasons.
			onPurchaseFinish ((PurchaseResult)failureReason);
		}
	}
	#endregion IStoreListener impolemented
    /// GoogleProduct API 購買方法
    public IEnumerator completePurchase(Product product)
	{
		bool isSuccess = false;

        string productId = product.definition.storeSpecificId;
        string transactionID = product.transactionID;
        // The receipt nests JSON inside strings. Its Payload holds JSON whose json field holds
        // JSON again, and that carries purchaseToken and developerPayload; developerPayload is
        // itself the JSON built in Buy.
        JsonData receiptData = JsonMapper.ToObject(product.receipt);
        Debug.LogFormat("completePurchase receiptData:{0}", receiptData.ToJson());
        JsonData payload = JsonMapper.ToObject(JsonToValue.String(receiptData, "Payload", string.Empty));
        Debug.LogFormat("completePurchase payload:{0}", payload.ToJson());
        JsonData payloadJson = JsonMapper.ToObject(JsonToValue.String(payload, "json", string.Empty));
        Debug.LogFormat("completePurchase payloadJson:{0}", payloadJson.ToJson());
        string token = JsonToValue.String(payloadJson, "purchaseToken", string.Empty);
        string developerPayload = JsonToValue.String(payloadJson, "developerPayload", string.Empty);
        JsonData payloadData = JsonMapper.ToObject(developerPayload);
        // Falls back to -1 when the payload has no depositId.
        int depositId = JsonToValue.Int(payloadData, "depositId", -1);
        // Waits for the server call, whose callback sets isSuccess.
        yield return EmptyGameObject.Instance.StartCoroutine(dbManager.purchaseGoogleProducts (
            productId, token, transactionID, depositId, 
            delegate (bool r) 
			{
                isSuccess = r;
            }
        ));
		
		if (isSuccess) {
            // Confirmed only on success, so a failed server call leaves the purchase pending with
            // the store.
            m_StoreController.ConfirmPendingPurchase(product);
            dbManager.currentDepositId = -1;
            dbManager.updateMemberData();
            if (onPurchaseFinish != null)
            {
                onPurchaseFinish(PurchaseResult.Success);
            }
            else
            {
                // With no subscriber, a success is announced through a confirm dialog instead of
                // the event.
                yield return EmptyGameObject.Instance.StartCoroutine(SystemDialog.confirmDialog(dbManager.localeString("dialogs", "purchase", "reissue"), string.Empty));                
            }
		} else {
			if (onPurchaseFinish != null) {
                // Any failure of the server call is reported as PaymentDeclined.
                onPurchaseFinish(PurchaseResult.PaymentDeclined);
			}
		}
		
	}

}
