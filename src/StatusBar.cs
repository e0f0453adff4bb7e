/*
 * Drives a heads-up status bar that mirrors the tribe's currencies, materials, level and
 * experience from the DatabaseManager runtime. initialize must run once first: it caches the
 * managers, seeds the number animators, sets localized labels, builds the protection state machine
 * and hooks tap handlers; Update then pushes fresh database values into the visible counters every
 * frame. Resources are identified by the RES_ indices, which address the parallel arrays
 * resPositions, resButtons, resNumberAdders and resInfos. setField picks which three resources
 * occupy the three display slots. The per-resource info panels and the tribe panel toggle so that
 * at most one is open at a time.
 */
using UnityEngine;

public class StatusBar : MonoBehaviour {

	/// <summary>
	/// Each RES_ value is an index shared by resPositions, resButtons, resNumberAdders and
	/// resInfos, so those arrays must be ordered the same way; getResourceIndex and
	/// getResourceValue translate between these indices and item types or database fields.
	/// </summary>
	public const int RES_COIN = 0;
	public const int RES_SOULGEM = 1;
	public const int RES_FRIENDLY_PT = 2;
	public const int RES_SUMMON_PT = 3;
	public const int RES_CLOVER_PT = 4;
	public const int RES_HOC_PT = 5;
	public const int RES_MEAT = 6;
	public const int RES_GRASS = 7;
	public const int RES_FISH = 8;
	public const int RES_SHELL = 9;
	public const int RES_WOOD = 10;
	public const int RES_STONE = 11;
	public const int RES_HONEYCAN = 12;

	/// <summary>
	/// Both managers stay null until initialize runs; Update checks dbManager to do nothing before
	/// then.
	/// </summary>
	private DatabaseManager dbManager;
	private WindowManager windowManager;

	/// <summary>
	/// Icons whose child sprites get their alpha changed by setFieldColor.
	/// </summary>
	public UIIcon[] titleBgs;

	public TextMeshEx userIdTitle;
	public TextMesh userId;


	public UIIcon tribeInfo;	
	public UIButton tribeInfoBtn;
	public TextMeshEx tribeLevelLabel;
	public UILabel tribeLevel;
	public TextMeshEx tribeExpLabel;
	public UILabel tribeExp;
	public TextMeshEx protectionLabel;
	public TextMeshEx protectionDes;
	
	/// <summary>
	/// The three fixed slot positions; setField copies one of them onto the chosen resource's entry
	/// in resPositions.
	/// </summary>
	public Transform resPosition_1;	
	public Transform resPosition_2;	
	public Transform resPosition_3;	
	public Transform[] resPositions;
	public UIButton[] resButtons;
	public TextMesh level;
	public TextMeshEx username;
	public HealthBar expBar;
	
	/// <summary>
	/// One animator per RES_ index; Update moves each visible one toward the current database
	/// value.
	/// </summary>
	public NumberAddAnimation[] resNumberAdders;
	public NumberAddAnimation expPointNumberAdder;
	
	public SpriteRenderer tribalShield;
	public UILabel raidTribalShieldCountdown;
	public UILabel rankTribalShieldCountdown;
	public UILabel ankyTribalShieldCountdown;

	/// <summary>
	/// Per-resource info panels indexed by RES_ value; entries may be null, and every loop over
	/// this array skips nulls.
	/// </summary>
	public UIIcon[] resInfos;
	public TextMeshEx dailyFriendlyPointDes;
	public TextMeshEx dailyFriendlyPointTitle;
	public TextMeshEx dailyFriendlyPoint;

	public TextMeshEx summonPointDes;
	public TextMeshEx summonPointTitle;

	public TextMeshEx hocPointDes;
	public TextMeshEx hocPointTitle;
	public TextMeshEx dailyHocPoint;
	
	public TextMeshEx cloverPointDes;
	public TextMeshEx cloverPointTitle;

	public TextMeshEx meatDes;
	public TextMeshEx meatTitle;
	public TextMeshEx grassDes;
	public TextMeshEx grassTitle;
	public TextMeshEx fishDes;
	public TextMeshEx fishTitle;
	public TextMeshEx shellDes;
	public TextMeshEx shellTitle;
	public TextMeshEx woodDes;
	public TextMeshEx woodTitle;
	public TextMeshEx stoneDes;
	public TextMeshEx stoneTitle;
	public TextMeshEx honeyCanDes;
	public TextMeshEx honeyCanTitle;


	public Sprite rankShieldBG;
	public Sprite raidShieldBG;
	public Sprite ankyShieldBG;
	public Sprite doubleShieldBG;

