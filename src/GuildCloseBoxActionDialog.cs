/*
 * Guild altar close-box draw dialog: the player spends soul gems to draw one or ten dinos from a
 * shared pool, whose remaining counts are shown as a grid of icons. initialize creates one icon
 * per static pool entry and lays them out, and updateInfo refreshes the counts and greys out draw
 * buttons the pool can no longer cover. The open coroutine polls two triggers set by button
 * handlers, exit and drawRequested. For a draw it runs dino-space checks, a cost check and
 * confirmation, the server request, local bookkeeping and the draw animation, then reshows the
 * dialog.
 */
using UnityEngine;
using System.Linq;
using System;
using System.Collections;
using System.Collections.Generic;

public class GuildCloseBoxActionDialog : UIDialog {
	
	private DatabaseManager dbManager;
	public GuildDialogs guildDialogs;
	private AnimationManager animManager;
	private CameraControl cameraCtrl;
	
	public Transform guildCloseBoxItemDisplay;
	
	private List<GuildCloseBoxItemDisplay> itemDisplayList = new List<GuildCloseBoxItemDisplay> ();
	/// <summary>
	/// Displays per grid row: i % row gives the column and i / row gives the row index.
	/// </summary>
	private int row = 5;
	private float interval = 0.25f;
	
	private ResponseResult result;
	
	/// <summary>
	/// Set by onCachaButtonUse and polled by open, which then performs the draw for the type held
	/// in chooseLotteryType.
	/// </summary>
	private CoroutineUtility.Trigger drawRequested = new CoroutineUtility.Trigger ();
	/// <summary>
	/// Set by the cancel button; when it is on, open's loop ends and hides the dialog.
	/// </summary>
	private CoroutineUtility.Trigger exit = new CoroutineUtility.Trigger ();

	private UIButton gachaButton;
	private UIButton gachaX10Button;
	private TextMeshEx gachaCostLabel;
	private TextMeshEx gachaX10CostLabel;
	
	private TextMeshEx gachaLabel;
	private TextMeshEx gachaX10Label;
	private SpriteRenderer gachaButtonSpriteRenderer;
	private SpriteRenderer gachaX10ButtonSpriteRenderer;
	private SpriteRenderer gachaSoulStoneSpriteRenderer;
	private SpriteRenderer gachaX10SoulStoneSpriteRenderer;
	private TextMeshEx titleLabel;
	
	private int oneLottery;
	private int tenLottery;
	private float startY = -0.5f;
	public bool isSoulGemEnough;
	/// <summary>
	/// 1 for the single draw and 10 for the ten-draw. It is chosen by onCachaButtonUse and reset to
	/// 0 by open.
	/// </summary>
	public int chooseLotteryType;
	
	public Sprite gachaX10UnCkickButtonSprite;
	
	public override void initialize ()
	{
		dbManager = DatabaseManager.getRuntime ();
		oneLottery = dbManager.guildStaticAltarDevoteInfo.oneLottery;
		tenLottery = dbManager.guildStaticAltarDevoteInfo.tenLottery;
		animManager = GameObject.Find ("AnimationLayer").GetComponent<AnimationManager> ();
		cameraCtrl = CameraControl.getRuntime ();
		
		UIEventListener listener = transform.Find("ButtonCancel").GetComponent<UIEventListener>();
		listener.OnTapDelegateList += onExit;
		listener.OnPressEndDelegateList += onExit;
		
		gachaButton = transform.Find ("CachaButton_x1").GetComponent<UIButton> ();
		listener = gachaButton.GetComponent<UIEventListener> ();
		listener.OnTapDelegateList += onCachaButtonUse;
		listener.OnPressEndDelegateList += onCachaButtonUse;
		gachaCostLabel = transform.Find ("CachaButton_x1/cost").GetComponent<TextMeshEx> ();
		gachaButtonSpriteRenderer = transform.Find ("CachaButton_x1").GetComponent<SpriteRenderer> ();
		gachaSoulStoneSpriteRenderer = transform.Find ("CachaButton_x1/SoulStone_Small").GetComponent<SpriteRenderer> ();
		gachaLabel = transform.Find ("CachaButton_x1Label").GetComponent<TextMeshEx> ();
		gachaLabel.setText(dbManager.localeString("dialogs", "gacha", "get1"));
		
		gachaX10Button = transform.Find ("CachaButton_x10").GetComponent<UIButton> ();
		listener = gachaX10Button.GetComponent<UIEventListener> ();
		listener.OnTapDelegateList += onCachaButtonUse;
		listener.OnPressEndDelegateList += onCachaButtonUse;
		gachaX10CostLabel = transform.Find ("CachaButton_x10/cost").GetComponent<TextMeshEx> ();
		gachaX10ButtonSpriteRenderer = transform.Find ("CachaButton_x10").GetComponent<SpriteRenderer> ();
		gachaX10SoulStoneSpriteRenderer = transform.Find ("CachaButton_x10/SoulStone_Small").GetComponent<SpriteRenderer> ();
		gachaX10Label = transform.Find ("CachaButton_x10Label").GetComponent<TextMeshEx> ();
		gachaX10Label.setText(string.Format(dbManager.localeString("dialogs", "gacha", "get10"), 10));
		
		titleLabel = transform.Find ("Title").GetComponent<TextMeshEx> ();
		titleLabel.setText(dbManager.localeString("dialogs", "guildAltarCloseBox", "title"));
		
		
		// One display per static close-box entry; index i becomes the display id, which the
		// display uses to read its entry.
		int count = dbManager.guildStaticAltarDevoteInfo.altarDevoteCloseBox.Count;
		for (int i = 0; i < count; i++) {
			Transform displayItem = Instantiate (guildCloseBoxItemDisplay, transform.position, Quaternion.identity) as Transform;
			var itemDisplay = displayItem.gameObject.GetComponent<GuildCloseBoxItemDisplay> ();
			itemDisplayList.Add (itemDisplay);
			itemDisplay.initialize (i);
			itemDisplay.updateInfo ();

			itemDisplay.transform.parent = transform;
			addChild (itemDisplay);
		}
		setItemDisplayPosition ();
		
		hide ();
	}
	
