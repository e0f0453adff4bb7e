/*
 * Drives the PvP opponent preview screen. initialize must run first: it caches child widgets,
 * creates the mini map, writes localized labels, wires the buttons and then hides the dialog. Each
 * show calls updateInfo, which fills the enemy portrait, flags, buff icons, loot figures and
 * refresh price from the shared DatabaseManager state for the current PvP mode. While visible,
 * Update counts down from the time opponent candidates were last fetched and switches on the abort
 * trigger at zero. Attack, refresh and exit taps only switch on triggers of the parent PvPDialogs,
 * and the info button opens a bubble with a camera filter behind it.
 */
using UnityEngine;
using System;

public class PvPOpponentSelectDialog : UIDialog
{
	DatabaseManager dbManager;
	PvPDialogs pvpDialogs;

	UILabel coin, exp;
	// for Raid only
	UILabel stone, wood;
	//for Rank only
	UILabel rank;

	public TextMeshEx timeoutLabel;
	PvPGuildInfoDisplay guildInfo;

	TextMesh opponentRank;
	
	public UIIcon TrophyGroup;
	public UIIcon enemyInfoGroup;

	SpriteRenderer enemyHeadFB, enemyHeadTotem, countryMark, realCountryMark;
	TextMeshEx nameLabel, levelLabel;
	public UIButton attackBtn;
	public UIButton refreshBtn;
	public UIButton exitBtn;
	UIIcon refreshBtnCoinIcon;
	UIIcon refreshBtnSoulgemIcon;

	UIButton infoBtn;

	UIIcon infoBubble;
	public UIButton infoCancelBtn;

	public UIIcon infoCoin, infoRank, infoStone, infoWood, infoExp;

	public UIIcon enemyInfo;

	public UIIcon investigateTitleBarLeft;
	public UIIcon investigateTitleBarRight;
	public SpriteRenderer buffAtk, buffHp;
	
	public UIIcon investigateRaidPanel;
	public UIIcon investigateRankPanel;

	public UILabel resourceLabel;
	public UILabel resourceRankLabel;
	public NumberAddAnimation resourceRaidCoin;
	public NumberAddAnimation resourceRaidSoulgem;
	public NumberAddAnimation resourceRankSoulgem;
	
	public Sprite buffAtkOff;
	public Sprite buffHpOff;
	public Sprite buffAtkOn;
	public Sprite buffHpOn;

	/// <summary>
	/// Stays null until setOpponentTribalManager is called; while it is null, updateInfo leaves the
	/// mini map and title bars untouched.
	/// </summary>
	TribalManager tribalManager;

	//miniMap
	public HouseMiniMapIconCreater miniMap { get; private set; }