	/// <summary>
	/// Turns the tribe button's collider and every non-null resource button's collider on or off
	/// together; it assumes tribeInfoBtn and each such button carry a Collider2D.
	/// </summary>
	public bool enableColliders { set {
			tribeInfoBtn.GetComponent<Collider2D>().enabled = value; 
			for (int i=0; i<resButtons.Length; ++i) { 
				if (resButtons[i] != null) { 
					resButtons[i].GetComponent<Collider2D>().enabled = value; 
		}	}	} 	}

	/// <summary>
	/// Tribal level last used for the experience animation; Update compares it with the database
	/// level to detect a level-up and sum the experience gained across it.
	/// </summary>
	private int tribalLevel;

	/// <summary>
	/// Created in initialize and ticked from Update; hide and showProtection assume it exists, so
	/// they need initialize to have run.
	/// </summary>
	private ProtectionFSM protectionFSM;

	/// <summary>
	/// Must be called before Update or hide do anything useful.
	/// </summary>
	public void initialize () {
		windowManager = WindowManager.getRuntime ();
		dbManager = DatabaseManager.getRuntime();

		userIdTitle.setText("ID");
		userId.text = dbManager.userInfo.showId.ToString ();
		username.text = dbManager.userInfo.name;

        // expLimit[level + 1] is the experience needed for the next level; a value of zero or less
        // is treated as having no next level, and the bar is drawn full. Example: exp 30 against a
        // limit of 120 fills 0.25; exp above the limit is clamped to 1.
        int nextTribalLevel = dbManager.expLimit[(dbManager.tribeInfo.tribalLevel + 1)];
		if (nextTribalLevel > 0)
		{
			float fillAmount = (float)(dbManager.tribeInfo.tribalExp) / (float)(nextTribalLevel);
			expBar.initialize(fillAmount > 1.0f ? 1.0f : fillAmount);
		}
		else
		{
			expBar.initialize(1.0f);
		}

		// NullProtection FSM init
		protectionFSM = new ProtectionFSM(this, dbManager);
		// States are added before SetState so NullProtection can be found as the starting state.
		protectionFSM.AddStates();
		protectionFSM.SetState(ProtectionStateID.NullProtection);

		// Only indices below resNumberAdders.Length are seeded; hoc and the material resources
		// also get their currency color, and the materials' title labels share that color.
		for (int i=0; i<resNumberAdders.Length; ++i) {
			switch(i) {
			case RES_COIN: resNumberAdders[i].init(dbManager.tribeInfo.coin); break;
			case RES_SOULGEM: resNumberAdders[i].init(dbManager.tribeInfo.soulGem); break;
			case RES_FRIENDLY_PT: resNumberAdders[i].init(dbManager.tribeInfo.friendlyPoint); break;
			case RES_SUMMON_PT: resNumberAdders[i].init(dbManager.tribeInfo.summonPoint); break;
			case RES_CLOVER_PT: resNumberAdders[i].init(dbManager.tribeInfo.clover); break;
			case RES_HOC_PT: resNumberAdders[i].init(dbManager.tribeInfo.hocPoint); resNumberAdders[i].GetComponent<TextMesh>().color = dbManager.getCurrencyColor(DatabaseManager.ItemType.hocPoint); break;
			case RES_MEAT: resNumberAdders[i].init(dbManager.tribeInfo.meat); 
					resNumberAdders[i].GetComponent<TextMesh>().color = dbManager.getCurrencyColor(DatabaseManager.ItemType.meat); 
					meatTitle.color = dbManager.getCurrencyColor(DatabaseManager.ItemType.meat); break;
			case RES_GRASS: resNumberAdders[i].init(dbManager.tribeInfo.grass); 
					resNumberAdders[i].GetComponent<TextMesh>().color = dbManager.getCurrencyColor(DatabaseManager.ItemType.grass);
					grassTitle.color = dbManager.getCurrencyColor(DatabaseManager.ItemType.grass); break;
			case RES_FISH: resNumberAdders[i].init(dbManager.tribeInfo.fish); 
					resNumberAdders[i].GetComponent<TextMesh>().color = dbManager.getCurrencyColor(DatabaseManager.ItemType.fish);
					fishTitle.color = dbManager.getCurrencyColor(DatabaseManager.ItemType.fish); break;
			case RES_SHELL: resNumberAdders[i].init(dbManager.tribeInfo.shell); 
					resNumberAdders[i].GetComponent<TextMesh>().color = dbManager.getCurrencyColor(DatabaseManager.ItemType.shell); 
					shellTitle.color = dbManager.getCurrencyColor(DatabaseManager.ItemType.shell); break;
			case RES_WOOD: resNumberAdders[i].init(dbManager.tribeInfo.wood); 
					resNumberAdders[i].GetComponent<TextMesh>().color = dbManager.getCurrencyColor(DatabaseManager.ItemType.wood); 
					woodTitle.color = dbManager.getCurrencyColor(DatabaseManager.ItemType.wood); break;
			case RES_STONE: resNumberAdders[i].init(dbManager.tribeInfo.stone); 
					resNumberAdders[i].GetComponent<TextMesh>().color = dbManager.getCurrencyColor(DatabaseManager.ItemType.stone); 
					stoneTitle.color = dbManager.getCurrencyColor(DatabaseManager.ItemType.stone); break;
			// Honey is shown as whole full-stamina refills by integer division: for example 250
			// honey at a cost of 100 shows 2.
			case RES_HONEYCAN: resNumberAdders[i].init(dbManager.tribeInfo.honey/dbManager.peopleFullStaminaHoneyCost);			
					resNumberAdders[i].GetComponent<TextMesh>().color = dbManager.getCurrencyColor(DatabaseManager.ItemType.honey);
					honeyCanTitle.color = dbManager.getCurrencyColor(DatabaseManager.ItemType.honey); break;
			}
		}

		// Seeds the experience animator so the first Update sees no difference and shows no gain.
		expPointNumberAdder.init(dbManager.tribeInfo.tribalExp);

		tribalLevel = dbManager.tribeInfo.tribalLevel;

		// labels
		dailyFriendlyPointTitle.setText( dbManager.localeString( "dialogs", "friendlyPoint" ) );
		dailyFriendlyPointDes.setText( dbManager.localeString( "dialogs", "friendlyPoint", "Des" ) );
		summonPointTitle.setText( dbManager.localeString( "dialogs", "summonPoint") ); 
		summonPointDes.setText( dbManager.localeString( "dialogs", "summonPoint", "Des") );
		cloverPointTitle.setText( dbManager.localeString( "dialogs", "clover") ); 
		cloverPointDes.setText( dbManager.localeString( "dialogs", "clover", "Des") );
		hocPointTitle.setText( dbManager.localeString( "dialogs", "hocPoint" ) ); 
		hocPointDes.setText( dbManager.localeString( "dialogs", "hocPoint", "Des") );
		meatTitle.setText( dbManager.localeString( "dialogs", "meat" ) ); 
		meatDes.setText( dbManager.localeString( "dialogs", "meat", "Des") );
		grassTitle.setText( dbManager.localeString( "dialogs", "grass" ) ); 
		grassDes.setText( dbManager.localeString( "dialogs", "grass", "Des") );
		fishTitle.setText( dbManager.localeString( "dialogs", "fish" ) ); 
		fishDes.setText( dbManager.localeString( "dialogs", "fish", "Des") );
		shellTitle.setText( dbManager.localeString( "dialogs", "shell" ) ); 
		shellDes.setText( dbManager.localeString( "dialogs", "shell", "Des") );
		woodTitle.setText( dbManager.localeString( "dialogs", "wood" ) ); 
		woodDes.setText( dbManager.localeString( "dialogs", "wood", "Des") );
		stoneTitle.setText( dbManager.localeString( "dialogs", "stone" ) ); 
		stoneDes.setText( dbManager.localeString( "dialogs", "stone", "Des") );
		honeyCanTitle.setText( dbManager.localeString( "dialogs", "honeyCan" ) ); 
		// The honey description is a format string that receives the per-refill honey cost.
		honeyCanDes.setText( string.Format( dbManager.localeString( "dialogs", "honeyCan", "Des"), dbManager.peopleFullStaminaHoneyCost ) );
		
		protectionLabel.setText( dbManager.localeString( "dialogs", "protection", "mode" ) );
		tribeLevelLabel.setText(dbManager.localeString( "dialogs", "totem", "tribeLevel" ) );
		tribeExpLabel.setText(dbManager.localeString( "dialogs", "totem", "exp" ) );
		
		
		// The tribe panel gets a full-screen collider; its tap and press-end handlers below toggle
		// it.
		UIEventListener.setToFullScreen(tribeInfo.GetComponent<BoxCollider2D>());
		
		// listener
		UIEventListener listenerTribeInfo = tribeInfoBtn.GetComponent<UIEventListener>();
		listenerTribeInfo.OnTapDelegateList += new VoidDelegate( showTribeInfo );
		listenerTribeInfo.OnPressEndDelegateList += new VoidDelegate( showTribeInfo );

		listenerTribeInfo = tribeInfo.GetComponent<UIEventListener>();
		listenerTribeInfo.OnTapDelegateList += new VoidDelegate( showTribeInfo );
		listenerTribeInfo.OnPressEndDelegateList += new VoidDelegate( showTribeInfo );
		
		// The coin and soulgem buttons open store dialogs; every other resource's button and its
		// info panel toggle that resource's info panel, and resInfos entries used here must not be
		// null.
		UIEventListener listenerRes = resButtons[RES_COIN].GetComponent<UIEventListener>();
		listenerRes.OnTapDelegateList += new VoidDelegate( onAddCoinBtnPressed );
		listenerRes.OnPressEndDelegateList += new VoidDelegate( onAddCoinBtnPressed );

		listenerRes = resButtons[RES_SOULGEM].GetComponent<UIEventListener>();
		listenerRes.OnTapDelegateList += new VoidDelegate( onAddSoulgemBtnPressed );
		listenerRes.OnPressEndDelegateList += new VoidDelegate( onAddSoulgemBtnPressed );
		
		listenerRes = resButtons[RES_FRIENDLY_PT].GetComponent<UIEventListener>();
		listenerRes.OnTapDelegateList += new VoidDelegate( showFriendlyPtInfo );
		listenerRes.OnPressEndDelegateList += new VoidDelegate( showFriendlyPtInfo );

		listenerRes = resInfos[RES_FRIENDLY_PT].GetComponent<UIEventListener>();
		listenerRes.OnTapDelegateList += new VoidDelegate( showFriendlyPtInfo );
		listenerRes.OnPressEndDelegateList += new VoidDelegate( showFriendlyPtInfo );

		listenerRes = resButtons[RES_SUMMON_PT].GetComponent<UIEventListener>();
		listenerRes.OnTapDelegateList += new VoidDelegate( showSummonPtInfo );
		listenerRes.OnPressEndDelegateList += new VoidDelegate( showSummonPtInfo );
		
		listenerRes = resInfos[RES_SUMMON_PT].GetComponent<UIEventListener>();
		listenerRes.OnTapDelegateList += new VoidDelegate( showSummonPtInfo );
		listenerRes.OnPressEndDelegateList += new VoidDelegate( showSummonPtInfo );

		listenerRes = resButtons[RES_CLOVER_PT].GetComponent<UIEventListener>();
		listenerRes.OnTapDelegateList += new VoidDelegate( showCloverPtInfo );
		listenerRes.OnPressEndDelegateList += new VoidDelegate( showCloverPtInfo );

		listenerRes = resInfos[RES_CLOVER_PT].GetComponent<UIEventListener>();
		listenerRes.OnTapDelegateList += new VoidDelegate( showCloverPtInfo );
		listenerRes.OnPressEndDelegateList += new VoidDelegate( showCloverPtInfo );

		listenerRes = resButtons[RES_HOC_PT].GetComponent<UIEventListener>();
		listenerRes.OnTapDelegateList += new VoidDelegate( showHocPtInfo );
		listenerRes.OnPressEndDelegateList += new VoidDelegate( showHocPtInfo );
		
		listenerRes = resInfos[RES_HOC_PT].GetComponent<UIEventListener>();
		listenerRes.OnTapDelegateList += new VoidDelegate( showHocPtInfo );
		listenerRes.OnPressEndDelegateList += new VoidDelegate( showHocPtInfo );

		listenerRes = resButtons[RES_MEAT].GetComponent<UIEventListener>();
		listenerRes.OnTapDelegateList += new VoidDelegate( showMeatInfo );
		listenerRes.OnPressEndDelegateList += new VoidDelegate( showMeatInfo );

		listenerRes = resInfos[RES_MEAT].GetComponent<UIEventListener>();
		listenerRes.OnTapDelegateList += new VoidDelegate( showMeatInfo );
		listenerRes.OnPressEndDelegateList += new VoidDelegate( showMeatInfo );

		listenerRes = resButtons[RES_GRASS].GetComponent<UIEventListener>();
		listenerRes.OnTapDelegateList += new VoidDelegate( showGrassInfo );
		listenerRes.OnPressEndDelegateList += new VoidDelegate( showGrassInfo );

		listenerRes = resInfos[RES_GRASS].GetComponent<UIEventListener>();
		listenerRes.OnTapDelegateList += new VoidDelegate( showGrassInfo );
		listenerRes.OnPressEndDelegateList += new VoidDelegate( showGrassInfo );

		listenerRes = resButtons[RES_FISH].GetComponent<UIEventListener>();
		listenerRes.OnTapDelegateList += new VoidDelegate( showFishInfo );
		listenerRes.OnPressEndDelegateList += new VoidDelegate( showFishInfo );

		listenerRes = resInfos[RES_FISH].GetComponent<UIEventListener>();
		listenerRes.OnTapDelegateList += new VoidDelegate( showFishInfo );
		listenerRes.OnPressEndDelegateList += new VoidDelegate( showFishInfo );

		listenerRes = resButtons[RES_SHELL].GetComponent<UIEventListener>();
		listenerRes.OnTapDelegateList += new VoidDelegate( showShellInfo );
		listenerRes.OnPressEndDelegateList += new VoidDelegate( showShellInfo );

		listenerRes = resInfos[RES_SHELL].GetComponent<UIEventListener>();
		listenerRes.OnTapDelegateList += new VoidDelegate( showShellInfo );
		listenerRes.OnPressEndDelegateList += new VoidDelegate( showShellInfo );

		listenerRes = resButtons[RES_WOOD].GetComponent<UIEventListener>();
		listenerRes.OnTapDelegateList += new VoidDelegate( showWoodInfo );
		listenerRes.OnPressEndDelegateList += new VoidDelegate( showWoodInfo );

		listenerRes = resInfos[RES_WOOD].GetComponent<UIEventListener>();
		listenerRes.OnTapDelegateList += new VoidDelegate( showWoodInfo );
		listenerRes.OnPressEndDelegateList += new VoidDelegate( showWoodInfo );

		listenerRes = resButtons[RES_STONE].GetComponent<UIEventListener>();
		listenerRes.OnTapDelegateList += new VoidDelegate( showStoneInfo );
		listenerRes.OnPressEndDelegateList += new VoidDelegate( showStoneInfo );

		listenerRes = resInfos[RES_STONE].GetComponent<UIEventListener>();
		listenerRes.OnTapDelegateList += new VoidDelegate( showStoneInfo );
		listenerRes.OnPressEndDelegateList += new VoidDelegate( showStoneInfo );

		listenerRes = resButtons[RES_HONEYCAN].GetComponent<UIEventListener>();
		listenerRes.OnTapDelegateList += new VoidDelegate( showHoneyCanInfo );
		listenerRes.OnPressEndDelegateList += new VoidDelegate( showHoneyCanInfo );

		listenerRes = resInfos[RES_HONEYCAN].GetComponent<UIEventListener>();
		listenerRes.OnTapDelegateList += new VoidDelegate( showHoneyCanInfo );
		listenerRes.OnPressEndDelegateList += new VoidDelegate( showHoneyCanInfo );

		// Start with every popup closed and the default slot layout of soulGem, coin and
		// friendlyPoint.
		hideResInfos();
		tribeInfo.hide();
		raidTribalShieldCountdown.hide();
		rankTribalShieldCountdown.hide();
		ankyTribalShieldCountdown.hide();

		setField(DatabaseManager.ItemType.friendlyPoint);
	}

