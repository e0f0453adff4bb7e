/*
 * Shows how a dinosaur's level cap is limited by three limits: tribal level, its current growth
 * cap and star level × 10. The summary label shows the lowest of the three. `initialize` must run
 * first to get the database, set up the growth item slots, fill the fixed labels, wire the close
 * button and start hidden. `show(dinoInfo)` stores the dino, looks up its static settings and
 * refreshes the labels before showing. The growth section uses a fixed loop of five slots, so
 * `growthItems` and `checks` each need at least five entries.
 */
using UnityEngine;

public class DinoLevelInfoPage : UIIcon
{
    private DatabaseManager dbManager;
	
	//// 組件 ////
	
	// Components //
	//---- UI Buttons ----------------------
	[Header("---- Components -----------------------------------")]
	public UIButton closeBtn;
	
	// Labels //
    public TextMeshEx titleLabel;
	
	public TextMeshEx tribalLevel;
	public TextMeshEx tribalLevelDesc;
	
	public TextMeshEx growLevel;
	public ItemDisplay[] growthItems;
	public UIIcon[] checks;
	public TextMeshEx growLevelDesc;
	
	public TextMeshEx starLevel;
	public StarDisplay starDisplay;
	public TextMeshEx starLevelDesc;
	
	public TextMeshEx summaryLabel;
	
	//// 變數 ////
	
	// Dynamic Variables //
	private DinoDynamicInfoObject dynamicData;
	
	// Static Variables //
	private DinoStaticInfoObject staticData;
	
	//// 事件 ////
	
	// Awake //
	public void initialize ()
	{
		dbManager = DatabaseManager.getRuntime ();
		
		// Items //
		for (int i = 0; i < growthItems.Length; i++)
		{
			// Each item slot is set to show its amount even for a single item.
			growthItems[i].initialize (alwaysShowAmount: true);
		}
		
		// Localization //
		titleLabel.setText (dbManager.localeString (new object[] {"dialogs", "dinoInfo", "lvDetail", "title"}));

		tribalLevelDesc.setText (dbManager.localeString (new object[] {"dialogs", "dinoInfo", "lvDetail", "tribalLevelDesc"}));
		growLevel.setText (dbManager.localeString (new object[] {"dialogs", "dinoInfo", "lvDetail", "growLevel"}));
		starLevel.setText (dbManager.localeString (new object[] {"dialogs", "dinoInfo", "lvDetail", "starLevel"}));
		
		// Event Delegates
		UIEventListener eventListener = GetComponent<UIEventListener> ();
		eventListener.OnTouchStartDelegateList += UIEventListener.blockTouchStartEvent;
		eventListener.OnPressStartDelegateList += UIEventListener.blockPressStartEvent;
		eventListener.OnDragStartDelegateList += UIEventListener.blockDragEvent;
		eventListener.OnTapDelegateList += UIEventListener.blockTapEvent;
		eventListener.OnPressEndDelegateList += UIEventListener.blockPressEndEvent;
		eventListener.OnDeepPressDelegateList += UIEventListener.blockDeepPressEvent;
		
		eventListener = closeBtn.GetComponent<UIEventListener> ();
		eventListener.OnTapDelegateList += hide;
		eventListener.OnPressEndDelegateList += hide;
		
		hide ();
	}
	
	public void show (DinoDynamicInfoObject dinoInfo)
	{
		dynamicData = dinoInfo;
		staticData = dbManager.dinoSettings[dinoInfo.staticDataID];
		
		updateInfo ();
		
		show ();
	}
	
	// Animation Functions //
	private void updateInfo ()
	{
        //// 可以進一步強化的等級上限決定於部落等級及個體突破幅度，取兩者較低的那個 ////

        //// 部落等級 ////
        int tribalLvCap = dbManager.tribeInfo.tribalLevel;
        // Starting at `int.MaxValue` makes the first comparison always take the tribal level.
        int growMin = int.MaxValue;
        tribalLevel.setText(string.Format(dbManager.localeString(new object[] { "dialogs", "dinoInfo", "lvDetail", "tribalLevel" }), tribalLvCap));
        if (tribalLvCap < growMin)
            growMin = tribalLvCap;

        //// 個體突破 ////
        int curCap = dynamicData.curLevelCap; // 當前的成長上限
		int zooType = staticData.dinoZooType; // 種類 (水、火、erath、wind)
        
        // 顯示足夠的升級道具, 若同一物件有多個破界機會就多次添加該物件
        for (int i = 0; i < 5; i++)
        {
            // Example: `starLevel` 4 fills slots 0 to 2 with items and hides slots 3 and 4.
            if (i < staticData.starLevel - 1) // 升7星須要6個道具, 也就是, star 1升2星, 2升3星, 3升4星, 4升5星, 5升6星, 6升7星
            {
                // Example: `zooType` 2 and slot `i` 0 give 500 + 10 + 0 + 1 = 511, and slot 2
                // gives 513.
                int growLvledItemID = 500 + (zooType - 1) * 10 + i + 1; 
                growthItems[i].setItem(new ItemInfoObject(growLvledItemID, 1, 1.0f));
				growthItems[i].show ();
            }
			else growthItems[i].hide ();

            // Integer division sets how many checks show. Example: `curCap` 30 or 35 gives 3 − 1 =
            // 2, so slots 0 and 1 are checked. A cap below 20 shows none.
            if (i < curCap / 10 - 1)
            {                
                checks[i].show ();
            }
            else
            {
                checks[i].hide ();
            }
        }
		growLevelDesc.setText (string.Format (dbManager.localeString (new object[] {"dialogs", "dinoInfo", "lvDetail", "growLevelDesc"}), curCap));

        if (curCap < growMin)
            growMin = curCap;

        // Example: star level 4 gives a cap of 40. With tribal level 35 and `curLevelCap` 30, the
        // summary shows 30.
        int starCap = staticData.starLevel * 10;
        starDisplay.show(staticData.starLevel, Dino.getMaxStarLevel(staticData.id, dbManager) - staticData.starLevel);
        starLevelDesc.setText(string.Format(dbManager.localeString(new object[] { "dialogs", "dinoInfo", "lvDetail", "starLevelDesc" }), starCap));
        
        if (starCap < growMin)
            growMin = starCap;
		
		summaryLabel.setText (string.Format(dbManager.localeString(new object[] { "dialogs", "dinoInfo", "lvDetail", "summary" }), growMin));
	}
	
	public override void hide () 
	{
		starDisplay.hide ();
		
		// This loop indexes `checks` with the length of `growthItems`, so `checks` must be at
		// least as long.
		for (int i = 0; i < growthItems.Length; i++)
		{
			growthItems[i].hide ();
			checks[i].hide ();
		}
		
		base.hide ();
	}

	
	////////// 互動事件 //////////
	
	public void hide (GameObject go) 
	{
		// The `GameObject` overload lets the close button's listener lists call the full hide.
		hide ();
	}
}
