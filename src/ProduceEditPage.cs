/*
 * Runs the production page of a house dialog: it shows the tribe's resource counters for the
 * opened house, lets the player drag a laborer onto a production slot, and charges coins or soul
 * gems to start production. initialize must run once first; it wires the slot displays, resource
 * counters, info bubbles and a two-state bonus-hour state machine, then hides the page. setData
 * then binds the page to one house, picking the active production multiplier and filling each slot
 * from the tribe's produce data. Each frame, Update moves the dragged villager, highlights the
 * slot under the pointer, keeps the counters in step with tribe resources and ticks the state
 * machine. Releasing the mouse runs stopDragging, which checks stamina and currency, records the
 * new ProduceData and redraws the slots.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using Holoville.HOTween.Plugins;

public class ProduceEditPage : UIIcon {
	/// <summary>
	/// HouseType value cast to int and assigned in setData; it selects which counters Update
	/// refreshes and forms the prefix of every produce ID.
	/// </summary>
	public int houseType{get; private set;}
	/// <summary>
	/// Set only by kickOutLabor, right after it opens the kick-out dialog.
	/// </summary>
	public People kickOutPeople{get; private set;}

	DatabaseManager dbManager;
	PeopleManager peopleManager;

	public ProduceSlotDisplay[] slotDisplays;
	public PeopleInProduceScrollAdder scrollAdder;
	public AbilityInfo abilityInfo;
	public AbilityInfo produceInfo;

	public UILabel bonusTimeLabel;
	public UIIcon bonusIcon;
	public UIIcon normalTitleGroup;
	public UIIcon bonusTitleGroup;
	public TextMeshEx normalTitle;
	public TextMeshEx bonusTitle;
	/// <summary>
	/// Orange (245, 138, 15 out of 255), applied to bonusTimeLabel in initialize.
	/// </summary>
	public Color bonusHourColor = new Color(245 / 255f, 138 / 255f, 15 / 255f, 1);

	[HideInInspector]
	public HouseDialogs houseDialogs;
	[Header("Resources")]
	public NumberAddAnimation meatNumberAdder;
	public NumberAddAnimation grassNumberAdder;
	public NumberAddAnimation fishNumberAdder;
	public NumberAddAnimation shellNumberAdder;
	public NumberAddAnimation woodNumberAdder;
	public NumberAddAnimation stoneNumberAdder;
	public NumberAddAnimation honeyCanNumberAdder;
	public NumberAddAnimation honeyNumberAdder;
	public UIIcon foodResources;
	public UIIcon materialResources;
	public UIIcon honeyResources;

	[Header ("Resources Info")]
	public UIButton meatInfoBtn;
	public UIIcon meatInfo;
	public TextMeshEx meatDes;
	public TextMeshEx meatTitle;
	public TextMeshEx meatMaximun;
	
	public UIButton grassInfoBtn;
	public UIIcon grassInfo;
	public TextMeshEx grassDes;
	public TextMeshEx grassTitle;
	public TextMeshEx grassMaximun;

	public UIButton fishInfoBtn;
	public UIIcon fishInfo;
	public TextMeshEx fishDes;
	public TextMeshEx fishTitle;
	public TextMeshEx fishMaximun;

	public UIButton shellInfoBtn;
	public UIIcon shellInfo;
	public TextMeshEx shellDes;
	public TextMeshEx shellTitle;
	public TextMeshEx shellMaximun;

	public UIButton woodInfoBtn;
	public UIIcon woodInfo;
	public TextMeshEx woodDes;
	public TextMeshEx woodTitle;
	public TextMeshEx woodMaximun;
	
	public UIButton stoneInfoBtn;
	public UIIcon stoneInfo;
	public TextMeshEx stoneDes;
	public TextMeshEx stoneTitle;
	public TextMeshEx stoneMaximun;

	public UIButton honeyCanInfoBtn;
	public UIIcon honeyCanInfo;
	public TextMeshEx honeyCanDes;
	public TextMeshEx honeyCanTitle;
	public TextMeshEx honeyMaximun;
	
	public UIButton honeyInfoBtn;
	public UIIcon honeyInfo;
	public TextMeshEx honeyDes;
	public TextMeshEx honeyTitle;

	public bool isDragging;
	public Villager draggingVillager;
	/// <summary>
	/// Index of the slot whose drag glow is lit, or -1 when none, so Update toggles glows only when
	/// the pointed slot changes.
	/// </summary>
	private int preSlot = -1;
	/// <summary>
	/// Parallel to slotDisplays and filled in initialize; getMouseSlotPos hit-tests entry j for
	/// slot j.
	/// </summary>
	private BoxCollider2D[] produceSlotCollider;
	/// <summary>
	/// Set by the tooltip methods; while true, the next mouse release anywhere closes the tooltips
	/// in Update.
	/// </summary>
	private bool isAbilityInfoShowing;
	/// <summary>
	/// Person whose detail button was pressed last, stored before the detail dialog opens.
	/// </summary>
	public int activatedPeopleID;
	private SpriteSheet harvestBgs;
	/// <summary>
	/// Source row of the current drag; Update takes its z for the pointer projection, and
	/// stopDragging refreshes it when placement fails.
	/// </summary>
	private LaborInfoDisplay laborDisplay;
	/// <summary>
	/// Most recently opened resource bubble, closed by hide().
	/// </summary>
	private UIIcon curInfoBubble;
	/// <summary>
	/// Multiplier entry active for the current house when setData ran, or null when there is none;
	/// the bonus states and slot displays read it.
	/// </summary>
	private ProductionMultiplesSetting multiplesSetting;

	/// <summary>
	/// Idle/Processing machine that shows the bonus countdown while a multiplier is running.
	/// </summary>
	private FSMSystem bonusHourFSM;

	[HideInInspector]
	public PeopleInfoDisplay unlockSelectDisplay;

	public CoroutineUtility.Trigger execute = new CoroutineUtility.Trigger();

	public void initialize(HouseDialogs dialogs)
	{
		dbManager = DatabaseManager.getRuntime();
		peopleManager = GameObject.Find("Managers").GetComponent<PeopleManager>();
		houseDialogs = dialogs;
		harvestBgs = new SpriteSheet("UI/HouseDialog/Textures/Production/ProduceBgs");

		bonusTimeLabel.color = bonusHourColor;

		abilityInfo.initialize();
		produceInfo.initialize();
		// Sized to match slotDisplays, so index i refers to the same slot in both arrays.
		produceSlotCollider = new BoxCollider2D[slotDisplays.Length];
		for(int i=0; i<slotDisplays.Length; i++)
		{
			slotDisplays[i].initialize(this, harvestBgs);
			produceSlotCollider[i] = slotDisplays[i].GetComponent<BoxCollider2D>();
		}

		// Counters start at the current tribe totals; setData re-initialises the ones for the
		// house being opened.
		meatNumberAdder.init(dbManager.tribeInfo.meat);
		grassNumberAdder.init(dbManager.tribeInfo.grass);
		fishNumberAdder.init(dbManager.tribeInfo.fish);
		shellNumberAdder.init(dbManager.tribeInfo.shell);
		woodNumberAdder.init(dbManager.tribeInfo.wood);
		stoneNumberAdder.init(dbManager.tribeInfo.stone);
		// Honey is shown as full cans plus a remainder: with honey 250 and a can cost of 100, the
		// can counter starts at 2 and the honey counter at 50. peopleFullStaminaHoneyCost must be
		// non-zero, since integer division and remainder by zero throw.
		honeyCanNumberAdder.init(dbManager.tribeInfo.honey / dbManager.peopleFullStaminaHoneyCost);
		honeyNumberAdder.init(dbManager.tribeInfo.honey % dbManager.peopleFullStaminaHoneyCost);

		// Processing runs onBonusProcessing on each update and uses checkIfBonusHourEnding as its
		// transition; the machine starts in Idle until setData finds a multiplier.
		bonusHourFSM = new FSMSystem();
		var idle = new UIDisplayState(FSMStateID.Idle, onIdleEnter);
		var processing = new UIDisplayState(FSMStateID.Processing, onBonusProcessingEnter, onBonusProcessingExit, onBonusProcessing);
		processing.setTransition(checkIfBonusHourEnding);
		bonusHourFSM.addState(idle);
		bonusHourFSM.addState(processing);
		bonusHourFSM.setState(FSMStateID.Idle);

		// Each resource's title, counter text and maximum label share that resource's currency
		// color; the honey color covers both the can labels and the loose-honey labels.
		var color = new Color();
		color = dbManager.getCurrencyColor(DatabaseManager.ItemType.meat);
		meatTitle.color = color;
		meatNumberAdder.GetComponent<TextMesh>().color = color;
		meatMaximun.color = color;

		color = dbManager.getCurrencyColor(DatabaseManager.ItemType.grass);
		grassTitle.color = color;
		grassNumberAdder.GetComponent<TextMesh>().color = color;
		grassMaximun.color = color;

		color = dbManager.getCurrencyColor(DatabaseManager.ItemType.fish);
		fishTitle.color = color;
		fishNumberAdder.GetComponent<TextMesh>().color = color;
		fishMaximun.color = color;

		color = dbManager.getCurrencyColor(DatabaseManager.ItemType.shell);
		shellTitle.color = color;
		shellNumberAdder.GetComponent<TextMesh>().color = color;
		shellMaximun.color = color;

		color = dbManager.getCurrencyColor(DatabaseManager.ItemType.wood);
		woodTitle.color = color;
		woodNumberAdder.GetComponent<TextMesh>().color = color;
		woodMaximun.color = color;

		color = dbManager.getCurrencyColor(DatabaseManager.ItemType.stone);
		stoneTitle.color = color;
		stoneNumberAdder.GetComponent<TextMesh>().color = color;
		stoneMaximun.color = color;

		color = dbManager.getCurrencyColor(DatabaseManager.ItemType.honey);
		honeyCanTitle.color = color;
		honeyMaximun.color = color;
		honeyCanNumberAdder.GetComponent<TextMesh>().color = color;
		honeyNumberAdder.GetComponent<TextMesh>().color = color;
		honeyTitle.color = color;

		// Every description fills the shared produceResource template with the profession that
		// produces the resource; the loose-honey text also receives the honey cost of one full
		// can.
		string profession = string.Empty;
		meatTitle.setText(dbManager.localeString("dialogs", "meat"));
		profession = dbManager.localeString("profession", People.Profession.hunter.ToString(), "name");
		meatDes.setText(string.Format(dbManager.localeString("dialogs", "produceResource", "des"), profession));
		profession = dbManager.localeString("profession", People.Profession.farmer.ToString(), "name");
		grassTitle.setText(dbManager.localeString("dialogs", "grass"));
		grassDes.setText(string.Format(dbManager.localeString("dialogs", "produceResource", "des"), profession));
		profession = dbManager.localeString("profession", People.Profession.fisherman.ToString(), "name");
		fishTitle.setText(dbManager.localeString("dialogs", "fish"));
		fishDes.setText(string.Format(dbManager.localeString("dialogs", "produceResource", "des"), profession));
		profession = dbManager.localeString("profession", People.Profession.clamFarmer.ToString(), "name");
		shellTitle.setText(dbManager.localeString("dialogs", "shell"));
		shellDes.setText(string.Format(dbManager.localeString("dialogs", "produceResource", "des"), profession));
		profession = dbManager.localeString("profession", People.Profession.lumberjack.ToString(), "name");
		woodTitle.setText(dbManager.localeString("dialogs", "wood"));
		woodDes.setText(string.Format(dbManager.localeString("dialogs", "produceResource", "des"), profession));
		profession = dbManager.localeString("profession", People.Profession.miner.ToString(), "name");
		stoneTitle.setText(dbManager.localeString("dialogs", "stone"));
		stoneDes.setText(string.Format(dbManager.localeString("dialogs", "produceResource", "des"), profession));
		profession = dbManager.localeString("profession", People.Profession.beekeeper.ToString(), "name");
		honeyCanTitle.setText(dbManager.localeString("dialogs", "honeyCan"));
		honeyCanDes.setText(string.Format(dbManager.localeString("dialogs", "produceResource", "des"), profession));
		honeyTitle.setText(dbManager.localeString("dialogs", "honey"));
		honeyDes.setText(string.Format(dbManager.localeString("dialogs", "produceHoney", "des"), profession, dbManager.peopleFullStaminaHoneyCost));


		// Each bubble's collider is passed to setToFullScreen, and below, the bubble itself is
		// wired to the same toggle as its button, so tapping the open bubble closes it again.
		UIEventListener.setToFullScreen(meatInfo.GetComponent<BoxCollider2D>());
		UIEventListener.setToFullScreen(grassInfo.GetComponent<BoxCollider2D>());
		UIEventListener.setToFullScreen(fishInfo.GetComponent<BoxCollider2D>());
		UIEventListener.setToFullScreen(shellInfo.GetComponent<BoxCollider2D>());
		UIEventListener.setToFullScreen(woodInfo.GetComponent<BoxCollider2D>());
		UIEventListener.setToFullScreen(stoneInfo.GetComponent<BoxCollider2D>());
		UIEventListener.setToFullScreen(honeyCanInfo.GetComponent<BoxCollider2D>());
		UIEventListener.setToFullScreen(honeyInfo.GetComponent<BoxCollider2D>());

		scrollAdder.initializingAdder();

		// Tap and press-end both call the same handler, on the info button and on its bubble.
		var clickHandle = meatInfoBtn.GetComponent<UIEventListener>();
		clickHandle.OnTapDelegateList += showMeatInfo;
		clickHandle.OnPressEndDelegateList += showMeatInfo;
		clickHandle = meatInfo.GetComponent<UIEventListener>();
		clickHandle.OnTapDelegateList += showMeatInfo;
		clickHandle.OnPressEndDelegateList += showMeatInfo;

		clickHandle = grassInfoBtn.GetComponent<UIEventListener>();
		clickHandle.OnTapDelegateList += showGrassInfo;
		clickHandle.OnPressEndDelegateList += showGrassInfo;
		clickHandle = grassInfo.GetComponent<UIEventListener>();
		clickHandle.OnTapDelegateList += showGrassInfo;
		clickHandle.OnPressEndDelegateList += showGrassInfo;

		clickHandle = fishInfoBtn.GetComponent<UIEventListener>();
		clickHandle.OnTapDelegateList += showFishInfo;
		clickHandle.OnPressEndDelegateList += showFishInfo;
		clickHandle = fishInfo.GetComponent<UIEventListener>();
		clickHandle.OnTapDelegateList += showFishInfo;
		clickHandle.OnPressEndDelegateList += showFishInfo;

		clickHandle = shellInfoBtn.GetComponent<UIEventListener>();
		clickHandle.OnTapDelegateList += showShellInfo;
		clickHandle.OnPressEndDelegateList += showShellInfo;
		clickHandle = shellInfo.GetComponent<UIEventListener>();
		clickHandle.OnTapDelegateList += showShellInfo;
		clickHandle.OnPressEndDelegateList += showShellInfo;

		clickHandle = woodInfoBtn.GetComponent<UIEventListener>();
		clickHandle.OnTapDelegateList += showWoodInfo;
		clickHandle.OnPressEndDelegateList += showWoodInfo;
		clickHandle = woodInfo.GetComponent<UIEventListener>();
		clickHandle.OnTapDelegateList += showWoodInfo;
		clickHandle.OnPressEndDelegateList += showWoodInfo;

		clickHandle = stoneInfoBtn.GetComponent<UIEventListener>();
		clickHandle.OnTapDelegateList += showStoneInfo;
		clickHandle.OnPressEndDelegateList += showStoneInfo;
		clickHandle = stoneInfo.GetComponent<UIEventListener>();
		clickHandle.OnTapDelegateList += showStoneInfo;
		clickHandle.OnPressEndDelegateList += showStoneInfo;

		clickHandle = honeyCanInfoBtn.GetComponent<UIEventListener>();
		clickHandle.OnTapDelegateList += showHoneyCanInfo;
		clickHandle.OnPressEndDelegateList += showHoneyCanInfo;
		clickHandle = honeyCanInfo.GetComponent<UIEventListener>();
		clickHandle.OnTapDelegateList += showHoneyCanInfo;
		clickHandle.OnPressEndDelegateList += showHoneyCanInfo;

		clickHandle = honeyInfoBtn.GetComponent<UIEventListener>();
		clickHandle.OnTapDelegateList += showHoneyInfo;
		clickHandle.OnPressEndDelegateList += showHoneyInfo;
		clickHandle = honeyInfo.GetComponent<UIEventListener>();
		clickHandle.OnTapDelegateList += showHoneyInfo;
		clickHandle.OnPressEndDelegateList += showHoneyInfo;

		// Bubbles start closed; the final hide() leaves the whole page hidden until show() is
		// called.
		meatInfo.hide();
		grassInfo.hide();
		fishInfo.hide();
		shellInfo.hide();
		woodInfo.hide();
		stoneInfo.hide();
		honeyCanInfo.hide();
		honeyInfo.hide();

		hide();
	}

	void Update()
	{
		// Nothing runs while the page is hidden, including counter updates and the state machine.
		if(isHiding()) return;
		if(isDragging)
		{
			// The villager follows the pointer, projected at the labor row's depth and shifted 0.8
			// down and 1 lower in z.
			draggingVillager.transform.position = CameraControl.convertMousePositionToWorld(Input.mousePosition, laborDisplay.transform.position.z)
				+ new Vector3(0f, -0.8f, -1f);
			// The villager's skeleton animation is advanced by hand each frame.
			draggingVillager.sAnim.Update(Time.deltaTime);
			// getMouseSlotPos returns slotDisplays.Length when the pointer is over no workable
			// slot, which leads to the else branch below.
			int mouseInSlotPos = getMouseSlotPos();
			if(mouseInSlotPos < slotDisplays.Length)
			{
				// Glows change only when the pointed slot changes: moving from slot 0 to slot 2
				// hides glow 0, lights glow 2 and stores 2 in preSlot.
				if(preSlot != mouseInSlotPos)
				{
					if(preSlot > -1)
					{
						slotDisplays[preSlot].dragGlow.hide();
					}
					slotDisplays[mouseInSlotPos].dragGlow.show();
					preSlot = mouseInSlotPos;
				}
			}
			else
			{
				if(preSlot > -1)
				{
					slotDisplays[preSlot].dragGlow.hide();
					preSlot = -1;
				}
			}
			// stopDragging clears isDragging before its first yield, and StartCoroutine runs that
			// part at once, so the coroutine is not started again on later frames while its
			// dialogs are open.
			if(Input.GetMouseButtonUp(0))
			{
				StartCoroutine(stopDragging());
			}
		}

		// Any mouse release closes the tooltips, wherever it lands.
		if(isAbilityInfoShowing)
		{
			if(Input.GetMouseButtonUp(0))
			{
				hideAbilityInfo();
			}
		}

		// Only the counters of the open house type follow tribe resources each frame; honey uses
		// the same can-and-remainder split as initialize.
		if(houseType == (int)HouseType.farmhouse)
		{
			meatNumberAdder.changeTargetNumber(dbManager.tribeInfo.meat, 0);
			grassNumberAdder.changeTargetNumber(dbManager.tribeInfo.grass, 0);
			fishNumberAdder.changeTargetNumber(dbManager.tribeInfo.fish, 0);
			shellNumberAdder.changeTargetNumber(dbManager.tribeInfo.shell, 0);
		}
		else if(houseType == (int)HouseType.gatheringCamp)
		{
			woodNumberAdder.changeTargetNumber(dbManager.tribeInfo.wood, 0);
			stoneNumberAdder.changeTargetNumber(dbManager.tribeInfo.stone, 0);
		}
		else if(houseType == (int)HouseType.apiary)
		{
			honeyCanNumberAdder.changeTargetNumber(dbManager.tribeInfo.honey / dbManager.peopleFullStaminaHoneyCost, 0);
			honeyNumberAdder.changeTargetNumber(dbManager.tribeInfo.honey % dbManager.peopleFullStaminaHoneyCost, 0);
		}

		// The machine exists only once initialize has run.
		if(bonusHourFSM != null)
		{
			bonusHourFSM.update();
		}
	}

	public void setData(House house)
	{
		isAbilityInfoShowing = false;
		// The multiplier must match the house type and have now between its start and end times,
		// both ends inclusive; the first match in list order wins.
		multiplesSetting = dbManager.produceMultiplesSettings.Find(x => x.houseType == house.type && x.startTime <= DatabaseManager.now && x.endTime >= DatabaseManager.now);
		if(multiplesSetting != null)
		{
			normalTitleGroup.hide();
			bonusTitleGroup.show();
			// Switching to Processing starts the countdown; switching to Idle after a bonus makes
			// onIdleEnter refresh the slots.
			bonusHourFSM.switchState(FSMStateID.Processing);
		}
		else
		{
			normalTitleGroup.show();
			bonusTitleGroup.hide();
			bonusHourFSM.switchState(FSMStateID.Idle);
		}

		// Only the resource group for this kind of house is shown; hide() hides all three groups,
		// so closing the page clears the previous house's group.
		if(house is Farmhouse)
		{
			meatNumberAdder.init(dbManager.tribeInfo.meat);
			grassNumberAdder.init(dbManager.tribeInfo.grass);
			fishNumberAdder.init(dbManager.tribeInfo.fish);
			shellNumberAdder.init(dbManager.tribeInfo.shell);
			foodResources.show();
		}
		else if(house is GatheringCamp)
		{
			woodNumberAdder.init(dbManager.tribeInfo.wood);
			stoneNumberAdder.init(dbManager.tribeInfo.stone);
			materialResources.show();
		}
		else if(house is Apiary)
		{
			honeyCanNumberAdder.init(dbManager.tribeInfo.honey / dbManager.peopleFullStaminaHoneyCost);
			honeyNumberAdder.init(dbManager.tribeInfo.honey % dbManager.peopleFullStaminaHoneyCost);
			honeyResources.show();
		}

		// setLaborInHouse runs before houseType is updated, so during that call houseType still
		// holds the previously opened house's value.
		scrollAdder.setLaborInHouse(this, house);
		houseType = house.type;
		// Both titles get the same text, and only the shown group differs; an unlisted house type
		// leaves both titles unchanged.
		switch(houseType)
		{
		case (int)HouseType.farmhouse:
			normalTitle.setText(dbManager.localeString("dialogs", "farmhouse", "title"));
			bonusTitle.setText(dbManager.localeString("dialogs", "farmhouse", "title"));
			break;
		case (int)HouseType.gatheringCamp:
			normalTitle.setText(dbManager.localeString("dialogs", "gatheringCamp", "title"));
			bonusTitle.setText(dbManager.localeString("dialogs", "gatheringCamp", "title"));
			break;
		case (int)HouseType.apiary:
			normalTitle.setText(dbManager.localeString("dialogs", "apiary", "title"));
			bonusTitle.setText(dbManager.localeString("dialogs", "apiary", "title"));
			break;
		}
		// Must follow the houseType assignment, because produce IDs are built from it.
		setSlotDisplaysData();
	}

	void setSlotDisplaysData()
	{
		for(int i=0; i<slotDisplays.Length; i++)
		{
			// The produce ID joins houseType and the 1-based slot number as decimal text:
			// houseType 3 at index 1 gives "32", parsed to 32. stopDragging builds the same ID.
			int produceId = int.Parse(houseType.ToString() + (i + 1).ToString());
			ProduceData data = null;
			People people = null;
			// A slot with no entry passes null data and a null person to its display.
			if(dbManager.tribeInfo.produceDataList.ContainsKey(produceId))
			{
				data = dbManager.tribeInfo.produceDataList[produceId];
				// The person is looked up by the ID stored in the produce entry.
				people = peopleManager.people[data.peopleID];
			}
			slotDisplays[i].setData(produceId, data, people, multiplesSetting);
		}
	}

	public void updateInfo()
	{
		// Refreshes only the labor list; slots are refreshed by setData or by the state machine.
		scrollAdder.updateInfo();
	}

	private void onIdleEnter()
	{
		// Slots are refreshed only when Idle is entered from Processing, that is, when a bonus
		// period ends; the initial setState in initialize skips it.
		if(bonusHourFSM.preStateID == FSMStateID.Processing)
		{
			for(int i=0; i<slotDisplays.Length; i++)
			{
				slotDisplays[i].updateInfo();
			}
		}
	}

	private void onBonusProcessingEnter()
	{
		bonusTimeLabel.show();
		bonusIcon.gameObject.SetActive(true);
	}

	private void onBonusProcessing()
	{
		// endTime and now are treated as milliseconds, and multiplying by 10000 converts them to
		// TimeSpan ticks of 100 ns. Hours include whole days, so 1 day 1 h 1 min 1 s remaining
		// shows as 25:01:01, with the hour part unpadded.
		var spanTime = new TimeSpan((multiplesSetting.endTime - DatabaseManager.now) * 10000);
		bonusTimeLabel.text = (spanTime.Hours + (spanTime.Days * 24)).ToString("0") + ":" + spanTime.Minutes.ToString("00") + ":" + spanTime.Seconds.ToString("00");
	}

	private void onBonusProcessingExit()
	{
		bonusTimeLabel.hide();
		bonusIcon.gameObject.SetActive(false);
	}

	private void checkIfBonusHourEnding()
	{
		// The bonus ends only once now is strictly past endTime; at endTime exactly, the countdown
		// still shows.
		if(multiplesSetting.endTime < DatabaseManager.now)
		{
			bonusHourFSM.switchState(FSMStateID.Idle);
		}
	}

	int getMouseSlotPos()
	{
		// i starts at slotDisplays.Length, the "no slot" result, and becomes the first workable
		// slot whose collider contains the pointer. A slot that is not workable is never returned,
		// so a drop on it counts as no slot.
		int i = slotDisplays.Length;
		for(int j=0; j<i; j++)
		{
			// The pointer is projected at z 0 here, unlike the drag position in Update.
			if(slotDisplays[j].isWorkable() && produceSlotCollider[j].OverlapPoint(CameraControl.convertMousePositionToWorld(Input.mousePosition, 0f)))
			{
				i = j;
				break;
			}
		}
		return i;
	}

	public void kickOutLabor(People people)
	{
		houseDialogs.kickOut.turnOn();
		kickOutPeople = people;
	}

	public void moveToApiary()
	{
		houseDialogs.moveToApiary.turnOn();
	}

	public void moveToHospital()
	{
		houseDialogs.moveToHealingShrine.turnOn();
	}

	public void onDetailBtnPressed(int peopleId)
	{
		activatedPeopleID = peopleId;
		houseDialogs.showDetail.turnOn();
	}

	public void showProfessionInfo(People.Profession profession, Vector3 launchPosition)
	{
		isAbilityInfoShowing = true;
		string infoTooltip = dbManager.localeString("profession", profession.ToString(), "name");
		// Three <p> tokens separate the localized name from the description, the same separator
		// that showEquipmentInfo uses.
		infoTooltip += "<p><p><p>";
		infoTooltip += dbManager.localeString("profession", profession.ToString(), "desc");
		// The tooltip is anchored 0.3 above the launch position.
		abilityInfo.show(infoTooltip, launchPosition + (Vector3.up * 0.3f));
	}

	public void showEquipmentInfo(DatabaseManager.ItemType itemType, Vector3 launchPosition)
	{
		isAbilityInfoShowing = true;
		var setting = dbManager.peopleEquipmentSettings[itemType];
		var infoTooltip = dbManager.getItemName((int)itemType) + "<p><p><p>";
		infoTooltip += dbManager.localeString("equipments", setting.classID.ToString(), "des");
		// Only positive stats get a line: with hp 0, dps 5, prod 0 and luck 2, the tooltip gets
		// the dps and luck lines, in that order.
		if(setting.hp > 0)
		{
			infoTooltip += "<p>";
			infoTooltip += string.Format(dbManager.localeString("equipments", "hp"), setting.hp);
		}
		if(setting.dps > 0)
		{
			infoTooltip += "<p>";
			infoTooltip += string.Format(dbManager.localeString("equipments", "dps"), setting.dps);
		}
		if(setting.prod > 0)
		{
			infoTooltip += "<p>";
			infoTooltip += string.Format(dbManager.localeString("equipments", "prod"), setting.prod);
		}
		if(setting.luck > 0)
		{
			infoTooltip += "<p>";
			infoTooltip += string.Format(dbManager.localeString("equipments", "luck"), setting.luck);
		}
		abilityInfo.show(infoTooltip, launchPosition + (Vector3.up * 0.3f));
	}

	public void showElementInfo(int produceId, Element element, Vector3 launchPosition)
	{
		isAbilityInfoShowing = true;
		// These are all equipment entries for this produce slot; an empty list leaves only the
		// element and availability text.
		var setting = dbManager.produceEquipmentSettings.FindAll(x => x.produceId == produceId);
		var infoTooltip = string.Empty;
		string color = dbManager.localeString("dialogs", "element", element.ToString());
		infoTooltip += string.Format(dbManager.localeString("dialogs", "produceElement", "des"), color);
		infoTooltip += "<p>";
		infoTooltip += dbManager.localeString("dialogs", "equipmentAvailable", "des");
		Dictionary<int, PeopleEquipmentSetting.Parts> produceEquips = new Dictionary<int, PeopleEquipmentSetting.Parts>();
		// One entry is kept per equipment level; when two items share a level, the part of the
		// first one seen is kept.
		foreach(var item in setting)
		{
			var setting2 = dbManager.peopleEquipmentSettings[(DatabaseManager.ItemType)item.itemId];
			if(!produceEquips.ContainsKey(setting2.level))
			{
				produceEquips.Add(setting2.level, setting2.part);
			}
		}
		foreach(var parts in produceEquips)
		{
			var level = string.Empty;
			// Each entry is the level's color tag, the level title and the part name, closed by
			// </color> and wrapped in the localized quotation format.
			level += dbManager.getEquipmentLvColor(parts.Key);
			level += dbManager.localeString("equipments", "lv" + parts.Key, "title");
			level += dbManager.localeString("equipments", "part", parts.Value.ToString()) + "</color>";
			infoTooltip += string.Format(dbManager.localeString("dialogs", "symbol", "quotation"), level);
		}
		infoTooltip += "<p>";
		// The element bonus note is appended only when an element is set.
		if(element != Element.none)
		{
			infoTooltip += dbManager.localeString("dialogs", "produceElementUp", "des");
		}
		// Element info uses the produceInfo tooltip, placed 0.05 below the launch position.
		produceInfo.show(infoTooltip, launchPosition + (Vector3.up * -0.05f));
	}

	public void onPressUnlockBtn()
	{
		houseDialogs.unlockPeopleSlot.turnOn();
	}

	public void hideAbilityInfo()
	{
		isAbilityInfoShowing = false;
		abilityInfo.hide();
		produceInfo.hide();
	}

	public void startDraggingLabor(LaborInfoDisplay laborDisplay)
	{
		this.laborDisplay = laborDisplay;
		draggingVillager.gameObject.SetActive(true);
		draggingVillager.initialize(laborDisplay.getPeople(), dbManager.tribeInfo.country, true);
		// While dragged, the villager plays hang_02 in a loop on animation track 0.
		draggingVillager.sAnim.state.SetAnimation(0, "hang_02", true);
		isDragging = true;
		// Every slot stays in preview mode until stopDragging returns it to idle.
		foreach(var display in slotDisplays)
		{
			display.switchToPreview();
		}
	}

	IEnumerator stopDragging()
	{
		isDragging = false;
		draggingVillager.gameObject.SetActive(false);
		// The person comes from the villager initialized in startDraggingLabor.
		var people = draggingVillager.data;
		int currentSlot = getMouseSlotPos();
		bool isSuccess = false;
		var resourceType = ResourceType.None;
		if(currentSlot < slotDisplays.Length)
		{
			slotDisplays[currentSlot].dragGlow.hide();
			// The cost is read from the target slot; soulgemCost is its soul gem equivalent, used
			// when coins fall short.
			int cost = slotDisplays[currentSlot].produceCost;
			int soulgemCost = dbManager.getSoulgemCost(cost);
			int minStaminaCost = slotDisplays[currentSlot].minStaminaCost;
			// ok stays -1 unless a dialog reports a choice, and only 1 counts as yes.
			int ok = -1;
			// Checks run in order: stamina below the slot minimum fails with a notice, then coins
			// are tried, then soul gems. Stamina itself is not deducted here.
			if(people.stamina < minStaminaCost)
			{
				yield return StartCoroutine(SystemDialog.confirmDialog(dbManager.localeString("dialogs", "stamina", "notEnough")));
			}
			else if(dbManager.tribeInfo.coin < cost)
			{
				// With neither enough coins nor enough soul gems, the player may open the shop,
				// but production does not start either way.
				if(dbManager.tribeInfo.soulGem < soulgemCost)
				{
					yield return StartCoroutine(SystemDialog.yesNoDialog(string.Format(dbManager.localeString("dialogs", "notEnoughCoinNorSoulgem"), soulgemCost, dbManager.tribeInfo.soulGem), (x) => ok = x));
					if(ok == 1)
					{
						houseDialogs.gotoShop.turnOn();
					}
				}
				else
				{
					yield return StartCoroutine(SystemDialog.confirmSpendSoulgemDialog(dbManager.localeString("dialogs", "produceResource", "notEnoughCoin"), soulgemCost, (x) => ok = x));
					if(ok == 1)
					{
						isSuccess = true;
						resourceType = ResourceType.SoulGem;
						// Soul gems are deducted locally before the store update and production
						// requests start.
						dbManager.tribeInfo.soulGem -= soulgemCost;
						StartCoroutine(dbManager.shop.updateStoreEventWithUI(false, soulgemCost));
					}
				}
			}
			else
			{
				// The coin path needs no confirmation.
				resourceType = ResourceType.Coin;
				dbManager.tribeInfo.coin -= cost;
				isSuccess = true;
			}
		}
		// isSuccess is true only when a slot was found and payment was taken.
		if(isSuccess)
		{
			var produceId = int.Parse(houseType.ToString() + (currentSlot+1).ToString());
			var data = new ProduceData(produceId, people.id, DatabaseManager.now);
			// The production request is started with the payment kind as an int and is not
			// awaited; the local entry and the slot display are updated right away.
			StartCoroutine(dbManager.startProduceResource(produceId, people.id, (int)resourceType));
			// Dictionary.Add throws if produceId is already in the list.
			dbManager.tribeInfo.produceDataList.Add(produceId, data);
			slotDisplays[currentSlot].setData(produceId, data, people, multiplesSetting);
			SFXspeaker.play(this.gameObject, "villager_produce", 0.5f);
			// The filled slot was set above; every other slot returns to idle with true, while the
			// failure path below calls switchToIdle without an argument.
			for(int i=0;i<slotDisplays.Length;i++)
			{
				if(i != currentSlot)
				{
					slotDisplays[i].switchToIdle(true);
				}
			}
			updateInfo();
		}
		else
		{
			// On failure, including a drop outside any slot, the labor row and all slots are
			// reset.
			laborDisplay.updateInfo();
			foreach(var display in slotDisplays)
			{
				display.switchToIdle();
			}
		}
	}

	private void showMeatInfo(GameObject go)
	{
		// The label shows current amount over maximum.
		meatMaximun.setText(dbManager.tribeInfo.meat + "/" + dbManager.getResourceMaximun(DatabaseManager.ItemType.meat));
		infoBubbleControl(meatInfo);
	}

	private void showGrassInfo(GameObject go)
	{
		grassMaximun.setText(dbManager.tribeInfo.grass + "/" + dbManager.getResourceMaximun(DatabaseManager.ItemType.grass));
		infoBubbleControl(grassInfo);
	}

	private void showFishInfo(GameObject go)
	{
		fishMaximun.setText(dbManager.tribeInfo.fish + "/" + dbManager.getResourceMaximun(DatabaseManager.ItemType.fish));
		infoBubbleControl(fishInfo);
	}

	private void showShellInfo(GameObject go)
	{
		shellMaximun.setText(dbManager.tribeInfo.shell + "/" + dbManager.getResourceMaximun(DatabaseManager.ItemType.shell));
		infoBubbleControl(shellInfo);
	}

	private void showWoodInfo(GameObject go)
	{
		woodMaximun.setText(dbManager.tribeInfo.wood + "/" + dbManager.getResourceMaximun(DatabaseManager.ItemType.wood));
		infoBubbleControl(woodInfo);
	}

	private void showStoneInfo(GameObject go)
	{
		stoneMaximun.setText(dbManager.tribeInfo.stone + "/" + dbManager.getResourceMaximun(DatabaseManager.ItemType.stone));
		infoBubbleControl(stoneInfo);
	}

	private void showHoneyCanInfo(GameObject go)
	{
		// Both sides are counted in cans: honey 250, maximum 1000 and can cost 100 give "2/10".
		honeyMaximun.setText((dbManager.tribeInfo.honey / dbManager.peopleFullStaminaHoneyCost) + "/" + (dbManager.getResourceMaximun(DatabaseManager.ItemType.honey) / dbManager.peopleFullStaminaHoneyCost));
		infoBubbleControl(honeyCanInfo);
	}

	private void showHoneyInfo(GameObject go)
	{
		// The loose-honey bubble has no count label to update.
		infoBubbleControl(honeyInfo);
	}

	private void infoBubbleControl(UIIcon infoBubble)
	{
		// Toggles the bubble: a hidden one opens and becomes curInfoBubble, and an open one closes
		// while curInfoBubble keeps pointing to it.
		if(infoBubble.isHiding())
		{
			curInfoBubble = infoBubble;
			infoBubble.show();
		}
		else
		{
			infoBubble.hide();
		}
	}

	public bool isBonusHour()
	{
		// True while the bonus countdown state is active.
		return bonusHourFSM.currentState.ID == FSMStateID.Processing;
	}

	public override void show()
	{
		base.show();
		updateInfo();
		scrollAdder.show();
		// The expand button appears only when the labor list has people.
		if(scrollAdder.hasPeople())
		{
			scrollAdder.expandBtn.show();
		}
	}

	public override void hide()
	{
		// Also runs at the end of initialize, before any house is set; curInfoBubble is
		// null-checked because no bubble has been opened then.
		shellInfoBtn.hide();
		normalTitleGroup.hide();
		bonusTitleGroup.hide();
		bonusTimeLabel.hide();
		bonusIcon.gameObject.SetActive(false);
		draggingVillager.gameObject.SetActive(false);
		scrollAdder.expandBtn.hide();
		foodResources.hide();
		materialResources.hide();
		honeyResources.hide();
		scrollAdder.hideSwitchBtn();
		if(curInfoBubble != null)
		{
			curInfoBubble.hide();
		}
		// The floating texts of all counters are destroyed on close.
		meatNumberAdder.destroyFloatText();
		grassNumberAdder.destroyFloatText();
		fishNumberAdder.destroyFloatText();
		shellNumberAdder.destroyFloatText();
		woodNumberAdder.destroyFloatText();
		stoneNumberAdder.destroyFloatText();
		honeyCanNumberAdder.destroyFloatText();
		honeyNumberAdder.destroyFloatText();
		hideAbilityInfo();
		// base.hide runs before the labor list is hidden.
		base.hide();
		scrollAdder.hide();
	}
}