	private void setItemDisplayPosition() {
		if (itemDisplayList.Count <= 0) {
			return;
		}
		
		Vector2 itemSize = new Vector2 (itemDisplayList [0].width, itemDisplayList[0].height);
		int count = dbManager.guildStaticAltarDevoteInfo.altarDevoteCloseBox.Count;
		// With more than one row, the grid starts one unit higher. startY itself is shifted, so
		// each call moves the grid again.
		startY += count > row ? -1.0f : 0.0f;
		
		Vector2 itemPos = new Vector2 ();
		
		for (int i = 0; i < count; i++) {
			if (i % row == 0) {
				// Sets the left edge so that a full row is centred on x = 0. With width 1.0 and
				// interval 0.25, x starts at -3.125 + 0.625 = -2.5, and the columns fall at -2.5,
				// -1.25, 0, 1.25 and 2.5.
				itemPos.x = - (row * (itemSize.x + interval)) / 2 + (itemSize.x + interval) / 2;
				// Each new row's y is startY plus the row index times (height + 0.4), minus the
				// interval. The y is negated when applied, so later rows sit lower.
				itemPos.y = startY + ((i / row) * (itemSize.y + 0.4f) + (- interval));
			}
			
			itemDisplayList[i].transform.localPosition = new Vector3 (itemPos.x + (itemSize.x + interval) * ((i) % row), -itemPos.y, -0.01f);
		}
	}
	