	/// <summary>
	/// Must run before show or Update, since it fills the private references they use; it ends with
	/// hide so every sub-icon starts hidden.
	/// </summary>
	public void initialize(WindowManager windowManager)
	{
		dbManager = DatabaseManager.getRuntime();
		pvpDialogs = transform.parent.GetComponent<PvPDialogs>();

		// Anchors the layout groups to the window manager's screen corners and top edge; the
		// Vector3.back step lowers their z by 0.1 relative to the anchors.
		transform.Find("Left").transform.position = windowManager.topLeft.position + Vector3.back*0.1f;
		transform.Find("Right").transform.position = windowManager.topRight.position + Vector3.back*0.1f;
		transform.Find("Top").transform.position = windowManager.top.position + new Vector3(0f, -0.4f, 0f);

		transform.Find("BottomLeft").transform.position = windowManager.bottomLeft.position + Vector3.back*0.1f;

		transform.Find("BottomRight").transform.position = windowManager.bottomRight.position + Vector3.back*0.1f;

		coin = infoCoin.transform.Find("Coin").GetComponent<UILabel>();
		rank = infoRank.transform.Find("Rank").GetComponent<UILabel>();
		stone = infoStone.transform.Find("Stone").GetComponent<UILabel>();
		wood = infoWood.transform.Find("Wood").GetComponent<UILabel>();
		exp = infoExp.transform.Find("Exp").GetComponent<UILabel>();

		timeoutLabel = transform.Find("Top/Countdown").GetComponent<TextMeshEx>();
		guildInfo = transform.Find("Right/GuildInfo").GetComponent<PvPGuildInfoDisplay>();
		guildInfo.initialize();
		opponentRank = transform.Find("Right/RankInfo/Rank").GetComponent<TextMesh>();

		attackBtn = transform.Find("BottomRight/Attack").GetComponent<UIButton>();
		refreshBtn = transform.Find("BottomRight/Refresh").GetComponent<UIButton>();
		refreshBtnCoinIcon = transform.Find("BottomRight/Refresh/Gold_Small").GetComponent<UIIcon>();
		refreshBtnSoulgemIcon = transform.Find("BottomRight/Refresh/SoulStone_Small").GetComponent<UIIcon>();
		infoBtn = transform.Find("BottomLeft/InfoBtn").GetComponent<UIButton>();
		infoBubble = transform.Find("InfoBubble").GetComponent<UIIcon>();
		infoCancelBtn = transform.Find("InfoBubble/CancelBtn").GetComponent<UIButton>();

		enemyHeadFB = enemyInfo.transform.Find("Head/FBHead").GetComponent<SpriteRenderer>();
		enemyHeadTotem = enemyInfo.transform.Find("Head/TotemHead").GetComponent<SpriteRenderer>();

		countryMark = enemyInfo.transform.Find("TribeFlag").GetComponent<SpriteRenderer>();
		realCountryMark = enemyInfo.transform.Find("CountryFlag").GetComponent<SpriteRenderer>();
		nameLabel = enemyInfo.transform.Find("PlayerName").GetComponent<TextMeshEx>();
		levelLabel = enemyInfo.transform.Find("Level").GetComponent<TextMeshEx>();

		// The mini map is a prefab instance parented under Top with unit scale and zero local
		// position, so its local x is the reference updateInfo uses to place the investigate title
		// bars.
		miniMap = ((GameObject)GameObject.Instantiate(Resources.Load("PVP/HouseMiniMapIconCreater"))).GetComponent<HouseMiniMapIconCreater>();
		miniMap.transform.SetParent(transform.Find("Top"));
		miniMap.transform.localScale = Vector3.one;
		miniMap.transform.localPosition = Vector3.zero;

		transform.Find("Left/LootLabel").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs","pvp","opponentSelect","loot"));
		transform.Find("Right/EnemyInfoLabel").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "pvp", "opponentSelect", "enemy"));
		refreshBtn.transform.Find("RefreshLabel").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "pvp", "opponentSelect", "refreshOpponent"));
		attackBtn.transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "attack"));

		infoBubble.transform.Find("Title").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "pvp", "opponentInfoName"));

		resourceLabel.GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "pvp", "opponentSelect", "resource"));
		resourceRankLabel.GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "pvp", "opponentSelect", "resource"));
		
		// Event listeners
		{
			// Exit, attack and refresh only switch on the matching trigger on the parent
			// PvPDialogs, each registered for both tap and press-end.
			UIEventListener btn_script = exitBtn.GetComponent<UIEventListener>();
			btn_script.OnTapDelegateList += pvpDialogs.back.turnOn;
			btn_script.OnPressEndDelegateList += pvpDialogs.back.turnOn;
		}
		{
			UIEventListener btn_script = attackBtn.GetComponent<UIEventListener>();
			btn_script.OnTapDelegateList += pvpDialogs.attack.turnOn;
			btn_script.OnPressEndDelegateList += pvpDialogs.attack.turnOn;
		}
		{
			UIEventListener btn_script = refreshBtn.GetComponent<UIEventListener>();
			btn_script.OnTapDelegateList += pvpDialogs.refresh.turnOn;
			btn_script.OnPressEndDelegateList += pvpDialogs.refresh.turnOn;
		}

		{
			UIEventListener btn_script = infoBtn.GetComponent<UIEventListener>();
			btn_script.OnTapDelegateList += showInfoBubble;
			btn_script.OnPressEndDelegateList += showInfoBubble;
		}
		{
			UIEventListener btn_script = infoCancelBtn.GetComponent<UIEventListener>();
			btn_script.OnTapDelegateList += closeInfoBubble;
			btn_script.OnPressEndDelegateList += closeInfoBubble;
		}
		{
			// The bubble and both investigate panels route their events to UIEventListener's block
			// handlers; the panels also map touch start to blockTapEvent.
			UIEventListener btn_script = infoBubble.GetComponent<UIEventListener>();
			btn_script.OnTapDelegateList += UIEventListener.blockTapEvent;
			btn_script.OnPressEndDelegateList += UIEventListener.blockPressEndEvent;
		}
		{
			UIEventListener btn_script = investigateRaidPanel.GetComponent<UIEventListener>();
			btn_script.OnTapDelegateList += UIEventListener.blockTapEvent;
			btn_script.OnPressEndDelegateList += UIEventListener.blockPressEndEvent;
			btn_script.OnTouchStartDelegateList += UIEventListener.blockTapEvent;
		}
		{
			UIEventListener btn_script = investigateRankPanel.GetComponent<UIEventListener>();
			btn_script.OnTapDelegateList += UIEventListener.blockTapEvent;
			btn_script.OnPressEndDelegateList += UIEventListener.blockPressEndEvent;
			btn_script.OnTouchStartDelegateList += UIEventListener.blockTapEvent;
		}
		// The sprites shown at this point become the off state, replacing whatever the off fields
		// held, so updateInfo can switch back to them later.
		buffAtkOff = buffAtk.sprite;
		buffHpOff = buffHp.sprite;
		
		hide();
	}

	public void setOpponentTribalManager(TribalManager tribalManager)
	{
		// Only stored here; it is read on the next updateInfo, so it must be set before show for
		// the mini map to reflect this opponent.
		this.tribalManager = tribalManager;
	}
	
	void Update()
	{
		// Nothing ticks while hidden, so the countdown and resource animations pause.
		if(isHiding())
			return;
		// A positive candidate time means opponents were fetched and the countdown runs; otherwise
		// only rank mode's soulgem counter keeps animating.
		if(pvpDialogs.lastOpponentCandidatesTime > 0)
		{
			PvpModeSet pvpMode = dbManager.pvpSetInfoObject.pvpMode;
			
			TimeSpan countdown = new TimeSpan();

			// Only raid mode and the rank retry and revenge modes get a deadline; in any other
			// mode countdown stays zero, so the zero branch below is taken at once.
			if(dbManager.pvpSetInfoObject.isRaidMode() || pvpMode == PvpModeSet.rankTryAgain || pvpMode == PvpModeSet.rankRevenge)
			{
				// Times are milliseconds (the * 10000 turns them into 100 ns ticks), so the
				// deadline is 121 seconds after the fetch. Example: 1000 ms after fetching, 120000
				// ms remain, giving 1,200,000,000 ticks and a label of 2:00.
				long endTime = ( pvpDialogs.lastOpponentCandidatesTime + 121000 );
				
				countdown = new TimeSpan( (endTime - DatabaseManager.now) * 10000 );
			}
				
			// At or past the deadline the abort trigger is switched on again each frame this
			// branch runs; before it, the raid counters are steered toward the current coin and
			// soulgem totals over one second.
			if(countdown.TotalSeconds <= 0)
				pvpDialogs.abort.turnOn();
			else
			{
				resourceRaidCoin.changeTargetNumber(dbManager.tribeInfo.coin, 1f);
				resourceRaidSoulgem.changeTargetNumber(dbManager.tribeInfo.soulGem, 1f);
			}

			string countdownText;
			// Minutes are unpadded and seconds padded, so 65 seconds left shows 1:05; a spent or
			// absent countdown shows -:--.
			countdownText = countdown.TotalSeconds <= 0 ? "-:--" :countdown.Minutes.ToString("0") + ":" + countdown.Seconds.ToString("00");
			timeoutLabel.setText(countdownText + " " +dbManager.localeString("dialogs","select","giveup"));
		}
		else
		if(dbManager.pvpSetInfoObject.pvpMode == PvpModeSet.rank)
		{
			resourceRankSoulgem.changeTargetNumber(dbManager.tribeInfo.soulGem, 1f);
		}
	}
	
	/// <summary>
	/// Rebuilds all mode-dependent content from DatabaseManager; show calls it, so data changed
	/// while hidden appears on the next open.
	/// </summary>
	public void updateInfo()
	{
		// Buff icons light up by the enemy's tier: tier 0 leaves both off, tier 1 turns on only
		// the hp buff, and tier 2 or more turns on both.
		int tier = dbManager.getTier(dbManager.enemyTribeInfo.rank);
		if(tier >= 1)
		{
			buffHp.sprite = buffHpOn;
		}
		else
		{
			buffHp.sprite = buffHpOff;
		}
		if(tier >= 2)
		{
			buffAtk.sprite = buffAtkOn;
		}
		else
		{
			buffAtk.sprite = buffAtkOff;
		}

		opponentRank.text = dbManager.enemyTribeInfo.rank.ToString();

		if(dbManager.pvpSetInfoObject.img.Contains("https://"))
		{
			dbManager.socialHub.getFBimage(dbManager.pvpSetInfoObject.img, x => enemyHeadFB.sprite = x);
			enemyHeadFB.GetComponent<UIIcon>().show();
			enemyHeadTotem.GetComponent<UIIcon>().hide();
		}
		else
		{
			enemyHeadTotem.sprite = Resources.Load<Sprite>("Totem/Textures/TotemTop_"+dbManager.enemyTribeInfo.photoID_Totem.ToString("000"));
			enemyHeadFB.GetComponent<UIIcon>().hide();
			enemyHeadTotem.GetComponent<UIIcon>().show();
		}
		
		countryMark.sprite = Resources.Load<Sprite>("Totem/Textures/CountryMark_"+dbManager.enemyTribeInfo.country );
		realCountryMark.sprite = Resources.Load<Sprite>("UI/MenuDialog/Textures/Country/"+dbManager.pvpSetInfoObject.memberCountryName);
		
		nameLabel.setText(dbManager.pvpSetInfoObject.memberName);
		levelLabel.setText("LV"+dbManager.enemyTribeInfo.tribalLevel);
		
		// Raid modes and friend battles show coin, exp, stone and wood loot, while rank modes show
		// exp and standings points; the exp row sits at a different height in each layout. The
		// counters are initialized here so Update animates from these values. A mode matching
		// neither branch leaves the rows and panels unchanged.
		if(dbManager.pvpSetInfoObject.isRaidMode()  || dbManager.pvpSetInfoObject.pvpMode == PvpModeSet.vsfriend)
		{
			Pair<int, int> stoneWood = getHowManyStoneAndWoodCouldGetInThisRaid();
			exp.text = dbManager.pvpSetInfoObject.winExp.ToString();
			this.coin.text = dbManager.pvpSetInfoObject.maxCoin.ToString();
			stone.text = stoneWood.first.ToString();
			wood.text = stoneWood.second.ToString();
			
			infoCoin.show();
			infoExp.show();
			infoWood.show();
			infoStone.show();
			infoRank.hide();
			infoExp.transform.localPosition = new Vector3(0.74f, -2.35f, 0.3f);
			
			investigateRaidPanel.show();
			investigateRankPanel.hide();
			resourceRaidCoin.init(dbManager.tribeInfo.coin);
			resourceRaidSoulgem.init(dbManager.tribeInfo.soulGem);
		}
		else
		if(dbManager.pvpSetInfoObject.isRankMode())
		{
			exp.text = dbManager.pvpSetInfoObject.winExp.ToString();
			rank.text = dbManager.pvpSetInfoObject.winStandingsPoint.ToString();
			infoRank.show();
			infoExp.show();
			
			infoWood.hide();
			infoStone.hide();
			infoCoin.hide();
			
			infoExp.transform.localPosition = new Vector3(0.74f, -1.41f, 0.3f);
			investigateRaidPanel.hide();
			investigateRankPanel.show();
			
			resourceRankSoulgem.init(dbManager.tribeInfo.soulGem);
		}
		
		
		// Only plain raid and plain rank can refresh: raid charges coins, rank charges
		// pvpRankChangeCost in soulgems, and every other mode locks the button.
		if( dbManager.pvpSetInfoObject.pvpMode == PvpModeSet.raid)
		{
			refreshBtn.enabled = true;
			refreshBtn.transform.Find("Coin").GetComponent<TextMesh>().color = new Color(( 255f/255f),0.77f,(  0f/255f),1f);
			refreshBtn.transform.Find("Gold_Small").GetComponent<SpriteRenderer>().color = new Color(1,1,1,1);

			refreshBtnSoulgemIcon.hide();

			// Tribes below pvpRaidNewbieCheapLVLimit pay the newbie cost, and tribes at or above
			// it pay the level-based cost. Example: with a limit of 10, level 9 pays the newbie
			// cost and level 10 the level-based one.
			int refreshPrice = dbManager.tribeInfo.tribalLevel < dbManager.pvpRaidNewbieCheapLVLimit ? dbManager.pvpRaidNewbieCheapCost : dbManager.getPvpRaidCostByTribalLv();
			refreshBtn.transform.Find("Coin").GetComponent<TextMesh>().text = refreshPrice.ToString();
			refreshBtnCoinIcon.show();
			// Centers the price label and icon together around a point 0.02 below and 0.1 nearer
			// in z than the button.
			UILabel.centerWithIcon(refreshBtnCoinIcon, refreshBtn.transform.Find("Coin").GetComponent<UILabel>(), refreshBtn.transform.position + new Vector3(0f, -0.02f, -0.1f));
		}
		else
		if( dbManager.pvpSetInfoObject.pvpMode == PvpModeSet.rank )
		{
			refreshBtn.enabled = true;
			refreshBtn.transform.Find("Coin").GetComponent<TextMesh>().color = new Color(( 179f/255f),( 99f/255f),(255f/255f),1f);
			refreshBtnCoinIcon.hide();

			refreshBtnSoulgemIcon.show();
			refreshBtn.transform.Find("Coin").GetComponent<TextMesh>().text = dbManager.pvpRankChangeCost.ToString();
			UILabel.centerWithIcon(refreshBtnSoulgemIcon, refreshBtn.transform.Find("Coin").GetComponent<UILabel>(), refreshBtn.transform.position + new Vector3(0f, -0.02f, -0.1f));
			// Update overwrites this label only while a candidate time is set.
			timeoutLabel.setText("-:--");
		}
		else
		{
			// Can't refresh for revenge, rematch attempts.
			refreshBtn.enabled = false;
			// The locked look dims both the label and the coin sprite to half alpha; the raid
			// branch restores both to full.
			refreshBtn.transform.Find("Coin").GetComponent<TextMesh>().text = "LOCKED";
			refreshBtn.transform.Find("Coin").transform.position = refreshBtn.transform.position + new Vector3(0f, -0.02f, -0.1f);
			refreshBtn.transform.Find("Coin").GetComponent<TextMesh>().color = new Color(1f,1f,1f,0.5f);
			refreshBtn.transform.Find("Gold_Small").GetComponent<SpriteRenderer>().color = new Color(0,0,0,0.5f);

			refreshBtnCoinIcon.hide();
			refreshBtnSoulgemIcon.hide();
			timeoutLabel.setText("-:--");
		}
		
		// The guild block appears only when a summary exists with a non-empty name.
		if(dbManager.enemyGuildSummary == null ||
		   string.IsNullOrEmpty(dbManager.enemyGuildSummary.name))
		{
			guildInfo.hide();
		}
		else
		{
			guildInfo.setGuild(dbManager.enemyGuildSummary);
			guildInfo.show();
		}

		// Moves the title bars to the mini map's edges while keeping their other coordinates: with
		// the map at local x 0 and width 4, they land at -2 and 2.
		if(tribalManager != null)
		{
			miniMap.init(tribalManager.houseManager);
			float miniMapWidth = miniMap.getMiniMapWidth;
			Vector3 pos;
			pos = investigateTitleBarLeft.transform.localPosition;
			pos.x = miniMap.transform.localPosition.x - miniMapWidth * 0.5f;
			investigateTitleBarLeft.transform.localPosition = pos;
			pos = investigateTitleBarRight.transform.localPosition;
			pos.x = miniMap.transform.localPosition.x + miniMapWidth * 0.5f;
			investigateTitleBarRight.transform.localPosition = pos;
		}
	}
	/// <summary>
	/// Sums the stone (first) and wood (second) from the enemy's walls and three tower types; each
	/// such house adds the reward at index type minus one, so type 3 reads entry 2. Other houses,
	/// and rewards that are neither stone nor wood, add nothing; no houses gives (0, 0).
	/// </summary>
	Pair<int, int> getHowManyStoneAndWoodCouldGetInThisRaid()
	{
		Pair<int, int> stoneWood = new Pair<int, int>(0, 0);
		foreach(HouseDynamicInfoObject obj in dbManager.enemyTribeInfo.houses)
		{
			if(obj.type==(int)HouseType.wall || obj.type==(int)HouseType.arrowTower || obj.type==(int)HouseType.eggTower || obj.type==(int)HouseType.voodooTower)
			{
				PVPDestoryTowerReward towerReward = dbManager.destoryTowerRewards[obj.type-1];
				if(towerReward.rewardType == DatabaseManager.ItemType.stone)
				{
					stoneWood.first += towerReward.amount;
				}
				else if(towerReward.rewardType == DatabaseManager.ItemType.wood)
				{
					stoneWood.second += towerReward.amount;
				}
			}
		}
		return stoneWood;
	}
	
	public void open()
	{
		show();
	}
	
	public void close()
	{
		hide();
	}
	
	/// <summary>
	/// The mini map is reactivated before base.show, and updateInfo runs last so the content
	/// matches the current mode.
	/// </summary>
	public override void show ()
	{
		if(miniMap != null)
		{
			miniMap.gameObject.SetActive(true);
		}
		base.show();
		infoBtn.show();
		updateInfo();
	}
	/// <summary>
	/// Hides each sub-element one by one, including the info bubble, so the next show starts with a
	/// closed bubble and loot rows that updateInfo reveals for the mode.
	/// </summary>
	public override void hide ()
	{
		infoBtn.hide();
		infoCoin.hide();
		infoStone.hide();
		infoWood.hide();
		infoRank.hide();
		infoExp.hide();
		infoBubble.hide();
		refreshBtnCoinIcon.hide();
		refreshBtnSoulgemIcon.hide();
		guildInfo.hide();
		if(miniMap != null)
		{
			miniMap.gameObject.SetActive(false);
		}

		investigateRaidPanel.hide();
		investigateRankPanel.hide();
		base.hide();
	}
	
	/// <summary>
	/// Opens the bubble with a bounce and sound and shows a camera filter 0.1 beyond the bubble's
	/// z; closeInfoBubble hides both.
	/// </summary>
	public void showInfoBubble(GameObject go)
	{
		infoBubble.show();
		SFXspeaker.play(gameObject, "SE_Fuse", 0.5f);
		infoBubble.gameObject.AddComponent<BouncyEffect>().begin(0.4f, 1.5f, 1.5f, 0.05f, -0.1f);
		GameObject.Find("CameraPivot").GetComponent<CameraControl>().showFilter(infoBubble.transform.position.z + 0.1f);
	}
	public void closeInfoBubble(GameObject go)
	{
		infoBubble.hide();
		GameObject.Find("CameraPivot").GetComponent<CameraControl>().hideFilter();
	}

}
