/*
 * Shows one dinosaur's details, with a toggle between a stats page and a soul page. `open` is a
 * coroutine: it resets the close trigger, shows the stats page and polls each frame until the
 * cancel button turns the trigger on, hiding the blessing bubble on mouse-up. `updateInfo` picks
 * the page from `curPage`, and `togglePages` flips it. Stats come from a tribe and guild set by
 * `setTargetInfo`, falling back to the player's own when those fields are null. The target fields
 * stay as set across later opens until `setTargetInfo` is called again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;

public class DinoInfoDialog : UIDialog 
{
	private DatabaseManager dbManager;
	
	/// <summary>
	/// Null means "use `dbManager.tribeInfo`"; see `updateDinoInfo`.
	/// </summary>
	private TribalInfoObject targetTribalInfo = null;
    private GuildSummaryInfoObject targetGuildSummaryInfo = null;
	
	private enum Page
	{
		dino,
		soul
	}
	
	////////// 組件 //////////
	
	// Components //
    //---- UI Containers ---------------------
    [Header("---- Components -----------------------------------")]
	public UIIcon dinoInfoArea;
	
	//---- UI Images -------------------------
	public SpriteRenderer icon;
	public TextMeshEx dinoName;
	public SpriteRenderer elementRenderer;
	public SpriteRenderer genderRenderer;
	
	//---- UI Labels -------------------------
	public UILabel idLabel;
	public UILabel lv;
	public UILabel dps;
	public UILabel hp;
	public TextMeshEx soulLv;
    public DinoAbilityDesc dinoAbilityDesc;
	
	//---- UI Animation ----------------------
	public StarDisplay starDisplay;
	public RuneDisplay runeDisplay;
	
	public SpriteRenderer blessingIcon;
	public UIIcon blessingBubble;
	public TextMeshEx blessingInfo;
	
	public UIIcon dinoInZooIcon;
    public TextMeshEx passiveAbilityLabel;
    public TextMeshEx abilityLabel;
	public TextMeshEx soldierLabel1;
	public TextMeshEx soldierLabel2;
	public DinoSoulDisplay dinoSoulDisplay; 
	public UIScrollField setField;
	public UIContent setContent;
	public TextMeshEx setDescLabel;
	
	//---- Dialogs -----------------------
	public DinoSoulInfoPage soulDialog;
	
	//---- Toggle Button -----------------
	[Header("---- Toggle Button --------------------------------")]
	public UIButton toggleBtn;
	public TextMeshEx toggleLabel;
	
	// Resources //
	[Header("---- Resources --------------------------------")]
	public Sprite[] elementSprites;
	public Sprite maleSprite;
	public Sprite femaleSprite;
	
	
	////////// 變數 //////////
	
	// State Variables //
	private Page curPage = Page.dino;
	
	// Information Variables //
	private DinoDynamicInfoObject dinoInfo;
	
	// Animation states //
	private bool isShowingBubble = false;
    
    // Interface Signals //
	private CoroutineUtility.Trigger ok = new CoroutineUtility.Trigger();
    
    /// <summary>
    /// Passing nulls makes the next refresh use the player's own tribe and guild.
    /// </summary>
    public void setTargetInfo (TribalInfoObject targetTribalInfo, GuildSummaryInfoObject targetGuildSummaryInfo)
    {
        this.targetTribalInfo = targetTribalInfo;
        this.targetGuildSummaryInfo = targetGuildSummaryInfo;
    }
	
	////////// 事件 //////////
	
	// Initialization //
    public override void initialize()
	{
		dbManager = DatabaseManager.getRuntime ();
		
		// UI Elements //
		dinoAbilityDesc.initialize (true);
		runeDisplay.initialize ();
		dinoSoulDisplay.initialize ();
		// The soul page is initialized here, so it starts hidden.
		soulDialog.initialize ();
		
		// Button Delegation //
		UIEventListener eventListener;
		
		eventListener = transform.Find ("ButtonCancel").GetComponent<UIEventListener> ();
		eventListener.OnTapDelegateList += ok.turnOn;
		eventListener.OnPressEndDelegateList += ok.turnOn;

		eventListener = blessingIcon.GetComponent<UIEventListener> ();
		// The bubble opens on touch start; `open` closes it on the next mouse-up.
		eventListener.OnTouchStartDelegateList += showBlessingInfo;
		
		eventListener = toggleBtn.GetComponent<UIEventListener> ();
		eventListener.OnTapDelegateList += togglePages;
		eventListener.OnPressEndDelegateList += togglePages;
		
		// Localization
		passiveAbilityLabel.setText (dbManager.localeString (new object[] {"dialogs", "dinoInfo", "passiveAbilityLabel"}));
		abilityLabel.setText (dbManager.localeString (new object[] {"dialogs", "dinoInfo", "abilityLabel"}));
		soldierLabel1.setText(dbManager.localeString (new object[] {"dialogs", "dinoInfo", "soldierLabel"}));
		soldierLabel2.setText(dbManager.localeString (new object[] {"dialogs", "dinoInfo", "soldierLabel"}));
		
        hide ();
    }
	
	// Display Controlling //
	public IEnumerator open (DinoDynamicInfoObject dinoInfo)
	{
		// The trigger is reset before showing, so a press left over from the last open does not
		// close the dialog at once.
		ok.reset ();
		
        this.dinoInfo = dinoInfo;
		// Each open starts on the stats page, whatever page was left showing last time.
		curPage = Page.dino;

        // The overridden `show` calls `updateInfo`, so the labels are filled before the base show.
        show ();
		
		while (true)
		{
			// Any left-button release anywhere hides the bubble, including the one that ends the
			// touch which opened it.
			if (isShowingBubble && Input.GetMouseButtonUp (0))
			{
				blessingBubble.hide ();
				isShowingBubble = false;
			}

			if (ok.isOn ())
				break;
			
			// Waits one frame between checks.
			yield return null;
		}
		
		hide ();
    }
	
	private void updateInfo ()
	{
		switch (curPage)
		{
		case Page.dino:
			toggleLabel.setText (dbManager.localeString (new object[] {"dialogs", "dinoInfo", "toggleSoul"}));
			updateDinoInfo ();
			dinoInfoArea.show ();
			soulDialog.hide ();
			break;
		case Page.soul:
			toggleLabel.setText (dbManager.localeString (new object[] {"dialogs", "dinoInfo", "toggleDino"}));
			// The stats elements are hidden one by one, and the soul page receives the current
			// dino.
			hideDinoInfo ();
			soulDialog.show (dinoInfo);
			break;
		}
	}
	
	private void updateDinoInfo ()
	{
		TribalInfoObject targetTribalInfo = (this.targetTribalInfo == null) ? dbManager.tribeInfo : this.targetTribalInfo;
        GuildSummaryInfoObject targetGuildInfo = (this.targetGuildSummaryInfo == null) ? dbManager.guildSummary : this.targetGuildSummaryInfo;
        DinoStaticInfoObject dinoStaticInfo = dbManager.dinoSettings[dinoInfo.staticDataID];
        // HP and attack are computed against the target tribe and guild, not always the player's
        // own.
        int maxHP = Dino.getMaxHP(dinoInfo, dinoStaticInfo, dbManager, targetTribalInfo, targetGuildInfo);
		int atk = Dino.getAtk (dinoInfo, dinoStaticInfo, dbManager, targetTribalInfo, targetGuildInfo);
		
		// Icon //
		icon.sprite = Resources.Load<Sprite> ("Dino/Icons/DinoInfo_No" + dinoInfo.curSkin.ToString ("00000"));
		// Example: `curSkin` 12 loads the sprite "DinoInfo_No00012", and `staticDataID` 7 shows as
		// "NO.007".
		elementRenderer.sprite = elementSprites [(int) dinoInfo.element];
		genderRenderer.sprite = (dinoInfo.gender == 1) ? maleSprite : femaleSprite;
		
		dinoName.setText (dbManager.localeString (new object[]{"dinos", dinoStaticInfo.id, "name"}));
		idLabel.text = "NO." + dinoInfo.staticDataID.ToString ("000");
		
		// Level and Stat //
		lv.text = "LV:" + dinoInfo.level;
        // The DPS label is attack divided by `atkSpeed`, with at most one decimal. Example: atk
        // 150 and `atkSpeed` 2 give "DPS:75". A zero speed shows "0" instead of dividing.
        dps.text = "DPS:" + (dinoStaticInfo.atkSpeed != 0 ? ((float)atk / dinoStaticInfo.atkSpeed).ToString("0.#") : "0");
		hp.text = "HP:" + maxHP;
		
		// Soul Level //
		int curCap = (dinoInfo.getSoulLevelLimit() < dinoInfo.curLevelCap) ? dinoInfo.getSoulLevelLimit() : dinoInfo.curLevelCap;
		curCap = (curCap <= 0) ? 1 : curCap;
		soulLv.setText (dbManager.localeString (new object[] {"dialogs", "soulLevel"}) + ":" + dinoInfo.soulLevel + 
						((dinoInfo.soulLevel >= Dino.maxSoulLevel) ? "(MAX)" : "/" + curCap.ToString ()));
        
        // Ability
        dinoAbilityDesc.setDino(dinoInfo);
		
		// Star Level //
		starDisplay.show (dinoStaticInfo.starLevel, Dino.getMaxStarLevel (dinoStaticInfo.id, dbManager) - dinoStaticInfo.starLevel);

		// Rune
		runeDisplay.show (dinoInfo.runeID);
		
		// Dino in Zoo
		if (dinoInfo.dinoZooID > 0)
			dinoInZooIcon.show ();
		else
			dinoInZooIcon.hide ();
		
		// Blessing
		BlessingDynamicInfoObject blessingInfo = targetTribalInfo.blessings.Find ((x) => 
		{
			// Picks the first blessing of the target tribe whose type is `dinoAtk`.
			return (dbManager.blessingSettings[x.id].type == DatabaseManager.BlessingEffect.dinoAtk);
		});
		
		if (blessingInfo != null)
		{
			DatabaseManager.BlessingEffect type = dbManager.blessingSettings[blessingInfo.id].type;
			blessingIcon.sprite = Resources.Load<Sprite> ("UI/HouseDialog/Textures/blessing_" + ((int) type).ToString ("00"));
			this.blessingInfo.setText (dbManager.localeString (new object[] {"blessings", blessingInfo.id.ToString (), "name"}));
		}

		else blessingIcon.sprite = null;
		
		// Dino Souls //
		dinoSoulDisplay.setTargetTribalInfo (targetTribalInfo);
		// The target tribe is set only for this `show` call and cleared right after.
		dinoSoulDisplay.show (dinoInfo.equipDinoIds, SoulEquipDialog.FilterType.dino);
		dinoSoulDisplay.setTargetTribalInfo (null);
		
		List<int> equippedIds = new List<int> ();
		// Reads three soul slots. Slots with an ID above 0 are resolved to the equipped dino's
		// static ID through the target tribe's dino list.
		for (int i = 0; i < 3; i++)
		{
			if (dinoInfo.equipDinoIds[i] > 0)
				equippedIds.Add (targetTribalInfo.dinos.Find ((x) => x.id == dinoInfo.equipDinoIds[i]).staticDataID);
		}
		
		DinoSetInfoObject setInfo = DatabaseManager.getDinoSetInfoObject (equippedIds);
		if (setInfo != null)
		{
			// The set level averages over all three slots, whatever number of them hold an ID.
			int setLevel = avgSoulLv (targetTribalInfo, new int[] {dinoInfo.equipDinoIds[0], dinoInfo.equipDinoIds[1], dinoInfo.equipDinoIds[2]});
			string setDesc = "<color=#EB8E02FF>" + dbManager.localeString(new object[] {"abilities", setInfo.abilityID.ToString (), "name"}) + " Lv" + setLevel.ToString () + ": </color>";
			setDesc += dbManager.localeStringWithValue (setLevel, new object[] {"abilities", setInfo.abilityID.ToString (), "desc"});
			setDescLabel.setText (setDesc);
		}
		else setDescLabel.setText (string.Empty);

		// Content height is the label height plus a 0.04 margin, but never less than the scroll
		// field, so short text still fills the field.
		float height = setDescLabel.renderer.bounds.size.y + 0.04f;
		setContent.width = setField.width;
		if (height > setField.height)
			setContent.height = height;
		else setContent.height = setField.height;
	}
	
	/// <summary>
	/// Sums the soul levels of the given dinos, divides by 3 and floors. Example: 4, 5 and 7 give
	/// 16/3, which floors to 5.
	/// </summary>
	private int avgSoulLv (TribalInfoObject tribeInfo, int[] id)
	{
		float avgSoulLv = 0;
		for (int i = 0; i < id.Length; i++)
		{
			avgSoulLv += tribeInfo.dinos.Find ((x) => x.id == id[i]).soulLevel;
		}
		
		return Mathf.FloorToInt (avgSoulLv / 3);
	}
	
	public override void show ()
	{
		// Show dino by defalut the first time opening //
		updateInfo ();
		base.show ();
	}

	public override void hide ()
	{
		// The soul page is hidden as well, so neither page stays visible behind the hidden dialog.
		hideDinoInfo ();
		soulDialog.hide ();
		
		base.hide ();
	}
	
	private void hideDinoInfo ()
	{
		dinoInfoArea.hide ();
		starDisplay.hide ();
		runeDisplay.hide ();
		dinoInZooIcon.hide ();
		blessingBubble.hide ();
		dinoSoulDisplay.hide ();
	}

	
	////////// 互動事件 //////////
	
	public void showBlessingInfo (GameObject go) 
	{
		if (blessingIcon.sprite != null)
		{
			blessingBubble.show ();
			isShowingBubble = true;
		}
	}
	
	public void togglePages (GameObject go)
	{
		if (curPage == Page.dino)
			curPage = Page.soul;
		else
			curPage = Page.dino;
		
		updateInfo ();
	}
}