	public void updateInfo () {
		for (int i = 0; i < itemDisplayList.Count; i++) {
			itemDisplayList[i].updateInfo();
		}
		
		gachaCostLabel.setText (oneLottery.ToString ());
		gachaX10CostLabel.setText (tenLottery.ToString ());

		// Total dinos left in the pool, summed over all entries. The ten-draw needs at least 10
		// and the single draw at least 1.
		int count = 0;
		for (int i = 0; i < dbManager.guildCloseBoxItemList.Count; i++) {
			count += dbManager.guildCloseBoxItemList [i].amount;		
		}
		
		if (count < 10) {
			// Greys out the ten-draw. Every button state gets the unavailable sprite, and its
			// handlers are removed so taps no longer request a draw. The soul stone is made half
			// transparent and the cost label is faded.
			gachaX10ButtonSpriteRenderer.sprite = gachaX10UnCkickButtonSprite;
			gachaX10Button.normal = gachaX10UnCkickButtonSprite;
			gachaX10Button.pressed = gachaX10UnCkickButtonSprite;
			gachaX10Button.disabled = gachaX10UnCkickButtonSprite;
			
			UIEventListener listener = gachaX10Button.GetComponent<UIEventListener>();
			listener.OnTapDelegateList -= onCachaButtonUse;
			listener.OnPressEndDelegateList -= onCachaButtonUse;
			
			gachaX10SoulStoneSpriteRenderer.color = new Color (gachaX10SoulStoneSpriteRenderer.color.r, gachaX10SoulStoneSpriteRenderer.color.g, gachaX10SoulStoneSpriteRenderer.color.b, 0.5f);
			
			UILabel gachaX10SellForLabel = gachaX10CostLabel.GetComponent<UILabel>();
			gachaX10SellForLabel.color = new Color (gachaX10SellForLabel.color.r, gachaX10SellForLabel.color.g, gachaX10SellForLabel.color.b, 0.8f);
		} 
		// Same treatment for the single draw when the pool is empty; with a count of 0, both
		// blocks run.
		if (count <= 0) {
			gachaButtonSpriteRenderer.sprite = gachaX10UnCkickButtonSprite;
			gachaButton.normal = gachaX10UnCkickButtonSprite;
			gachaButton.pressed = gachaX10UnCkickButtonSprite;
			gachaButton.disabled = gachaX10UnCkickButtonSprite;
			
			UIEventListener listener = gachaButton.GetComponent<UIEventListener>();
			listener.OnTapDelegateList -= onCachaButtonUse;
			listener.OnPressEndDelegateList -= onCachaButtonUse;
			
			gachaSoulStoneSpriteRenderer.color = new Color (gachaSoulStoneSpriteRenderer.color.r, gachaSoulStoneSpriteRenderer.color.g, gachaSoulStoneSpriteRenderer.color.b, 0.5f);
			
			UILabel gachaSellForLabel = gachaCostLabel.GetComponent<UILabel>();
			gachaSellForLabel.color = new Color (gachaSellForLabel.color.r, gachaSellForLabel.color.g, gachaSellForLabel.color.b, 0.8f);
		}
	}
	
