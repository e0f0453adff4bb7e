/*
 * Shows one production card for an evolution item and keeps it up to date every frame while it is
 * visible. initialize finds the child widgets by path, wires the card button and then hides the
 * card. setItemInfo or show call updateInfo, which reads the item's settings and the tribe's
 * production record. From these it picks a status and lays out the name, time, progress bar, hint
 * and cost button. The chosen itemId and status stay in fields so btnPressed can pass both to the
 * owning EvoItemProductPage. hide and setCutoff initialize the card on demand, so they may run
 * before initialize.
 */
using UnityEngine;

public class EvoItemDisplay : UIIcon {

	DatabaseManager dbManager;

	EvoItemProductPage evoItemProductPage;

	UIIcon selectBoardMask;
	TextMeshEx nameLabel;
	ItemDisplay itemDisplay;
	UIIcon timeInfo, timeInfoComplete;
	TextMeshEx timeInfoLabel;
	UILabel timeLabel;
	HealthBar progressBar;
	UILabel hintLabel;
	public UIButton confirmBtn;
	UIIcon resourceIcon;
	UILabel costLabel;
	public Sprite coinSprite, soulgemSprite;
	public Color nameColorA, nameColorB;

	int itemId;
	/// <summary>
	/// status is rewritten by every updateInfo: 0 ready to start, 1 in production, 2 finished, 3
	/// locked by tribal level.
	/// </summary>
	int status;
	DatabaseManager.ItemType itemType;
	EvoItemStaticInfoObject evoItemData;


	public	void	initialize() 
	{
		dbManager = DatabaseManager.getRuntime();
		// The page is found three levels up the hierarchy, so the card must stay nested at that
		// depth or evoItemProductPage is null when btnPressed runs.
		evoItemProductPage = transform.parent.parent.parent.GetComponent<EvoItemProductPage>();

		selectBoardMask = transform.Find("SelectBoardMask").GetComponent<UIIcon>();
		nameLabel		= transform.Find("NameLabel")		.GetComponent<TextMeshEx>();
		itemDisplay		= transform.Find("ItemDisplay")		.GetComponent<ItemDisplay>();
		itemDisplay.initialize(true);
		timeInfo		= transform.Find("TimeInfo")		.GetComponent<UIIcon>();
		timeInfoComplete= transform.Find("TimeInfoComplete").GetComponent<UIIcon>();
		timeInfoLabel	= transform.Find("TimeInfo/Label")	.GetComponent<TextMeshEx>();
		timeLabel		= transform.Find("TimeInfo/Time")	.GetComponent<UILabel>();
		progressBar		= transform.Find("Progressbar")		.GetComponent<HealthBar>();
		progressBar.initialize();
		hintLabel		= transform.Find("HintLabel")		.GetComponent<UILabel>();
			
		confirmBtn		= transform.Find("Button")			.GetComponent<UIButton>();
		resourceIcon	= transform.Find("Button/ResourceIcon").GetComponent<UIIcon>();
		costLabel		= transform.Find("Button/CostLabel")	.GetComponent<UILabel>();

		UIEventListener confirmBtnListener = confirmBtn.GetComponent<UIEventListener>();
		confirmBtnListener.OnTapDelegateList += btnPressed;
		confirmBtnListener.OnPressEndDelegateList += btnPressed;

		// dbManager is already set here, so the null check in hide does not re-enter initialize.
		hide ();
	}

	void	Update()
	{
		// Hidden cards skip the refresh; a visible card is rebuilt every frame so the countdown
		// and the progress bar move live.
		if(isHiding())
		{
			return;
		}
		updateInfo();
	}