	/// <summary>
	/// Runs every frame once initialize has set dbManager, keeping name, level, counters, the
	/// experience bar, store-button state and the protection machine in step with the database.
	/// </summary>
	void Update(){
		if(dbManager == null){
			return;
		}
		
		username.text = dbManager.userInfo.name;
		level.text = dbManager.tribeInfo.tribalLevel.ToString ();

		for (int i=0; i<resNumberAdders.Length; ++i) {
			// Hidden resources are skipped, so only the three slotted by setField are animated.
			if (resButtons[i].isHiding()) { continue; }
			resNumberAdders[i].changeTargetNumber( getResourceValue(i) );
		}
		// Same fill rule as in initialize, applied to the bar's HP each frame.
		int nextTribalLevel = dbManager.expLimit[(dbManager.tribeInfo.tribalLevel + 1)];
		if (nextTribalLevel > 0)
		{
			float fillAmount = (float)(dbManager.tribeInfo.tribalExp) / (float)(nextTribalLevel);
			expBar.HP = fillAmount > 1.0f ? 1.0f : fillAmount;
		}
		else
		{
			expBar.HP = 1.0f;
		}

		// Reacts only when the database experience differs from the animator's target, which is
		// what makes the gain text appear once per change.
		if (expPointNumberAdder.getTargetNumber() != dbManager.tribeInfo.tribalExp) {
			if(tribalLevel != dbManager.tribeInfo.tribalLevel) {
				// On a level-up the gain is rebuilt across levels: the rest of the old level, each
				// full level in between, and the new experience. Example: old level 3 with target
				// 80, expLimit[4]=100, expLimit[5]=150, now level 5 with 20 exp: diff 2 gives 20,
				// plus 150, plus 20, so 190 is shown.
				int diff = dbManager.tribeInfo.tribalLevel - tribalLevel;
				int tempExp = dbManager.expLimit[(tribalLevel + 1)] - expPointNumberAdder.getTargetNumber();
				for(int i=0; i<(diff-1); ++i) {
					tempExp += dbManager.expLimit[(tribalLevel + 1) + (i + 1)];
				}
				tempExp += dbManager.tribeInfo.tribalExp;
				// Recorded before animating so the next frame does not count the same level-up
				// again.
				tribalLevel = dbManager.tribeInfo.tribalLevel;
				expPointNumberAdder.showFloatTextAnimation(
							tempExp
							);
                expPointNumberAdder.showFloatText = false; // so that +expLimit will not be shown
				expPointNumberAdder.changeTargetNumber(dbManager.tribeInfo.tribalExp);
				expPointNumberAdder.soonToTargetNumber();
			} else {
				// Without a level change, the animator's own float text shows the difference
				// between old and new targets.
				expPointNumberAdder.showFloatText = true;
				expPointNumberAdder.changeTargetNumber (dbManager.tribeInfo.tribalExp);
				expPointNumberAdder.soonToTargetNumber();
			}
		}

		// Store buttons are disabled while any window is showing; otherwise they are enabled only
		// if not hidden by setField.
		if (windowManager.isShowing()) {
			resButtons[RES_COIN].enabled = false;
			resButtons[RES_SOULGEM].enabled = false;
		}
		else{
			resButtons[RES_COIN].enabled = !(resButtons[RES_COIN].isHiding()); 
			resButtons[RES_SOULGEM].enabled = !(resButtons[RES_SOULGEM].isHiding()); 
		}

		if (protectionFSM != null)	{ protectionFSM.update(); }

	}

