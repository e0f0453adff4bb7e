using UnityEngine;
using System.Collections;

/// <summary>
/// Totem page selling blessings for soul gems. Each button's id is the BlessingID it buys; a new
/// blessing replaces the tribe's blessing of the same effect.
/// </summary>
public class PurchaseBlessingPage : UIIcon
{
	private DatabaseManager dbManager;
	private TotemEditDialog totemEditDialog;
	private bool purchasing;

	public UIButton[] blessingBtns = new UIButton[0];

	public void initialize()
	{
		dbManager = DatabaseManager.getRuntime();
		totemEditDialog = transform.parent.GetComponent<TotemEditDialog>();

		foreach (UIButton btn in blessingBtns) {
			UIEventListener listener = btn.GetComponent<UIEventListener>();
			listener.OnTapDelegateList += purchase;
			listener.OnPressEndDelegateList += purchase;
		}

		hide();
	}

	public void purchase(GameObject go)
	{
		// Tap and press end both arrive for one touch; one purchase runs at a time.
		if (purchasing)
			return;
		DatabaseManager.BlessingID id = (DatabaseManager.BlessingID)go.GetComponent<UIButton>().id;
		if (!dbManager.blessingSettings.ContainsKey(id))
			return;
		StartCoroutine(purchaseConfirm(id));
	}

	/// <summary>
	/// Without enough gems, offers the shop; otherwise asks before buying.
	/// </summary>
	IEnumerator purchaseConfirm(DatabaseManager.BlessingID id)
	{
		purchasing = true;
		BlessingStaticInfoObject data = dbManager.blessingSettings[id];
		int dialogResult = -1;
		if (dbManager.tribeInfo.soulGem < data.cost) {
			yield return StartCoroutine(SystemDialog.yesNoDialog(
				string.Format(dbManager.localeString("dialogs", "notEnoughSoulGem"), data.cost, dbManager.tribeInfo.soulGem),
				delegate (int r) { dialogResult = r; }));
			if (dialogResult == SystemDialog.SystemDialogButtonID.YES)
				totemEditDialog.gotoShop();
		} else {
			yield return StartCoroutine(SystemDialog.confirmSpendSoulgemDialog(
				string.Format(dbManager.localeString("dialogs", "confirmStartBlessing"), "{0}", dbManager.localeString("blessings", id.ToString(), "name")),
				data.cost,
				delegate (int r) { dialogResult = r; }));
			if (dialogResult == SystemDialog.SystemDialogButtonID.YES)
				yield return StartCoroutine(buy(id, data));
		}
		purchasing = false;
	}

	IEnumerator buy(DatabaseManager.BlessingID id, BlessingStaticInfoObject data)
	{
		SystemDialog.showConnectingSplash(0.1f);
		yield return StartCoroutine(dbManager.buyBlessing((int)id));
		SystemDialog.hideConnectingSplash();

		// The end time counts from now for the blessing's duration.
		BlessingDynamicInfoObject blessing = new BlessingDynamicInfoObject(id, DatabaseManager.now + data.time);
		dbManager.tribeInfo.soulGem -= data.cost;
		dbManager.tribeInfo.blessings.RemoveAll(x => dbManager.blessingSettings[x.id].type == data.type);
		dbManager.tribeInfo.blessings.Add(blessing);

		if (data.type == DatabaseManager.BlessingEffect.houseProfit)
			GameObject.Find("Managers").GetComponent<SLGHouseManager>().updateProfitSpeed();

		yield return StartCoroutine(dbManager.shop.updateStoreEventWithUI(false, data.cost));
	}
}