	public IEnumerator open (bool animated, GuildAltarDialog guildAltarDialog) {
		chooseLotteryType = 0;
		isSoulGemEnough = true;
		
		updateInfo ();
		show ();
		if (animated) {
			gameObject.AddComponent<BouncyEffect> ().begin (0.4f, 1.5f, 1.5f, 0.05f, -0.1f);
			SFXspeaker.play (gameObject, "SE_Fuse", 0.5f);
		}
		
		while (true) {
			// if click exit button, exit this dialog
			if(exit.isOn()) {
				break;
			}
			if (drawRequested.isOn()) {
				// if don't have space for the lottery, buy dino space or jump to shop
				if (dbManager.tribeInfo.dinos.Count >= dbManager.tribeInfo.dinoLimit
				    && dbManager.tribeInfo.dinoLimit >= dbManager.dinoSpaceUpperLimit) {
					// Case one: storage is full and the limit is already at its cap, so only a
					// message is shown and no draw happens.
					yield return StartCoroutine (SystemDialog.confirmDialog(
						dbManager.localeString("dialogs", "dinoSpaceFullWhenPurchaseGacha")
						));
					continue;
				} else if(dbManager.tribeInfo.dinos.Count >= dbManager.tribeInfo.dinoLimit
				          && dbManager.tribeInfo.soulGem >= dbManager.dinoSpaceCost) {
					// Case two: storage is full but the gems cover more space. On confirmation the
					// server call runs, then gems and limit are updated locally to match. The draw
					// itself is not made in this pass.
					int ok = -1;
					yield return StartCoroutine(SystemDialog.confirmSpendSoulgemDialog(
						string.Format(dbManager.localeString("dialogs", "confirmPurchaseDinoSpaceWhenPurchaseGacha"), "{0}", dbManager.dinoSpaceGrowthAmount),
						dbManager.dinoSpaceCost,
						x => ok = x));
					if(ok == 1)
					{
						SystemDialog.showConnectingSplash(0);
						yield return StartCoroutine(DBCaddDinoLimitExt.addDinoLimit(dbManager));
						SystemDialog.hideConnectingSplash();
						
						dbManager.tribeInfo.soulGem -= dbManager.dinoSpaceCost;
						dbManager.tribeInfo.dinoLimit += dbManager.dinoSpaceGrowthAmount;
						
						yield return StartCoroutine (SystemDialog.confirmDialog (dbManager.localeString ("dialogs", "shop", "buyDinoPackageSucceeded")));
						yield return StartCoroutine (dbManager.shop.updateStoreEventWithUI (false, dbManager.dinoSpaceCost));
					}
					continue;
				} else if(dbManager.tribeInfo.dinos.Count >= dbManager.tribeInfo.dinoLimit
				         && dbManager.tribeInfo.soulGem < dbManager.dinoSpaceCost) {
					// Case three: storage is full and there are too few gems for more space. On
					// yes, the dialog closes and asks the guild dialogs to open the shop.
					int ok = -1;
					yield return StartCoroutine (SystemDialog.yesNoDialog (dbManager.localeString("dialogs", "confirmGotoStoreWhenDinoSpaceFullWhilePurchaseGacha"), 
					s=>{ok = s;}));
					if(ok == 1) {
						guildDialogs.goToShop.turnOn();
						break;
					}
					continue;
				}
				
				// Type 1 costs oneLottery, and type 10, through the else branch, costs tenLottery.
				int cost = 0;
				if(chooseLotteryType == 1) {
					cost = dbManager.guildStaticAltarDevoteInfo.oneLottery;
				} else {
					cost = dbManager.guildStaticAltarDevoteInfo.tenLottery;
				}
				
				// With too few gems, the shop is offered; yes ends this dialog as above, and
				// otherwise the loop waits for the next request.
				if(dbManager.tribeInfo.soulGem < cost) {
					int yn = -1;
					yield return StartCoroutine (SystemDialog.yesNoDialog (string.Format(dbManager.localeString("dialogs", "notEnoughSoulGem"),cost,dbManager.tribeInfo.soulGem), s=>{yn = s;}));
					if(yn == 1) {
						guildDialogs.goToShop.turnOn();
						break;
					}
					continue;
				}
				
				int ok1 = -1;
				yield return StartCoroutine (	SystemDialog.confirmSpendSoulgemDialog(dbManager.localeString("dialogs", "gacha", "confirm"),cost, 
				                                                      x=>ok1 = x));
				
				// Any answer other than 1 cancels the draw without spending gems.
				if (ok1 != 1) {
					continue;
				}
				
				// Gems are deducted locally before the server request returns the drawn dinos.
				dbManager.tribeInfo.soulGem -= cost;
				
				DinoDynamicInfoObject[] dinoList = null;
				// The request receives the lottery type and hands back the drawn dinos through the
				// callback.
				yield return StartCoroutine (DBCcreateDinoByCloseBoxExt.createDinoByCloseBox (DatabaseManager.getRuntime (), chooseLotteryType, (x) => {
					dinoList = x;
				}));

				for(int i = 0 ; i < dinoList.Length ; i++)
				{
					// Each drawn dino lowers its matching pool entry by one, never below 0. Dinos
					// with no entry leave the pool unchanged.
					GuildCloseBoxItemInfoObjec info = dbManager.guildCloseBoxItemList.Find (x => x.dinoId == dinoList[i].staticDataID);
					if(info != null) {
						info.amount --;
						info.amount = info.amount < 0 ? 0 : info.amount;
					}
				}
				
				dbManager.tribeInfo.dinos.AddRange (dinoList);

				// Both dialogs are hidden while the draw animation plays at the temple building.
				// Afterwards the store event is updated with the spent cost, the camera returns to
				// the temple, the counts are refreshed, and both dialogs come back.
				hide ();
				guildAltarDialog.hide ();
				Transform altar = GameObject.Find ("Buildings/Temple").transform;
				var dinoArray = new ItemInfoObject[dinoList.Length];
				for(int i = 0 ; i < dinoList.Length ; ++i)
				{
					dinoArray[i] = new ItemInfoObject (dinoList [i].staticDataID + 2000, 1, 1.0f);
				}
				yield return StartCoroutine (animManager.gachaponAnim.play (altar, 2, dinoArray));

				yield return StartCoroutine (dbManager.shop.updateStoreEventWithUI (false, cost));

				cameraCtrl.moveTo (altar.position);
				updateInfo ();
				show ();
				guildAltarDialog.show ();
			}
			yield return null;
		}
		close ();
	}

	public void close ()
	{
		hide ();
	}
	public override void show ()
	{
		base.show ();
		// A negative guild id disables both draw buttons each time the dialog is shown.
		if (dbManager.guildSummary.id < 0) {
			gachaX10Button.enabled = false;
			gachaButton.enabled = false;
		}
	}
	
	private void onExit (GameObject go)
	{
		exit.turnOn();
	}
	
	private void onInduction(GameObject go) {
	}
	
	private void onCachaButtonUse(GameObject go)
	{
		// The single-draw button selects type 1, and any other sender, the ten-draw button,
		// selects 10. The type is stored before the trigger is set, so open reads the right cost.
		if(go.GetComponent<UIButton>().Equals(gachaButton)){
			chooseLotteryType = 1;
		}else{
			chooseLotteryType = 10;
		}
		drawRequested.turnOn ();
	}
}