	/// <summary>
	/// Places the bar at local z of -0.1 with x and y at zero, undoing the offset set by hide.
	/// </summary>
	public void show(){
		transform.localPosition = Vector3.back * 0.1f;
	}

	/// <summary>
	/// Changes only the world z and keeps the current x and y, so after hide the bar stays at its
	/// raised position.
	/// </summary>
	public void show(float zOverride) {
		Vector3 pos = transform.position;
		pos.z = zOverride;
		transform.position = pos;
	}

	/// <summary>
	/// Closes all popups, raises the bar by 2.5 local units and resets protection to
	/// NullProtection; it needs initialize to have created protectionFSM.
	/// </summary>
	public void hide(){
		hideResInfos();
		raidTribalShieldCountdown.hide();
		rankTribalShieldCountdown.hide();
		ankyTribalShieldCountdown.hide();

		transform.localPosition = Vector3.up * 2.5f;
		protectionFSM.switchState(ProtectionStateID.NullProtection);
	}


	/// <summary>
	/// Closes any open panel before the store dialog opens, so none remains over it.
	/// </summary>
	public void onAddCoinBtnPressed(GameObject go){
		tribeInfo.hide();
		hideResInfos();
		windowManager.open ("storeDialogs", StoreDialogs.StoreDialogEntry.tokenStore);
	}