	void	updateInfo()
	{
		evoItemData = dbManager.evoItemSettings[itemId];
		// itemId is cast to DatabaseManager.ItemType only to build the locale key for the name.
		itemType = (DatabaseManager.ItemType)itemId;

		nameLabel.setText(dbManager.localeString("items", itemType.ToString(), "name"));
		itemDisplay.setItem(new ItemInfoObject(itemId, evoItemData.amountPerProduction, 1f));

		// Status 0 covers an unlocked item with no production record, or with a record that is not
		// in production; a locked item becomes 3 before any record is checked.
		status = 0;
		long productionFinishTime = -1;
		bool unlocked = (dbManager.tribeInfo.tribalLevel >= evoItemData.tribalLv);

		if(!unlocked)
		{
			status = 3;
		}
		else if(dbManager.tribeInfo.evoItemProductionInfos.ContainsKey(itemId))
		{
			EvoItemProductionInfo info = dbManager.tribeInfo.evoItemProductionInfos[itemId];
			if(info.isInProduction)
			{
				// Times are in milliseconds. Finish = start + productTime; a finish strictly
				// before now means done (2), otherwise running (1), so a finish equal to now still
				// counts as running.
				productionFinishTime = info.startProductionTime + evoItemData.productTime;
				if(productionFinishTime < DatabaseManager.now)
				{
					status = 2;
				}
				else
				{
					status = 1;
				}
			}
		}

		switch(status)
		{
			case 0:
				selectBoardMask.hide();
				nameLabel.color = nameColorA;

				timeInfoLabel.setText(dbManager.localeString("dialogs", "evoWorkshop", "needTime"));
				timeLabel.text = UILabel.getTimeCostString(dbManager.evoItemSettings[itemId].productTime, "HM");
				progressBar.setHPimmed(0);
				progressBar.show();
				hintLabel.hide();

				confirmBtn.enabled = true;
				// The price is the discounted cost, drawn in gold for coin items and in purple for
				// any other resource type.
				costLabel.text = getDiscount().ToString();
				costLabel.color = (evoItemData.resourceType == (int)DatabaseManager.ItemType.coin? new Color(1f, 0.78f, 0f, 1f) : new Color(0.7f, 0.39f, 1f, 1f));

				(resourceIcon.renderer as SpriteRenderer).sprite = (evoItemData.resourceType == (int)DatabaseManager.ItemType.coin? coinSprite : soulgemSprite);
				(resourceIcon.renderer as SpriteRenderer).color = new Color(1f, 1f, 1f, 1f);
				UILabel.centerWithIcon(resourceIcon, costLabel, confirmBtn.transform.position + Vector3.back * 0.1f, 0.08f);

				timeInfo		.show();
				timeInfoComplete.hide();
				break;
			case 1:
				selectBoardMask.hide();
				nameLabel.color = nameColorA;

				EvoItemProductionInfo info = dbManager.tribeInfo.evoItemProductionInfos[itemId];
				timeInfoLabel.setText(dbManager.localeString("dialogs", "evoWorkshop", "leftTime"));
				// getProductionTime returns ticks, so this TimeSpan holds the remaining time.
				// Hours come from the floored TotalHours, so 26 h 5 min 3 s shows as 26:05:03
				// instead of wrapping at a day.
				System.TimeSpan completeness = new System.TimeSpan(getProductionTime(info, dbManager));
				timeLabel.text = System.String.Format("{0:0}:{1:00}:{2:00}", Mathf.FloorToInt((float)completeness.TotalHours), completeness.Minutes, completeness.Seconds);
				// The bar shows the elapsed fraction: with productTime 3,600,000 ms and 900,000 ms
				// left it shows 1 - 0.25 = 0.75.
				progressBar.setHPimmed(1f - (float)completeness.TotalMilliseconds / (float)evoItemData.productTime);
				progressBar.show();
				hintLabel.hide();

				// While running, the button offers a speed-up priced in soul gems from the
				// remaining time.
				int soulGemRefund = DatabaseManager.speedUpSoulGemRate(completeness);
				confirmBtn.enabled = true;
				costLabel.text = soulGemRefund.ToString();
				costLabel.color = new Color(0.7f, 0.39f, 1f, 1f);

				(resourceIcon.renderer as SpriteRenderer).sprite = soulgemSprite;
				(resourceIcon.renderer as SpriteRenderer).color = new Color(1f, 1f, 1f, 1f);
				UILabel.centerWithIcon(resourceIcon, costLabel, confirmBtn.transform.position + Vector3.back * 0.1f, 0.08f);

				timeInfo		.show();
				timeInfoComplete.hide();
				break;
			case 2:
				selectBoardMask.hide();
				nameLabel.color = nameColorA;

				timeInfoComplete.transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "evoWorkshop", "done"));
				progressBar.setHPimmed(1f);
				progressBar.show();
				hintLabel.hide();

				confirmBtn.enabled = true;
				costLabel.text = "COLLECT";
				costLabel.color = new Color(1f, 1f, 1f, 1f);
				// The finished state shows a plain label with no icon, so the label is placed at
				// the button's centre directly. Cases 0, 1 and 3 place it through centerWithIcon
				// instead.
				costLabel.transform.localPosition = new Vector3(0, 0, -0.1f);
				(resourceIcon.renderer as SpriteRenderer).sprite = null;

