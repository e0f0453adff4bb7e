/*
 * Shows a dinosaur's max HP split into parts (level-scaled base, soul level, HP runes, skin
 * skills, guild skill) and their floored total. `initialize` must run first: it fetches the
 * database, fills the name labels, wires the close button and starts the page hidden.
 * `show(dinoInfo)` stores the dino and its static settings, then fills the value labels before
 * showing the page. The guild part is a fraction of the sum of the other four parts, so it also
 * scales the rune and skin bonuses.
 */
using UnityEngine;

public class DinoHpInfoPage : UIIcon
{
    private DatabaseManager dbManager;
	
	//// 組件 ////
	
	// Components //
	//---- UI Buttons ----------------------
	[Header("---- Components -----------------------------------")]
	public UIButton closeBtn;
	
	// Labels //
	public TextMeshEx titleLabel;
	
	public TextMeshEx baseHpNameLabel;
	public UILabel baseHpLabel;
	
	public TextMeshEx soulLvNameLabel;
	public UILabel soulLvLabel;
	
	public TextMeshEx runeNameLabel;
	public UILabel runeLabel;
	
	public TextMeshEx skinNameLabel;
	public UILabel skinLabel;
	
	public TextMeshEx bandNameLabel;
	public UILabel bandLabel;
	
	public TextMeshEx totalNameLabel;
	public UILabel totalLabel;
	
	//// 變數 ////
	
	// Dynamic Variables //
	private DinoDynamicInfoObject dynamicData;
	
	// Static Variables //
	private DinoStaticInfoObject staticData;
	
	//// 事件 ////
	
	// Awake //
	public void initialize ()
	{
		// The database handle is only set here, so calling `show(dinoInfo)` before `initialize`
		// would fail on the settings lookup.
		dbManager = DatabaseManager.getRuntime ();
		
		// Localization //
		titleLabel.setText (dbManager.localeString (new object[] {"dialogs", "dinoInfo", "hpDetail", "title"}));
		
		baseHpNameLabel.setText (dbManager.localeString (new object[] {"dialogs", "dinoInfo", "hpDetail", "base"}));
		soulLvNameLabel.setText (dbManager.localeString (new object[] {"dialogs", "dinoInfo", "soulLv"}));
		runeNameLabel.setText (dbManager.localeString (new object[] {"dialogs", "dinoInfo", "rune"}));
		skinNameLabel.setText (dbManager.localeString (new object[] {"dialogs", "dinoInfo", "skin"}));
		bandNameLabel.setText (dbManager.localeString (new object[] {"dialogs", "dinoInfo", "band"}));
		totalNameLabel.setText (dbManager.localeString (new object[] {"dialogs", "dinoInfo", "total"}));
		
		// Event Delegates
		UIEventListener eventListener = GetComponent<UIEventListener> ();
		// Every touch kind on the page's own listener gets the matching `UIEventListener` block
		// handler.
		eventListener.OnTouchStartDelegateList += UIEventListener.blockTouchStartEvent;
		eventListener.OnPressStartDelegateList += UIEventListener.blockPressStartEvent;
		eventListener.OnDragStartDelegateList += UIEventListener.blockDragEvent;
		eventListener.OnTapDelegateList += UIEventListener.blockTapEvent;
		eventListener.OnPressEndDelegateList += UIEventListener.blockPressEndEvent;
		eventListener.OnDeepPressDelegateList += UIEventListener.blockDeepPressEvent;
		
		eventListener = closeBtn.GetComponent<UIEventListener> ();
		// Both tap and press-end close the page, through the `GameObject` overload of `hide`.
		eventListener.OnTapDelegateList += hide;
		eventListener.OnPressEndDelegateList += hide;
		
		hide ();
	}
	
	public void show (DinoDynamicInfoObject dinoInfo)
	{
		dynamicData = dinoInfo;
		// The static settings are keyed by the dino's `staticDataID`.
		staticData = dbManager.dinoSettings[dinoInfo.staticDataID];
		
		updateInfo ();
		
		show ();
	}
	
	// Animation Functions //
	private void updateInfo ()
	{
        // Linear interpolation from base to max HP across levels 1 to `maxLevel`. Example:
        // `baseHP` 100, `maxHP` 300, `maxLevel` 11, level 6 gives 100 + 200 × 5/10 = 200.
        float maxHP = staticData.baseHP + (staticData.maxHP - staticData.baseHP) * ((dynamicData.level - 1.0f) / (staticData.maxLevel - 1.0f));
		baseHpLabel.text = maxHP.ToString ("0");
		
        // Adds 5% of the level-scaled HP per soul level. Example: 200 HP at soul level 2 gives
        // +20.
        float soulBonus = maxHP * 0.05f * dynamicData.soulLevel;
        soulLvLabel.text = "+" + soulBonus.ToString("0");
		
		float runeMaxHPBonus = 0.0f;
		for (int i = 0; i < dynamicData.runeID.Count; i++) 
		{
			// Negative rune IDs are skipped without a lookup.
			if (dynamicData.runeID[i] < 0)
				continue;
			var itemInfo = dbManager.itemSettings [dynamicData.runeID [i]];
			switch (itemInfo.type) 
			{
			// Only `HPRune` items add their parameter; runes of any other type add nothing.
			case (int)ItemStaticInfoObject.ItemType.HPRune:
				runeMaxHPBonus += itemInfo.parameter;
				break;
			}
		}
		runeLabel.text = "+" + runeMaxHPBonus.ToString ("0");
		
		float skinBonus = DinoSkinStaticInfoObject.getSkillsEffect (dynamicData, dbManager, 0, DinoSkinSkillType.HP);
		skinLabel.text = "+" + skinBonus.ToString ("0");
		
		// Example: 200 + 20 + 15 + 10 = 245. A guild effect of 0.1 adds 24.5, and the total is
		// floored to 269. The parts are rounded separately by the "0" format, so the shown parts
		// may not add up exactly to the total.
		float total = maxHP + soulBonus + runeMaxHPBonus + skinBonus;
        // 部落公會
        float guildBonus = GuildStaticSkillInfoObject.getGuildStaticSkillInfo(GuildSkillList.DinoHp, dbManager, dbManager.guildSummary).effect * total;
        bandLabel.text = "+" + guildBonus.ToString("0");
        total = Mathf.Floor(total + guildBonus);
		
		// Total
		totalLabel.text = total.ToString ("0");
	}
	
	public void hide (GameObject go) 
	{
		hide ();
	}
}