	public void onAddSoulgemBtnPressed(GameObject go){
		tribeInfo.hide();
		hideResInfos ();
		windowManager.open ("storeDialogs", StoreDialogs.StoreDialogEntry.cashStore);
	}
	
	/// <summary>
	/// Slots soulGem first and coin second; only the third slot varies, defaulting to
	/// friendlyPoint.
	/// </summary>
	public void setField (DatabaseManager.ItemType itemType = DatabaseManager.ItemType.friendlyPoint){
		setField(DatabaseManager.ItemType.soulGem, DatabaseManager.ItemType.coin, itemType);
	}

	/// <summary>
	/// Hides every button, closes all info panels and clears pending float text, then places and
	/// shows the three chosen resources in slot order. If the same type is passed twice, the later
	/// slot's position wins and only two resources show.
	/// </summary>
	public void setField (DatabaseManager.ItemType itemType1, DatabaseManager.ItemType itemType2, DatabaseManager.ItemType itemType3) {
		for (int i=0; i<resButtons.Length; ++i) {
			if (resButtons[i] != null) {
				resButtons[i].hide(); 
			}
		}
		hideResInfos ();
		for (int i=0; i<resNumberAdders.Length; ++i) {
			if(resNumberAdders[i] != null) {
				resNumberAdders[i].destroyFloatText();
			}
		}

		int resIndex = getResourceIndex (itemType1);
		resPositions[resIndex].localPosition = resPosition_1.localPosition; 
		resButtons[resIndex].show ();
		// setNumber puts the counter straight at the current value, so switching slots does not
		// animate from a stale number.
		resNumberAdders[resIndex].setNumber( getResourceValue(resIndex) );
		if(resInfos[resIndex] != null) {
			// A slotted resource's info panel, when present, gets a full-screen collider.
			UIEventListener.setToFullScreen(resInfos[resIndex].GetComponent<BoxCollider2D>());
		}

		resIndex = getResourceIndex (itemType2);
		resPositions[resIndex].localPosition = resPosition_2.localPosition; 
		resButtons[resIndex].show ();
		resNumberAdders[resIndex].setNumber( getResourceValue( resIndex) );
		if(resInfos[resIndex] != null) {
			UIEventListener.setToFullScreen(resInfos[resIndex].GetComponent<BoxCollider2D>());
		}
		resIndex = getResourceIndex (itemType3);
		resPositions[resIndex].localPosition = resPosition_3.localPosition; 
		resButtons[resIndex].show ();
		resNumberAdders[resIndex].setNumber( getResourceValue( resIndex) );
		if(resInfos[resIndex] != null) {
			UIEventListener.setToFullScreen(resInfos[resIndex].GetComponent<BoxCollider2D>());
		}
	}