				timeInfo		.hide();
				timeInfoComplete.show();
				break;
			case 3: 
				// A locked item gets the mask and the second name colour.
				selectBoardMask.show();
				nameLabel.color = nameColorB;

				timeInfoLabel.setText(dbManager.localeString("dialogs", "evoWorkshop", "needTime"));
				timeLabel.text = UILabel.getTimeCostString(dbManager.evoItemSettings[itemId].productTime, "HM");
				progressBar.hide();

				// The locale string is a format pattern whose {0} receives the required tribal
				// level.
				hintLabel.GetComponent<TextMeshEx>().setText(string.Format(dbManager.localeString("dialogs", "tribe", "unlockTribeLevel"), evoItemData.tribalLv));
				hintLabel.show();

				// While locked, the price and icon are still laid out, but they are drawn at 0.75
				// alpha and the button is disabled.
				costLabel.text = getDiscount().ToString();
				(resourceIcon.renderer as SpriteRenderer).sprite = (evoItemData.resourceType == (int)DatabaseManager.ItemType.coin? coinSprite : soulgemSprite);
				UILabel.centerWithIcon(resourceIcon, costLabel, confirmBtn.transform.position + Vector3.back * 0.1f, 0.08f);

				confirmBtn.enabled = false;
				costLabel.color = (evoItemData.resourceType == (int)DatabaseManager.ItemType.coin? new Color(1f, 0.78f, 0f, 0.75f) : new Color(0.7f, 0.39f, 1f, 0.75f));
				(resourceIcon.renderer as SpriteRenderer).color = new Color(1f, 1f, 1f, 0.75f);

				timeInfo		.show();
				timeInfoComplete.hide();
				break;
		}
	}

	/// <summary>
	/// Only ids 11 to 15 take the guild discount. The cost is scaled by one minus the skill effect
	/// and floored, so cost 150 with effect 0.1 gives 135, and cost 99 with effect 0.1 gives
	/// floor(89.1) = 89.
	/// </summary>
	int getDiscount()
	{
		int cost = evoItemData.cost;
		if(evoItemData.id >= 11 && evoItemData.id <= 15)
		{
			cost = Mathf.FloorToInt(cost * (1f - GuildStaticSkillInfoObject.getGuildStaticSkillInfo(GuildSkillList.EvoItemDiscount, dbManager, dbManager.guildSummary).effect));
		}
		return cost;
	}

	/// <summary>
	/// Returns the remaining production time in ticks (milliseconds times 10,000) and reads the
	/// settings through info.id. The result goes negative once the finish time has passed; being
	/// static, it needs the DatabaseManager passed in.
	/// </summary>
	public	static	long	getProductionTime(EvoItemProductionInfo info, DatabaseManager dbManager)
	{
		EvoItemStaticInfoObject evoItemData = dbManager.evoItemSettings[info.id];
		return (info.startProductionTime + evoItemData.productTime - DatabaseManager.now) * System.TimeSpan.TicksPerMillisecond;
	}

	public	void	setItemInfo(int itemId)	// used every time page parent dialog turned on
	{
		this.itemId = itemId;
		// Refreshes at once rather than waiting for Update, which skips hidden cards.
		updateInfo();
	}

	public override void	show ()
	{
		// Refreshes before base.show so the card never appears with the previous item's state.
		updateInfo();
		base.show ();
	}

	public override void	hide ()
	{
		// Lets hide run before initialize, since hiding needs the child widgets that initialize
		// looks up.
		if(dbManager == null)
		{
			initialize();
		}
		selectBoardMask.hide();
		timeInfo.hide();
		timeInfoComplete.hide();
		progressBar.hide();
		hintLabel.hide();
		base.hide ();
	}

	public override void	setCutoff(bool _cutoff, Vector4 _cutoffArea)
	{
		if(dbManager == null)
		{
			initialize();
		}
		// The clipping area goes to every child that hide also manages, then to the base.
		selectBoardMask.setCutoff(_cutoff, _cutoffArea);
		timeInfo.setCutoff(_cutoff, _cutoffArea);
		timeInfoComplete.setCutoff(_cutoff, _cutoffArea);
		progressBar.setCutoff(_cutoff, _cutoffArea);
		hintLabel.setCutoff(_cutoff, _cutoffArea);

		base.setCutoff(_cutoff, _cutoffArea);
	}

	public	void	btnPressed(GameObject go)
	{
		// Sends the status from the last updateInfo, so the page receives the state as last drawn.
		evoItemProductPage.itemBtnPressed(itemId, status);
	}
}