	/// <summary>
	/// Sets the alpha of every child sprite under each title background, keeping its RGB; the
	/// default alpha is 0.6. Each child must have a SpriteRenderer.
	/// </summary>
	public void setFieldColor(float alpha = 0.6f) {
		Color color = new Color();

		foreach (UIIcon icon in titleBgs) {
			foreach(UIComponent child in icon.children) {
				SpriteRenderer spriteRenderer = child.GetComponent<SpriteRenderer>();
				color = spriteRenderer.color;
				color.a = alpha;
				spriteRenderer.color = color;
			}
		}
	}

	/// <summary>
	/// Maps an item type to its RES_ index; honey maps to the honey-can slot, and any other type
	/// gives -1.
	/// </summary>
	private int getResourceIndex(DatabaseManager.ItemType itemType) {
		switch (itemType) {
		case DatabaseManager.ItemType.coin: return RES_COIN;
		case DatabaseManager.ItemType.soulGem: return RES_SOULGEM;
		case DatabaseManager.ItemType.friendlyPoint: return RES_FRIENDLY_PT;	
		case DatabaseManager.ItemType.summonPoint: return RES_SUMMON_PT;			
		case DatabaseManager.ItemType.clover: return RES_CLOVER_PT;	
		case DatabaseManager.ItemType.hocPoint: return RES_HOC_PT;
		case DatabaseManager.ItemType.meat: return RES_MEAT;
		case DatabaseManager.ItemType.grass: return RES_GRASS;
		case DatabaseManager.ItemType.fish: return RES_FISH;
		case DatabaseManager.ItemType.shell: return RES_SHELL;
		case DatabaseManager.ItemType.wood: return RES_WOOD;
		case DatabaseManager.ItemType.stone: return RES_STONE;
		case DatabaseManager.ItemType.honey: return RES_HONEYCAN;
		default: return -1;
		}
	}

	/// <summary>
	/// Returns the live database value for a RES_ index, with honey as whole refills as in
	/// initialize; unknown indices give 0.
	/// </summary>
	private int getResourceValue(int resIndex) {
		switch (resIndex) {
		case RES_COIN: return dbManager.tribeInfo.coin; 
		case RES_SOULGEM: return dbManager.tribeInfo.soulGem; 
		case RES_FRIENDLY_PT: return dbManager.tribeInfo.friendlyPoint;
		case RES_SUMMON_PT: return dbManager.tribeInfo.summonPoint;
		case RES_CLOVER_PT: return dbManager.tribeInfo.clover;
		case RES_HOC_PT: return dbManager.tribeInfo.hocPoint;
		case RES_MEAT: return dbManager.tribeInfo.meat;
		case RES_GRASS: return dbManager.tribeInfo.grass;
		case RES_FISH: return dbManager.tribeInfo.fish;
		case RES_SHELL: return dbManager.tribeInfo.shell;
		case RES_WOOD: return dbManager.tribeInfo.wood;
		case RES_STONE: return dbManager.tribeInfo.stone;
		case RES_HONEYCAN: return dbManager.tribeInfo.honey/dbManager.peopleFullStaminaHoneyCost; 
		default: return 0;
		}
	}

	/// <summary>
	/// Toggle: opening refreshes the level and experience text and closes resource panels first.
	/// </summary>
	private void showTribeInfo (GameObject go) {
		if (tribeInfo.isHiding()) { updateTribeInfo (); hideResInfos (); tribeInfo.show(); }
		else { tribeInfo.hide (); }
	}

	/// <summary>
	/// Shows "exp/limit" for the next level; when there is no next level (limit of zero or less) it
	/// shows the current level's limit on both sides, e.g. "500/500".
	/// </summary>
	private void updateTribeInfo () {
        int nextTribalLevel = dbManager.expLimit[(dbManager.tribeInfo.tribalLevel + 1)];
		tribeLevel.text = dbManager.tribeInfo.tribalLevel.ToString ();
		if(nextTribalLevel > 0)
		{
			tribeExp.text = dbManager.tribeInfo.tribalExp + "/" + nextTribalLevel;
		}
		else
		{
            nextTribalLevel = dbManager.expLimit[dbManager.tribeInfo.tribalLevel];
			tribeExp.text = nextTribalLevel + "/" + nextTribalLevel;
		}
	}

	/// <summary>
	/// Opens one panel and closes the rest, plus the tribe panel, so only one popup is visible.
	/// </summary>
	private void showResInfo( int resIndex) {
		tribeInfo.hide ();
		for (int i=0; i<resInfos.Length; ++i) {
			if (resInfos[i] != null) {
				if (i == resIndex) 	{ resInfos[i].show(); }
				else { resInfos[i].hide(); }
			}
		}	
	}

	private void hideResInfos () {
		for (int i=0; i<resInfos.Length; ++i) {
			if (resInfos[i] != null) { resInfos[i].hide(); }
		}
	}

	/// <summary>
	/// inspectResetTime runs before the daily count is read, then the count is formatted as
	/// "received/limit" into the localized text.
	/// </summary>
	private void showFriendlyPtInfo(GameObject go) {
		if (resInfos[RES_FRIENDLY_PT].isHiding()) {
			dbManager.inspectResetTime(); 
			dailyFriendlyPoint.setText( string.Format( dbManager.localeString("dialogs", "friendlyPoint", "curPoint"), ( dbManager.tribeInfo.receiveFriendlyPoint + "/" + dbManager.receiveFriendlyPointLimitPerDay ) ) ) ;
			showResInfo (RES_FRIENDLY_PT); 
		}
		else { hideResInfos (); }
	}

	private void showSummonPtInfo(GameObject go) {
		if (resInfos[RES_SUMMON_PT].isHiding()) {
			showResInfo (RES_SUMMON_PT); 
		}
		else { hideResInfos (); }
	}
	
	private void showCloverPtInfo(GameObject go) {
		if (resInfos[RES_CLOVER_PT].isHiding()) {
			showResInfo (RES_CLOVER_PT); 
		}
		else { hideResInfos (); }
	}
	
	/// <summary>
	/// Shows assists remaining as limit minus used over limit: for example a limit of 5 with 2 used
	/// reads 3/5.
	/// </summary>
	private void showHocPtInfo(GameObject go) {
		if (resInfos[RES_HOC_PT].isHiding()) {
			dbManager.inspectResetTime(); 
			dailyHocPoint.setText( dbManager.localeString("dialogs", "hoc", "assistRemain") + " " + (dbManager.assistanceNumLimit - dbManager.tribeInfo.hocMemberInfo.assistanceNum) + "/" + dbManager.assistanceNumLimit);
			showResInfo (RES_HOC_PT); 
		}
		else { hideResInfos (); }
	}

	private void showMeatInfo(GameObject go) {
		if (resInfos[RES_MEAT].isHiding()) {
			showResInfo (RES_MEAT); 
		}else { hideResInfos (); }
	}
	
	private void showGrassInfo(GameObject go) {
		if (resInfos[RES_GRASS].isHiding()) {
			showResInfo (RES_GRASS); 
		}else { hideResInfos (); }
	}
	
	private void showFishInfo(GameObject go) {
		if (resInfos[RES_FISH].isHiding()) {
			showResInfo (RES_FISH); 
		}else { hideResInfos (); }
	}
	
	private void showShellInfo(GameObject go) {
		if (resInfos[RES_SHELL].isHiding()) {
			showResInfo (RES_SHELL); 
		}else { hideResInfos (); }
	}
	
	private void showWoodInfo(GameObject go) {
		if (resInfos[RES_WOOD].isHiding()) {
			showResInfo (RES_WOOD); 
		}else { hideResInfos (); }
	}
	
	private void showStoneInfo(GameObject go) {
		if (resInfos[RES_STONE].isHiding()) {
			showResInfo (RES_STONE); 
		}else { hideResInfos (); }
	}
	
	private void showHoneyCanInfo(GameObject go) {
		if (resInfos[RES_HONEYCAN].isHiding()) {
			showResInfo (RES_HONEYCAN); 
		}else { hideResInfos (); }
	}

	/// <summary>
	/// Does nothing when the machine has no current state; DoubleProtection shows both the raid and
	/// rank countdowns. Countdowns already visible are not hidden here.
	/// </summary>
	public void showProtection() {
        if (protectionFSM.currentState == null)
            return;

        if (protectionFSM.currentState.id == ProtectionStateID.RaidProtection)
		{
			raidTribalShieldCountdown.show();
		}
		else if (protectionFSM.currentState.id == ProtectionStateID.RankProtection)
		{
			rankTribalShieldCountdown.show();
		}
		else if (protectionFSM.currentState.id == ProtectionStateID.DoubleProtection)
		{
			raidTribalShieldCountdown.show();
			rankTribalShieldCountdown.show();
		}
		else if (protectionFSM.currentState.id == ProtectionStateID.AnkyProtection)
		{
			ankyTribalShieldCountdown.show();
		}
	}

	/// <summary>
	/// Hides all three countdowns whatever the current protection state.
	/// </summary>
	public void hideProtection() {
		raidTribalShieldCountdown.hide();
		rankTribalShieldCountdown.hide();
		ankyTribalShieldCountdown.hide();
	}
}
