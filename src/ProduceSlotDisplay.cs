/*
 * Runs one production slot on the produce edit page through a state machine with idle, preview,
 * processing, collecting, confirm and locked states, whose enter and exit callbacks show and hide
 * its panels. setData loads the slot's ProduceSetting, its running ProduceData and the assigned
 * villager, and updateInfo picks the starting state from that data and the current time. Dragging
 * a villager over the slot enters preview, a finished timer moves processing to collecting, and
 * tapping the collect collider requests the harvest from DatabaseManager before confirm plays the
 * harvest and stamina animation. Fields such as staminaCost, harvestItem, produceEquipment and
 * latestStamina carry the request's results into the animation and exit callbacks, and hide
 * credits any harvest not yet added.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CoroutineUtility;

public class ProduceSlotDisplay : UIIcon
{
	private DatabaseManager dbManager;
	private ProduceEditPage editPage;
	/// <summary>
	/// Filled by the harvest request; updateStatusResources zeroes its amount after crediting it,
	/// so a later call from skip or hide adds nothing twice.
	/// </summary>
	private ItemInfoObject harvestItem = new ItemInfoObject();
	/// <summary>
	/// Replaced by the harvest request; null means no equipment dropped this time, which selects
	/// the shorter confirm animation.
	/// </summary>
	private ItemInfoObject produceEquipment = new ItemInfoObject();

	public TextMeshEx nameLabel;
	public UIIcon dragGlow;
	public UIIcon element;
	public UIButton produceInfo;
	public Transform clippingPointA;
	public Transform clippingPointB;

	public UIIcon elementBg;
	public UIIcon areaElement;

	public UIIcon costPanel;
	public TextMeshEx costTitle;
	public UIIcon harvestPanel;
	public UIIcon harvestIcon;
	public UILabel harvestResult;

	/// <summary>
	/// Switched to grayMaterial in grayScale and back to defaultMaterial in unGrayScale.
	/// </summary>
	public UIIcon[] grayIcons;
	SpriteRenderer bg;

    public StaminaDisplay staminaDisplay;

	#region costPanel
	[Header("Cost Panel")]
	public UIIcon idlePanel;
	public UILabel stamina;
	public UILabel productionTime;
	public UILabel productionCost;
	public TextMeshEx dropHint;
	public TextMeshEx productionRate;
	#endregion

	#region harvestPanel
	[Header("Harvest Panel")]
	public UILabel harvestStamina;
	public UIIcon harvestCostPanel;
	#endregion

	#region preview
	[Header("Preview Panel")]
	public TextMeshEx notEnoughStaminaHint;
	#endregion

	#region processingPanel
	[Header("Processing Panel")]
	public UIIcon processingPanel;
	public GameObject particle;
	public TextMeshEx timeLabel;
	public HealthBar timeBar;
	public UIButton speedUpBtn;
	public UILabel speedUpCostLabel;
	#endregion

	#region collectingPanel
	[Header("Collecting Panel")]
	public UIIcon collectingPanel;
	/// <summary>
	/// Stamina charged for the current harvest; harvestAnim subtracts it for display and
	/// onConfirmingExit takes it from the villager.
	/// </summary>
	private int staminaCost;
	public UIEventListener collectCollider;
	public SpriteRenderer curHarvestBg;
	/// <summary>
	/// Set once the harvest sound has played so a skip does not play it a second time; reset on
	/// each confirm entry.
	/// </summary>
	Trigger isSFXPlaying = new Trigger();
	#endregion
	public GameObject bees;
	public GameObject firepit;
	public UIIcon fireWood;
	Animator fireAnimator;

	#region confirmPanel
	[Header("Confirm Panel")]
	public UIIcon confirmPanel;
	public UIIcon confirmCollider;
	public UIIcon exclamationIcon;
	public UIIcon skipCollider;
	public UIIcon chest;
	/// <summary>
	/// Captured in initialize so onConfirmingExit can undo the chest and equipment jump and scale
	/// tweens.
	/// </summary>
	private Vector3 chestPos;
	private Vector3 chestSize;
	public SpriteRenderer chestIcon;
	public UIIcon equipment;
	private Vector3 equipmentPos;
	private Vector3 equipmentSize;
	public UIIcon equipmentIcon;
	public UIIcon equipmentFrame;
	public UIIcon glow;
	public Transform landingPoint;
	/// <summary>
	/// Turned on by the skip collider; harvestAnim polls it every frame and ends its coroutine when
	/// it is set.
	/// </summary>
	Trigger skipHarvestAction = new Trigger();
	public TextMeshEx tapHint;
	#endregion

	#region congLockedPanel
	[Header("Locked Panel")]
	public UIIcon lockedPanel;
	public UILabel lockHint;
	#endregion

	#region avatar
	[Header("Avatar")]
	private UIWorker workingLabor;
	public Transform villagerAnchor;
	/// <summary>
	/// Length of the current walk or work loop and time spent in it; Update calls
	/// randomWorkingAnimation once timer exceeds duration.
	/// </summary>
	private float duration;
	private float timer;
	/// <summary>
	/// Base loop lengths in seconds; randomSeed is the upper bound of the random extra added to
	/// each, so a work loop lasts 10 to 13 seconds and a walk 2 to 5.
	/// </summary>
	private float workTime = 10f;
	private float walkTime = 2f;
	private float randomSeed = 3f;
	/// <summary>
	/// Width of the random walk band, set to width/6 in initialize.
	/// </summary>
	private float moveArea;
	#endregion

	#region resources
	[Header("Resources")]
	public Material grayMaterial;
	public Material defaultMaterial;
	public Sprite elementNone;
	public Sprite elementFire;
	public Sprite elementWood;
	public Sprite elementWater;
	public Sprite elementFireOfArea;
	public Sprite elementWoodOfArea;
	public Sprite elementWaterOfArea;
	public Sprite chestClose;
	public Sprite chestOpen;
	private SpriteSheet harvestBgs;
	#endregion

	FSMSystem produceFSM;
	ProduceSetting setting;
	ProduceData data;
	People people;

	/// <summary>
	/// Stamina the next stamina animation starts from; taken from people in setData and lowered to
	/// the remaining value by each harvestAnim, so consecutive harvests chain.
	/// </summary>
	int latestStamina;
	/// <summary>
	/// Copy of the harvested amount, kept because updateStatusResources zeroes harvestItem.amount;
	/// skipHarvestAnim shows it as the final result.
	/// </summary>
	int harvestAmount;

	Color coinColor = new Color(0.9882353f, 0.9607843f, 0.000f, 1.000f);
	Color harvestResultCommonColor = new Color(0.73333335f, 0.9882353f, 0.09019608f, 1.000f);
	ProductionMultiplesSetting multipleSetting;
	/// <summary>
	/// startProduceTime plus produceTime, in the unit of DatabaseManager.now; 0 while nothing is
	/// being produced.
	/// </summary>
	long produceEndTime;
	int produceId;
	Color bonusHourColor;

	/// <summary>
	/// Last scaled size and world position, used by updateClippingArea to detect when the clip
	/// rectangle must be rebuilt.
	/// </summary>
	private float _scaledWidth;
	public float scaledWidth
	{
		get {return _scaledWidth;}
	}

	private float _scaledHeight;
	public float scaledHeight
	{
		get {return _scaledHeight;}
	}

	private float _x;
	private float _y;

	/// <summary>
	/// Must run once before show or setData: it builds the state machine that hide, Update and
	/// updateInfo use, caches the chest and equipment start transforms for the confirm reset, and
	/// ends by hiding the slot.
	/// </summary>
	public void initialize(ProduceEditPage editPage, SpriteSheet harvestBgs)
	{
		dbManager = DatabaseManager.getRuntime();
		bg = GetComponent<SpriteRenderer>();

		this.editPage = editPage;
		this.harvestBgs = harvestBgs;
		fireAnimator = firepit.GetComponent<Animator>();
		fireAnimator.SetBool("up", true);

		bonusHourColor = editPage.bonusHourColor;

		speedUpCostLabel.color = dbManager.getCurrencyColor(DatabaseManager.ItemType.soulGem);

		chestPos = chest.transform.localPosition;
		chestSize = chest.transform.localScale;
		equipmentPos = equipment.transform.localPosition;
		equipmentSize = equipment.transform.localScale;
		chestIcon.sprite = chestClose;

		timeBar.initialize(1f);
        staminaDisplay.initialize();

		moveArea = width/6f;

		stamina.color = dbManager.getStaminaColor();
		productionCost.color = coinColor;
		dropHint.setText(dbManager.localeString("dialogs", "produceResource", "dropHint"));
		tapHint.setText(dbManager.localeString("dialogs", "confirm"));
		costTitle.setText(dbManager.localeString("dialogs", "produceResource", "costTitle"));
		notEnoughStaminaHint.setText(dbManager.localeString("dialogs", "stamina", "notEnough"));
		// createFSM has to come before the hide call below, since hide calls produceFSM.leave.
		createFSM();

		//register ui event
		UIEventListener l = speedUpBtn.GetComponent<UIEventListener>();
        l.OnTapDelegateList += onSpeedUpBtnPressed;
        l.OnPressEndDelegateList += onSpeedUpBtnPressed;

        l = collectCollider;
        l.OnTapDelegateList += onCollectBtnPressed;
        l.OnPressEndDelegateList += onCollectBtnPressed;

        l = confirmCollider.GetComponent<UIEventListener>();
        l.OnTapDelegateList += onConfirmBtnPressed;
        l.OnPressEndDelegateList += onConfirmBtnPressed;

        l = skipCollider.GetComponent<UIEventListener>();
        l.OnTapDelegateList += skipHarvestAnim;
        l.OnPressEndDelegateList += skipHarvestAnim;

        l = equipment.GetComponent<UIEventListener>();
        // The equipment and area-info buttons open their info on touch start and swallow the tap
        // and press-end events.
        l.OnTouchStartDelegateList += onShowEquipmentInfo;
        l.OnTapDelegateList += UIEventListener.blockTapEvent;//do nothing
        l.OnPressEndDelegateList += UIEventListener.blockPressEndEvent;

        l = produceInfo.GetComponent<UIEventListener>();
        l.OnTouchStartDelegateList += onShowElementInfo;
        l.OnTapDelegateList += UIEventListener.blockTapEvent;//do nothing
        l.OnPressEndDelegateList += UIEventListener.blockPressEndEvent;

		hide();
	}

	void Update()
	{
		// Nothing runs while hidden or before initialize has built the state machine.
		if(isHiding() || produceFSM == null)
		{
			return;
		}

		produceFSM.update();

		if (workingLabor != null)
		{
			if(produceFSM.currentState.ID == FSMStateID.Processing)
			{
				// The walk/work alternation only advances while processing; in collecting the
				// villager follows the randomMove action loop instead.
				timer += Time.deltaTime;
				if (timer > duration)
				{
					randomWorkingAnimation();
				}
			}

			// Called every frame while a villager exists, but the clip rectangle is only rebuilt
			// when size or position changed.
			updateClippingArea();
		}
	}
	/// <summary>
	/// Transitions listed here serve performTransition; switchState calls elsewhere jump directly,
	/// such as collecting to confirm or confirm back to idle. Confirm accepts DropVillagerDone so
	/// dropping a villager on a slot still showing its result returns it to idle.
	/// </summary>
	private void createFSM()
	{
		produceFSM = new FSMSystem();
		UIDisplayState idle = new UIDisplayState(FSMStateID.Idle, onIdle);
		idle.addTransition(UITransition.DragVillager, FSMStateID.Preview);
		produceFSM.addState(idle);

		UIDisplayState preview = new UIDisplayState(FSMStateID.Preview, onPreview, onPreviewExit);
		preview.addTransition(UITransition.DropVillagerDone, FSMStateID.Processing);
		preview.addTransition(UITransition.DropVillagerFail, FSMStateID.Idle);
		produceFSM.addState(preview);

		UIDisplayState processing = new UIDisplayState(FSMStateID.Processing, onProcessing, onProcessingExit, onExcuteProcessing);
		// checkIfProduceEnding is registered as the processing state's transition check; it
		// switches to collecting once produceEndTime has passed.
		processing.setTransition(checkIfProduceEnding);
		processing.addTransition(UITransition.WorkDone, FSMStateID.Collecting);
		produceFSM.addState(processing);

		UIDisplayState collecting = new UIDisplayState(FSMStateID.Collecting, onCollecting, onCollectingExit);
		collecting.addTransition(UITransition.CollectingDone, FSMStateID.Confirm);
		produceFSM.addState(collecting);

		UIDisplayState confirming = new UIDisplayState(FSMStateID.Confirm, onConfirming, onConfirmingExit);
		confirming.addTransition(UITransition.ClearWorkArea, FSMStateID.Idle);
		confirming.addTransition(UITransition.DropVillagerDone, FSMStateID.Idle);
		produceFSM.addState(confirming);

		UIDisplayState locked = new UIDisplayState(FSMStateID.Locked, onLocked, onLockedExit);
		locked.addTransition(UITransition.Unlock, FSMStateID.Idle);
		produceFSM.addState(locked);
	}

	/// <summary>
	/// Range(0,2) on ints excludes 2, so rand is 0 (walk) or 1 (work) with equal odds. The
	/// animation is restarted only when it differs, so repeating a choice does not reset its loop.
	/// Example: rand 1 and randSeed 1.4 give an 11.4 second work loop.
	/// </summary>
	private void randomWorkingAnimation()
	{
		int rand = UnityEngine.Random.Range(0,2);
		float randSeed = UnityEngine.Random.Range(0, randomSeed);
		switch (rand)
		{
			case 0:
				if (workingLabor.villager.sAnim.AnimationName != "walk")
				{
					workingLabor.villager.sAnim.state.SetAnimation(0, "walk", true);
				}
				duration = walkTime + randSeed;
				break;
			case 1:
				if (workingLabor.villager.sAnim.AnimationName != "work_ui")
				{
					workingLabor.villager.sAnim.state.SetAnimation(0, "work_ui", true);
				}
				duration = workTime + randSeed;
				break;
		}

		// Resetting timer is what lets Update schedule the next pick.
		timer = 0f;
	}

	/// <summary>
	/// Moves the villager to a random x on the other side of the slot centre, then calls itself
	/// again after a pause, looping until the villager's actions are stopped in onCollectingExit,
	/// onConfirmingExit or hide. The exclamation icon follows the same x.
	/// </summary>
	private void randomMove()
	{
		workingLabor.villager.sAnim.state.SetAnimation(0, "back_walk", true);

		Vector3 scale = workingLabor.transform.localScale;
		float currentXPos = workingLabor.transform.localPosition.x;
		float randXPos = 0f;

		//rigth next to clipping area
		if (Mathf.Abs(currentXPos) < 1e-06f)
		{
			randXPos = UnityEngine.Random.Range(-moveArea, moveArea);
			//go to left
			if(randXPos < 0f)
			{
				randXPos += -(moveArea/2f);
			}
			//go to right
			else
			{
				randXPos += moveArea/2f;
			}
		}
		else if (currentXPos > 0f)
		{
			//go to left
			randXPos = UnityEngine.Random.Range(0f, -moveArea);
			// From the right side the target lands between -moveArea/2 and -1.5*moveArea; the left
			// branch mirrors this.
			randXPos += -(moveArea/2f);
		}
		else
		{
			//go to right
			randXPos = UnityEngine.Random.Range(0f, moveArea);
			randXPos += moveArea/2f;
		}

		// Flips the sprite by the sign of the move while keeping the scale's magnitude; zero
		// distance keeps the old facing.
		float direction = randXPos - currentXPos;
		if(direction < 0f)
		{
			scale.x = -1f * Mathf.Abs(scale.x);
		}else if(direction > 0f){
			scale.x = Mathf.Abs(scale.x);
		}
		workingLabor.transform.localScale = scale;

		//flip during back anim
		float backDuration = workingLabor.villager.sAnim.skeleton.data.FindAnimation("back").duration;
		// The pause covers the three 'back' plays queued in ReachMoveLocationCallback plus 0.5 to
		// 1.5 seconds of idle.
		float moveDelay = backDuration * 3f + UnityEngine.Random.Range(0.5f, 1.5f);
		// Walk speed is one local unit per second, so 0.9 units takes 0.9 seconds.
		float moveDuration = 1f * Mathf.Abs(randXPos - currentXPos);
		CocosAction.RunAction(workingLabor.gameObject,
			CCSequence.Create(
				CCActionTween.Create(moveDuration,(double value)=>{
					float v = (float)value;
					Vector3 p = workingLabor.transform.localPosition;
					p.x = v;
					workingLabor.transform.localPosition = p;
					p = exclamationIcon.transform.localPosition;
					p.x = v;
					exclamationIcon.transform.localPosition = p;
				}, currentXPos, randXPos),
				CCCallFunc.Create(ReachMoveLocationCallback),
				CCDelayTime.Create(moveDelay),
				CCCallFunc.Create(randomMove)
			)
		);
	}

	/// <summary>
	/// Queues two more 'back' plays after the first, then loops idle until randomMove starts the
	/// next walk.
	/// </summary>
	private void ReachMoveLocationCallback()
	{
		workingLabor.villager.sAnim.state.SetAnimation(0, "back", false);
		workingLabor.villager.sAnim.state.AddAnimation(0, "back", false, -0.2f);
		workingLabor.villager.sAnim.state.AddAnimation(0, "back", false, -0.2f);
		workingLabor.villager.sAnim.state.AddAnimation(0, "idle", true, 0f);
	}

	/// <summary>
	/// Builds, but does not run, a walk to xPos; distance and facing are read when the action is
	/// built, so the villager must not move between building and running it. Unlike randomMove the
	/// facing is set to exactly ±1. With faceRight the villager turns right on arrival, which the
	/// equipment reveal uses after stopping at -0.5.
	/// </summary>
	private CCActionInterval createMoveToAction(float xPos = 0f, bool faceRight = false)
	{
		float length = xPos - workingLabor.transform.localPosition.x;
		Vector3 v = workingLabor.transform.localPosition;
		v.x = xPos;
		// Same one unit per second speed as randomMove.
		float time = 1.0f * Mathf.Abs(length);

		Vector3 newScale = workingLabor.transform.localScale;
		if (length < 0f) {
			newScale.x = -1f;
		} else {
			newScale.x = 1f;
		}

		return CCSequence.Create (
			CCCallFunc.Create (() => {
				workingLabor.transform.localScale = newScale;
				workingLabor.villager.sAnim.state.SetAnimation(0, "back_walk", true);
				// Blend times prepare the later switches between idle, victory and walking.
				workingLabor.villager.sAnim.skeletonDataAsset.GetAnimationStateData().SetMix("victory", "back_walk", 0.2f);
				workingLabor.villager.sAnim.skeletonDataAsset.GetAnimationStateData().SetMix("idle", "victory", 0.2f);
			}),
			CCMoveTo.Create (workingLabor.gameObject, time, v, CCCoordinate.Local),
			CCCallFunc.Create (() => {
				if (faceRight) {
					newScale.x = 1f;
					workingLabor.transform.localScale = newScale;
				}
				workingLabor.villager.sAnim.state.SetAnimation(0, "idle", true);
			})
		);
	}


	/// <summary>
	/// Unknown produce ids are ignored, leaving the previous setting and data in place.
	/// latestStamina is refreshed only when a villager is given, and updateInfo then picks the
	/// state. A non-null multipleSetting is needed whenever the edit page reports a bonus hour,
	/// since getCurrentMultipleRate reads its rate.
	/// </summary>
	public void setData(int produceId, ProduceData data, People people, ProductionMultiplesSetting multipleSetting = null)
	{
		if(!dbManager.produceSetting.ContainsKey(produceId))
		{
			return;
		}

		setting = dbManager.produceSetting[produceId];

		this.produceId = produceId;
		this.data = data;
		this.people = people;

		if(people != null)
		{
			this.latestStamina = people.stamina;
		}

		produceCost = setting.coinCost;

		this.multipleSetting = multipleSetting;
		updateInfo();
	}

	/// <summary>
	/// Chooses the state from data and the clock: no data gives locked when the tribe is below
	/// setting.tribalLv and idle otherwise; with data, an end time already behind now gives
	/// collecting, else processing. Example: start 1000, produceTime 60000 and now 70000 give an
	/// end of 61000, so collecting; an end equal to now stays processing, as the test is strict.
	/// </summary>
	public void updateInfo()
	{
		nameLabel.setText(dbManager.localeString("dialogs", "produceArea", produceId.ToString()));
		// The area icon uses the circular sprite variants.
		updateElement(areaElement, (Element)setting.element, true);
		if (data == null)
		{
			if(setting.tribalLv > dbManager.tribeInfo.tribalLevel)
			{
				produceFSM.switchState(FSMStateID.Locked);
			}
			else
			{
				produceFSM.switchState(FSMStateID.Idle);
			}

			produceEndTime = 0;
		}
		else
		{
			produceEndTime = data.startProduceTime + setting.produceTime;

			if (data.startProduceTime + setting.produceTime < DatabaseManager.now)
			{
				produceFSM.switchState(FSMStateID.Collecting);
			}
			else
			{
				produceFSM.switchState(FSMStateID.Processing);
			}
		}
	}

	/// <summary>
	/// Uses the same strict comparison as updateInfo, so both agree on when a run ends.
	/// </summary>
	public void checkIfProduceEnding()
	{
		if(produceEndTime < DatabaseManager.now)
		{
			produceFSM.switchState(FSMStateID.Collecting);
		}
	}


	//#####
	//Displays
	//#####

	public void onIdle()
	{
		// Colours the productivity line for bonus hours and refreshes the cost panel, which also
		// sets minStaminaCost for preview and isWorkable.
		idlePanel.show();
		costPanel.show();
		areaElement.GetComponent<SpriteRenderer>().sharedMaterial = defaultMaterial;

		if(!editPage.isBonusHour())
		{
			productionRate.color = Color.white;
		}
		else
		{
			productionRate.color = bonusHourColor;
		}
		updateCostPanelInfo();
	}

	/// <summary>
	/// 更新下方 cost panel
	/// </summary>
	void updateCostPanelInfo () {
		ProductionRateSetting lowestRateSetting = setting.productRates[0];
		ProductionRateSetting bestRateSetting = setting.productRates[setting.productRates.Count-1];

		// minStaminaCost is only refreshed here, that is, on idle and locked entry.
		minStaminaCost = lowestRateSetting.staminaCost;
		stamina.text = lowestRateSetting.staminaCost + "~" + bestRateSetting.staminaCost;
		productionCost.text = setting.coinCost.ToString();
		productionTime.text = UILabel.getTimeCostString(setting.produceTime);

		float currentMultipleRate = getCurrentMultipleRate();
		productionRate.setText(dbManager.localeString("dialogs", "productivity", "des") + "<p>" + string.Format("{0:0%}", lowestRateSetting.rate * currentMultipleRate) + "~" + string.Format("{0:0%}", bestRateSetting.rate * currentMultipleRate));
	}

	/// <summary>
	/// Reads the villager the edit page is dragging: too little stamina for the cheapest rate grays
	/// the slot and shows a hint, otherwise that villager's expected yield range replaces the
	/// productivity line.
	/// </summary>
	public void onPreview()
	{
		People p = editPage.draggingVillager.data;
		if (p.stamina < minStaminaCost)
		{
			notEnoughStaminaHint.GetComponent<UILabel>().show();
			dropHint.GetComponent<UILabel>().hide();
			grayScale();
		}else{
			harvestPanel.show();
			harvestIcon.spriteRenderer.sprite = dbManager.getProduceIcon(p.profession);
			harvestResult.text = getProductionRange(p);
			if(!editPage.isBonusHour())
			{
				harvestResult.color = harvestResultCommonColor;
			}
			else
			{
				harvestResult.color = bonusHourColor;
			}
			productionRate.GetComponent<UILabel>().hide();
		}
	}
	/// <summary>
	/// Repeats the stamina test so only a preview that grayed the slot ungrays it; this relies on
	/// draggingVillager still holding the same villager when preview exits.
	/// </summary>
	public void onPreviewExit()
	{
		harvestPanel.hide();
		idlePanel.hide();
		costPanel.hide();
		People p = editPage.draggingVillager.data;
		if (p.stamina < minStaminaCost)
		{
			notEnoughStaminaHint.GetComponent<UILabel>().hide();
			dropHint.GetComponent<UILabel>().show();
			unGrayScale();
		}
	}
	//#####
	//State transitions
	//#####
	public void switchToPreview()
	{
		produceFSM.performTransition(UITransition.DragVillager);
	}

	/// <summary>
	/// Only confirm with a successful drop uses DropVillagerDone to reach idle; every other call
	/// sends DropVillagerFail, which only preview defines.
	/// </summary>
	public void switchToIdle(bool isDropSuccess = false)
	{
		if (isConfirming() && isDropSuccess)
		{
			produceFSM.performTransition(UITransition.DropVillagerDone);
			return;
		}

		produceFSM.performTransition(UITransition.DropVillagerFail);
	}

	/// <summary>
	/// Refreshes the timer text first, then shows the worker. The villager's element icon keeps
	/// full colour only when it matches the area element and is grayed otherwise.
	/// </summary>
	public void onProcessing()
	{
		onExcuteProcessing();

		processingPanel.show();
		harvestPanel.show();
		timeBar.show();
		element.show();
		elementBg.show();
		showWorkingLabor();
		// Short blends smooth the walk/work switches made by randomWorkingAnimation.
		workingLabor.villager.sAnim.skeletonDataAsset.GetAnimationStateData().SetMix("walk", "work_ui", 0.2f);
		workingLabor.villager.sAnim.skeletonDataAsset.GetAnimationStateData().SetMix("work_ui", "walk", 0.2f);
		updateElement(element, people.element);
		areaElement.GetComponent<SpriteRenderer>().sharedMaterial = defaultMaterial;

		if((int)people.element == setting.element)
		{
			element.GetComponent<SpriteRenderer>().sharedMaterial = defaultMaterial;
			showParticle();

		}
		else
		{
			element.GetComponent<SpriteRenderer>().sharedMaterial = grayMaterial;
			hideParticle();
		}
		randomWorkingAnimation();
		harvestIcon.spriteRenderer.sprite = dbManager.getProduceIcon(people.profession);
		harvestResult.text = getProductionRange(people);
		if(!editPage.isBonusHour())
		{
			harvestResult.color = harvestResultCommonColor;
		}
		else
		{
			harvestResult.color = bonusHourColor;
		}
	}

	/// <summary>
	/// Turns the remaining time into a TimeSpan by multiplying by 10000 ticks, so now and
	/// produceEndTime are treated as milliseconds. Hours include whole days: 90,000,000 ms left is
	/// 1 day 1 hour and prints 25:00:00. The speed-up price written here is later parsed back by
	/// speedUpProduce.
	/// </summary>
	public void onExcuteProcessing()
	{
		TimeSpan timeSpan = new TimeSpan((produceEndTime-DatabaseManager.now)*10000L);

		timeLabel.setText((timeSpan.Hours+timeSpan.Days*24).ToString("0")+":"+timeSpan.Minutes.ToString("00")+":"+timeSpan.Seconds.ToString("00"));
		// Bar fill is the elapsed fraction: 900,000 ms left of a 3,600,000 ms run gives 1 - 0.25 =
		// 0.75.
		timeBar.setHPimmed(1f-(float)(timeSpan.TotalMilliseconds/setting.produceTime));

		speedUpCostLabel.text = string.Format("{0}", DatabaseManager.speedUpSoulGemRate(timeSpan));
	}

	public void onProcessingExit()
	{
		element.hide();
		elementBg.hide();
		processingPanel.hide();
		harvestPanel.hide();
		timeBar.hide();
		hideParticle();
	}

	/// <summary>
	/// Creates the villager only once per run, parented to villagerAnchor, and forces a clip update
	/// so the new sprite is cut at once; onConfirmingExit and hide destroy it.
	/// </summary>
	private void showWorkingLabor()
	{
		if (workingLabor == null)
		{
			workingLabor = UIWorker.create(people, dbManager.tribeInfo.country);
			workingLabor.transform.position = villagerAnchor.transform.position;
			workingLabor.transform.parent = villagerAnchor.transform;
			updateClippingArea(true);
		}
		workingLabor.show();
	}

	/// <summary>
	/// Enables the collect collider, which onCollectBtnPressed disables again so a second tap
	/// cannot start another harvest. The villager switches from the work loop to the randomMove
	/// walk loop, and bees or a firepit appear for beekeepers and hunters.
	/// </summary>
	public void onCollecting()
	{
		collectCollider.GetComponent<BoxCollider2D>().enabled = true;
		collectingPanel.show();
		showWorkingLabor();
		// Zero blends make the cut from the processing animations immediate; the back and idle
		// blends serve randomMove.
		workingLabor.villager.sAnim.skeletonDataAsset.GetAnimationStateData().SetMix("work_ui", "walk", 0f);
		workingLabor.villager.sAnim.skeletonDataAsset.GetAnimationStateData().SetMix("walk", "work_ui", 0f);
		workingLabor.villager.sAnim.skeletonDataAsset.GetAnimationStateData().SetMix("back", "idle", 0.2f);
		workingLabor.villager.sAnim.skeletonDataAsset.GetAnimationStateData().SetMix("idle", "back", 0.2f);
		workingLabor.villager.sAnim.skeletonDataAsset.GetAnimationStateData().SetMix("back_walk", "idle", 0.2f);
		workingLabor.villager.sAnim.skeletonDataAsset.GetAnimationStateData().SetMix("idle", "back_walk", 0.2f);
		workingLabor.villager.sAnim.skeletonDataAsset.GetAnimationStateData().SetMix("back", "back", 0.1f);
		randomMove();
		areaElement.GetComponent<SpriteRenderer>().sharedMaterial = defaultMaterial;
		harvestIcon.spriteRenderer.sprite = dbManager.getProduceIcon(people.profession);
		harvestResult.text = getProductionRange(people);
		curHarvestBg.enabled = true;
		curHarvestBg.sprite = harvestBgs.get(people.profession.ToString());
		if(people.profession == People.Profession.beekeeper)
		{
			bees.SetActive(true);
		}
		else if(people.profession == People.Profession.hunter)
		{
			firepit.SetActive(true);
		}

		harvestPanel.show();
		harvestCostPanel.show();

		// Same first-and-last rate range as the cost panel.
		ProductionRateSetting lowestRateSetting = setting.productRates[0];
		ProductionRateSetting bestRateSetting = setting.productRates[setting.productRates.Count-1];
		harvestStamina.text = lowestRateSetting.staminaCost + "~" + bestRateSetting.staminaCost;
		if(!editPage.isBonusHour())
		{
			harvestResult.color = harvestResultCommonColor;
		}
		else
		{
			harvestResult.color = bonusHourColor;
		}
	}

	/// <summary>
	/// Stopping the villager's actions ends the randomMove loop before confirm moves it.
	/// </summary>
	public void onCollectingExit()
	{
		collectingPanel.hide();
		harvestPanel.hide();
		harvestCostPanel.hide();
		costPanel.hide();
		curHarvestBg.enabled = false;
		if(people.profession == People.Profession.beekeeper)
		{
			bees.SetActive(false);
		}
		else if(people.profession == People.Profession.hunter)
		{
			firepit.SetActive(false);
		}
		if (workingLabor != null)
		{
			CocosAction.StopAllActions(workingLabor.gameObject);
		}
	}

	/// <summary>
	/// Clears both triggers from any earlier harvest, walks the villager back to x 0 with an action
	/// run on this slot's own object, so skipHarvestAnim's StopAllActions also halts it, and starts
	/// the harvest animation from latestStamina.
	/// </summary>
	public void onConfirming()
	{
		isSFXPlaying.reset();
		skipHarvestAction.reset();

		CocosAction.RunAction(gameObject, createMoveToAction());

		confirmPanel.show();
		harvestPanel.show();
		harvestIcon.spriteRenderer.sprite = dbManager.getProduceIcon(people.profession);

		StartCoroutine(harvestAnim(latestStamina));
	}

	/// <summary>
	/// Restores the chest and equipment transforms cached in initialize, charges staminaCost to the
	/// villager, asks the edit page's scroll list to show this villager as idle, and destroys the
	/// worker so the next run creates a fresh one.
	/// </summary>
	public void onConfirmingExit()
	{
		chest.hide();
		chest.transform.localPosition = chestPos;
		chest.transform.localScale = chestSize;
		chestIcon.sprite = chestClose;

		equipment.hide();
		equipment.transform.localPosition = equipmentPos;
		equipment.transform.localScale = equipmentSize;
		confirmPanel.hide();
		harvestPanel.hide();

        staminaDisplay.hide();
		element.hide();
		elementBg.hide();
		skipCollider.hide();
		confirmCollider.hide();

		people.consumeStamina(staminaCost);
		editPage.scrollAdder.switchDisplayToIdle(people.id);

		if(workingLabor != null)
		{
			CocosAction.StopAllActions(workingLabor.gameObject);
			Destroy(workingLabor.gameObject);
			workingLabor = null;
		}
	}

	/// <summary>
	/// Stage one counts the harvest up, credits it through updateStatusResources and drains the
	/// stamina display; it is run as a coroutine action and polled each frame until its completion
	/// trigger fires or a skip is requested, and a skip ends this coroutine, leaving the final
	/// state to skipHarvestAnim. Stage two, only when equipment dropped, walks the villager to -0.5
	/// and bursts the chest open.
	/// </summary>
	IEnumerator harvestAnim(int curStamina)
	{
		Trigger actionCompleted = new Trigger();
		int restStamina = curStamina-staminaCost;
		// Stored before animating so a skip and the next harvest both see the post-cost value.
		latestStamina = restStamina;
		// Drain time is 0.1 s per point of remaining stamina: 30 stamina with a cost of 10 drains
		// 30 to 20 over 2 seconds, and the target number is set after 1 second.
		float time = 0.1f*Mathf.Abs(restStamina);
		staminaDisplay.stamina.init(curStamina);

		harvestResult.text = "+0";

		CCActionInterval harvestAction = CCSequence.Create(
			CCDelayTime.Create(0.5f),
			CCActionTween.Create(0.3f,(double value)=>{
				// Counts from 0 to the harvested amount in 0.3 seconds.
				setHarvestResult((int)value);
			},0,harvestItem.amount),
			CCCallFunc.Create(() => {
				isSFXPlaying.turnOn();
				SFXspeaker.play(gameObject,"harvest_resource",0.5f);
			}),
			CCDelayTime.Create(0.2f),
			CCCallFunc.Create(updateStatusResources,harvestItem),
			CCDelayTime.Create(0.5f),
			CCCallFunc.Create(() => {
				staminaDisplay.setStamina(curStamina, people.maxStamina);
				}),
			CCDelayTime.Create(0.3f),
			CCSpawn.Create(
				CCActionTween.Create(time, (double value) => {
					staminaDisplay.setStamina((int)value, people.maxStamina);
				}, curStamina, restStamina),
				CCCallFunc.Create(() => {
					SFXspeaker.play(gameObject, "villager_stamina_consume", 0.5f);
				}),
				CCSequence.Create(
					CCDelayTime.Create(time/2),
					CCCallFunc.Create(setStaminaCostResult,restStamina)
				)
			),
			CCCallFunc.Create(() => {
				actionCompleted.turnOn();
			})
		);


		IEnumerator actionStage = CocosAction.RunCoroutineAction(gameObject, harvestAction);
		StartCoroutine(actionStage);
		while (true)
		{
			if(actionCompleted.isOn())
			{
				break;
			}

			if(skipHarvestAction.isOn())
			{
				yield break;
			}

			yield return null;
		}

		// produceEquipment is null when the harvest returned no equipment, which goes straight to
		// enabling confirm.
		if (produceEquipment != null)
		{
			harvestAction = CCSequence.Create(
				CCDelayTime.Create(0.2f),
				createMoveToAction(-0.5f, true),
				CCCallFunc.Create(() => {
					chest.show();
				}),
				CCSpawn.Create(
					CCCallFunc.Create(() => {
						// The glow spin runs forever on this object until StopAllActions clears
						// it.
						CocosAction.RunAction(gameObject, CCRepeatForever.Create(CCRotateBy.Create(glow.gameObject, 0.2f, new Vector3(0f, 0f, 10f))));
					}),
					CCScaleTo.Create(chest.gameObject, 0.8f, 1.0f),
					CCJumpTo.Create(chest.gameObject, 0.8f, landingPoint.position, 1.0f, 1, CCCoordinate.World)
				),
				CCJumpTo.Create(chest.gameObject, 0.2f, landingPoint.position + Vector3.right * 0.1f, 0.1f, 1, CCCoordinate.World),

				CCSequence.Create(
					CCDelayTime.Create(0.3f),
					CCCallFunc.Create(() => {
						workingLabor.villager.sAnim.state.SetAnimation(0, "victory", true);
						equipment.show();
						chestIcon.sprite = chestOpen;
						SFXspeaker.play(chest.gameObject,"templeChest_open",0.2f);
					}),
					CCDelayTime.Create(0.2f),
					CCEaseBackOut.Create(CCScaleTo.Create(equipment.gameObject, 0.3f, 1.5f))
				),

				CCCallFunc.Create (() => {
					actionCompleted.turnOn();
				})
			);


			actionStage = CocosAction.RunCoroutineAction(gameObject, harvestAction);
			StartCoroutine(actionStage);

			while (true)
			{
				if(actionCompleted.isOn())
				{
					break;
				}

				if(skipHarvestAction.isOn())
				{
					yield break;
				}
				yield return null;
			}
		}

		// Reached only when no skip happened.
		skipCollider.hide();
		confirmCollider.show();
	}

	/// <summary>
	/// Stops every action on this object, including the harvest sequence, the walk and the glow
	/// spin, then sets the end state directly. Crediting again adds nothing once the sequence has
	/// credited, because updateStatusResources zeroes the amount; the sound plays only if the
	/// sequence had not reached it.
	/// </summary>
	void skipHarvestAnim(GameObject go)
	{
		skipHarvestAction.turnOn();
		skipCollider.hide();
		CocosAction.StopAllActions(this.gameObject);
		if (!isSFXPlaying.isOn()) {
			SFXspeaker.play(gameObject,"harvest_resource",0.5f);
		}
		harvestResult.text = "+" + harvestAmount;
		staminaDisplay.setStamina(latestStamina, people.maxStamina);

		// With equipment the pose matches stage two's end: villager at -0.5 facing right,
		// equipment scaled 1.5 times, chest hidden, glow restarted.
		if (produceEquipment != null) {
			workingLabor.transform.localPosition = new Vector3 (-0.5f, 0f, 0f);
			workingLabor.villager.sAnim.state.SetAnimation(0, "victory", true);
			workingLabor.transform.localScale = Vector3.one;
			equipment.show ();
			equipment.transform.localScale = Vector3.one * 1.5f;
			chest.hide ();
			CocosAction.RunAction(gameObject, CCRepeatForever.Create(CCRotateBy.Create(glow.gameObject, 0.2f, new Vector3(0f, 0f, 10f))));
		} else {
			// Otherwise the villager faces toward the centre and snaps there in idle.
			float length = 0f - workingLabor.transform.localPosition.x;
			if (length < 0f) {
				workingLabor.transform.localScale = new Vector3(-1f, 1f, 1f);
			} else if(length > 0f){
				workingLabor.transform.localScale = Vector3.one;
			}
			workingLabor.transform.localPosition = new Vector3 (0f, 0f, 0f);
			workingLabor.villager.sAnim.state.SetAnimation(0, "idle", true);
		}
		
		updateStatusResources(harvestItem);
		confirmCollider.show();
	}

	void setHarvestResult(int value)
	{
		harvestResult.text = "+" + value;
	}

	/// <summary>
	/// Receives restStamina boxed through CCCallFunc.
	/// </summary>
	void setStaminaCostResult(object value)
	{
		staminaDisplay.stamina.changeTargetNumber((int)value);
	}

	/// <summary>
	/// Grays the slot and shows the cost panel together with the required tribe level formatted
	/// into the locale string.
	/// </summary>
	public void onLocked()
	{
		lockedPanel.show();
		costPanel.show();
		grayScale();
		updateCostPanelInfo();
		lockHint.GetComponent<TextMeshEx>().setText(string.Format(dbManager.localeString("dialogs", "produce", "unlockTribeLV"), setting.tribalLv));
	}

	public void onLockedExit()
	{
		lockedPanel.hide();
		costPanel.hide();
		unGrayScale();
	}

	#region gray scale
	//#####
	//Utility functions
	//#####
	private void grayScale()
	{
		bg.sharedMaterial = grayMaterial;
		foreach (UIIcon icon in grayIcons)
		{
			icon.GetComponent<SpriteRenderer>().sharedMaterial = grayMaterial;
		}

		areaElement.GetComponent<SpriteRenderer>().sharedMaterial = grayMaterial;

		const float COLOR_0 = 0.28235295f;
		const float COLOR_1 = 0.5019608f;

		nameLabel.color = new Color(COLOR_1, COLOR_1, COLOR_1, 1.0f);
		stamina.color = new Color(COLOR_0, COLOR_0, COLOR_0, 1.0f);
		productionTime.color = new Color(COLOR_1, COLOR_1, COLOR_1, 1.0f);
		productionCost.color = new Color(COLOR_0, COLOR_0, COLOR_0, 1.0f);
		productionRate.color = new Color(COLOR_1, COLOR_1, COLOR_1, 1.0f);
		costTitle.color = new Color(COLOR_1, COLOR_1, COLOR_1, 1.0f);
	}

	private void unGrayScale()
	{
		bg.sharedMaterial = defaultMaterial;
		foreach (UIIcon icon in grayIcons)
		{
			icon.GetComponent<SpriteRenderer>().sharedMaterial = defaultMaterial;
		}
		areaElement.GetComponent<SpriteRenderer>().sharedMaterial = defaultMaterial;

		nameLabel.color = Color.white;
		stamina.color = dbManager.getStaminaColor();
		productionTime.color = Color.white;
		productionCost.color = coinColor;
		productionRate.color = Color.white;
		costTitle.color = Color.white;
	}
	#endregion

	/// <summary>
	/// An area whose setting has no element hides the icon whatever element is passed, and any
	/// element other than fire, wood or water hides it too; circular selects the area sprite
	/// variants.
	/// </summary>
	private void updateElement(UIIcon component, Element element, bool circular = false)
	{
		if(setting.element == (int)Element.none)
		{
			component.hide();
			return;
		}

		component.show();

		switch(element)
		{
			case Element.fire:
				if(circular)
				{
					component.GetComponent<SpriteRenderer>().sprite = elementFireOfArea;
				}
				else
				{
					component.GetComponent<SpriteRenderer>().sprite = elementFire;
				}
				break;
			case Element.wood:
				if(circular)
				{
					component.GetComponent<SpriteRenderer>().sprite = elementWoodOfArea;
				}
				else
				{
					component.GetComponent<SpriteRenderer>().sprite = elementWood;
				}
				break;
			case Element.water:
				if(circular)
				{
					component.GetComponent<SpriteRenderer>().sprite = elementWaterOfArea;
				}
				else
				{
					component.GetComponent<SpriteRenderer>().sprite = elementWater;
				}
				break;
			default:
				component.hide();
				break;
		}
	}

	/// <summary>
	/// switchState goes to idle directly, bypassing the transition table.
	/// </summary>
	void onConfirmBtnPressed(GameObject go)
    {
    	produceFSM.switchState(FSMStateID.Idle);
    }

	/// <summary>
	/// Disabling the collider first stops repeated taps from starting several harvest requests.
	/// </summary>
	void onCollectBtnPressed(GameObject go)
	{
		collectCollider.GetComponent<BoxCollider2D>().enabled = false;
		StartCoroutine(harvestProduce());
	}

	void onShowEquipmentInfo(GameObject go) {
		editPage.showEquipmentInfo((DatabaseManager.ItemType)produceEquipment.type, go.transform.position);
	}

	void onShowElementInfo(GameObject go) {
		editPage.showElementInfo(produceId, (Element)setting.element, go.transform.position);
	}

	/// <summary>
	/// Checks room for the best-rate yield first: productivity 12 and a top rate of 1.5 give
	/// ceil(18.0) = 18, and if less than 18 can be taken the player is asked; an answer of 0
	/// re-enables the collider and stops. Otherwise the request fills staminaCost, harvestItem and
	/// produceEquipment, any equipment is added to the tribe with its icon and level frame
	/// prepared, the production entry is removed from the tribe list and the slot enters confirm.
	/// </summary>
	private IEnumerator harvestProduce()
	{
		int possibleProduction =  Mathf.CeilToInt(people.productivity * setting.productRates[setting.productRates.Count-1].rate);

		if(dbManager.getAvailableResourceByProfession(people.profession, possibleProduction) < possibleProduction)
		{
			int ok = -1;
			yield return StartCoroutine(SystemDialog.yesNoDialog(string.Format(dbManager.localeString("dialogs", "produceResource", "reachMaximun"), 0) ,(y)=>{ok = y;}));

			if(ok == 0)
			{
				collectCollider.GetComponent<BoxCollider2D>().enabled = true;
				yield break;
			}
		}

		// Cleared before the request so equipment from a previous harvest is not shown again when
		// none is returned.
		produceEquipment = null;

		SystemDialog.showConnectingSplash(0.1f);
		yield return StartCoroutine(
			dbManager.harvestProduceResource(
				data.produceID,
				(x)=>{
					staminaCost = x;
				},
				(y)=>{
					harvestItem = y;
				},
				(z)=>{
					produceEquipment = z;
				}
			)
		);
		SystemDialog.hideConnectingSplash();

		// Saved before updateStatusResources zeroes harvestItem.amount.
		harvestAmount = harvestItem.amount;

		if (produceEquipment != null) {
			produceEquipment.addToTribe(dbManager.tribeInfo);

			equipmentIcon.spriteRenderer.sprite = dbManager.getItemIcon(produceEquipment.type);
			int equipmentLv = dbManager.peopleEquipmentSettings[(DatabaseManager.ItemType)produceEquipment.type].level;
			equipmentFrame.spriteRenderer.sprite = dbManager.getEquipmentFrame(equipmentLv);
		}

		dbManager.tribeInfo.produceDataList.Remove(data.produceID);
		produceFSM.switchState(FSMStateID.Confirm);
	}

	/// <summary>
	/// Public trigger turned on when the player declines the speed-up payment.
	/// </summary>
	public Trigger cancelSpendSoulgem = new Trigger();

	void onSpeedUpBtnPressed(GameObject go)
	{
		StartCoroutine(speedUpProduce());
	}

	/// <summary>
	/// Reads the price from the label onExcuteProcessing last wrote. With enough soul gems and a
	/// confirming answer of 1 the server request runs, the local production start is set to 0, the
	/// gems are deducted locally and the slot jumps to collecting; any other answer turns on
	/// cancelSpendSoulgem. Without enough gems a yes answer turns on the edit page's gotoShop
	/// trigger.
	/// </summary>
	private IEnumerator speedUpProduce()
	{
		int cost = int.Parse(speedUpCostLabel.text);
		int result = -1;

		if (dbManager.tribeInfo.soulGem >= cost) {

			yield return StartCoroutine(
				SystemDialog.confirmSpendSoulgemDialog(dbManager.localeString("dialogs", "confirmSpeedupProduction"), cost, (r) => {
					result = r;
				})
			);

			if (result == 1) {
				SystemDialog.showConnectingSplash(0.1f);
				yield return StartCoroutine(dbManager.speedUpProduceResource(this.data.produceID, cost));
				
				dbManager.tribeInfo.produceDataList[data.produceID].startProduceTime = 0;
				dbManager.tribeInfo.soulGem -= cost;
				produceFSM.switchState(FSMStateID.Collecting);
				
				SystemDialog.hideConnectingSplash();
			} else {
				cancelSpendSoulgem.turnOn();
			}
		}
		else
		{
			yield return StartCoroutine(SystemDialog.yesNoDialog(string.Format(dbManager.localeString("dialogs", "notEnoughSoulGem"), cost, dbManager.tribeInfo.soulGem), (int x) => { result = x; }));
			if(result==1)
			{
				editPage.houseDialogs.gotoShop.turnOn ();
			}
		}
	}

	/// <summary>
	/// Does nothing when no villager is set. Otherwise caps the amount by what
	/// getAvailableResourceByProfession allows, adds it to the matching tribe resource and advances
	/// the matching daily harvest mission by one. The amount is zeroed at the end so the same
	/// ItemInfoObject can be passed again from skipHarvestAnim or hide without adding twice.
	/// </summary>
	private void updateStatusResources(object obj)
	{
		if(people == null)
		{
			return;
		}

		ItemInfoObject resourceInfo = (ItemInfoObject)obj;
		resourceInfo.amount = dbManager.getAvailableResourceByProfession(people.profession, resourceInfo.amount);

		switch((DatabaseManager.ItemType)resourceInfo.type)
		{
			case DatabaseManager.ItemType.meat:
				dbManager.tribeInfo.meat += resourceInfo.amount;
				dbManager.missionCenter.updateMissionProgress(MissionCenter.MissionGroup.dailyOrderHarvestFood, 1);
				if (resourceInfo.amount == 0) {
					editPage.meatNumberAdder.showFloatTextAnimation(resourceInfo.amount);
				}
				break;
			case DatabaseManager.ItemType.grass:
				dbManager.tribeInfo.grass += resourceInfo.amount;
				dbManager.missionCenter.updateMissionProgress(MissionCenter.MissionGroup.dailyOrderHarvestFood, 1);
				if (resourceInfo.amount == 0) {
					editPage.grassNumberAdder.showFloatTextAnimation(resourceInfo.amount);
				}
				break;
			case DatabaseManager.ItemType.fish:
				dbManager.tribeInfo.fish += resourceInfo.amount;
				dbManager.missionCenter.updateMissionProgress(MissionCenter.MissionGroup.dailyOrderHarvestFood, 1);
				if (resourceInfo.amount == 0) {
					editPage.fishNumberAdder.showFloatTextAnimation(resourceInfo.amount);
				}
				break;
			case DatabaseManager.ItemType.shell:
				dbManager.tribeInfo.shell += resourceInfo.amount;
				dbManager.missionCenter.updateMissionProgress(MissionCenter.MissionGroup.dailyOrderHarvestFood, 1);
				if (resourceInfo.amount == 0) {
					editPage.shellNumberAdder.showFloatTextAnimation(resourceInfo.amount);
				}
				break;
			case DatabaseManager.ItemType.wood:
				dbManager.tribeInfo.wood += resourceInfo.amount;
				dbManager.missionCenter.updateMissionProgress(MissionCenter.MissionGroup.dailyOrderHarvestGathering, 1);
				if (resourceInfo.amount == 0) {
					editPage.woodNumberAdder.showFloatTextAnimation(resourceInfo.amount);
				}
				break;
			case DatabaseManager.ItemType.stone:
				dbManager.tribeInfo.stone += resourceInfo.amount;
				dbManager.missionCenter.updateMissionProgress(MissionCenter.MissionGroup.dailyOrderHarvestGathering, 1);
				if (resourceInfo.amount == 0) {
					editPage.stoneNumberAdder.showFloatTextAnimation(resourceInfo.amount);
				}
				break;
			case DatabaseManager.ItemType.honey:
				dbManager.tribeInfo.honey += resourceInfo.amount;
				dbManager.missionCenter.updateMissionProgress(MissionCenter.MissionGroup.dailyOrderHarvestHoney, 1);
				if (resourceInfo.amount == 0) {
					editPage.honeyNumberAdder.showFloatTextAnimation(resourceInfo.amount);
				}
				break;
		}
		resourceInfo.amount = 0;
	}

	/// <summary>
	/// Rounds both ends up: productivity 10 with rates 0.8 and 1.5 gives 8~15, and a bonus
	/// multiplier of 2 gives 16~30.
	/// </summary>
	private string getProductionRange(People people)
	{
		float currentMultipleRate = getCurrentMultipleRate();
		return Mathf.CeilToInt(people.productivity * setting.productRates[0].rate * currentMultipleRate) + "~" + Mathf.CeilToInt(people.productivity * setting.productRates[setting.productRates.Count-1].rate * currentMultipleRate);
	}

	/// <summary>
	/// Outside bonus hours the multiplier is 1.
	/// </summary>
	private float getCurrentMultipleRate()
	{
		if(editPage.isBonusHour())
		{
			return multipleSetting.rate;
		}
		else
		{
			return 1.0f;
		}
	}

	//#####
	//State displays
	//#####
	public bool isWorkable()
	{
		// A slot accepts a drop only while previewing and when the dragged villager can pay the
		// cheapest stamina cost.
		People p = editPage.draggingVillager.data;
		return (p.stamina >= minStaminaCost && isPreviewing());
	}

	public bool isPreviewing()
	{
		return (produceFSM.currentState.ID == FSMStateID.Preview);
	}

	public bool isIdling()
	{
		return (produceFSM.currentState.ID == FSMStateID.Idle);
	}

	public bool isProcessing()
	{
		return (produceFSM.currentState.ID == FSMStateID.Processing);
	}

	public bool isCollecting()
	{
		return (produceFSM.currentState.ID == FSMStateID.Collecting);
	}

	public bool isConfirming()
	{
		return (produceFSM.currentState.ID == FSMStateID.Confirm);
	}

	/// <summary>
	/// Rebuilds the cut-off rectangle from the world positions of clippingPointA and clippingPointB
	/// and applies it to the worker and the firewood, but only when the slot's scaled size or world
	/// x/y changed or force is set.
	/// </summary>
	private void updateClippingArea(bool force = false)
	{
		Vector3 currentWorldScale = getWorldScale();
		float w = width*currentWorldScale.x;
		float h = height*currentWorldScale.y;

		if (w != _scaledWidth || h != _scaledHeight || transform.position.x != _x || transform.position.y != _y || force)
		{
			cutoffArea = new Vector4(clippingPointA.position.x,clippingPointA.position.y,clippingPointB.position.x,clippingPointB.position.y);

			workingLabor.setCutoff(true, cutoffArea);
			fireWood.setCutoff(true, cutoffArea);
			_scaledWidth = w;
			_scaledHeight = h;
			_x = transform.position.x;
			_y = transform.position.y;
		}
	}

	/// <summary>
	/// Multiplies local scales up the parent chain, ignoring rotation; scales of 1, 0.5 and 2 give
	/// 1.
	/// </summary>
	private Vector3 getWorldScale()
	{
		Vector3 worldScale = transform.localScale;
		Transform parent = transform.parent;
		while (parent != null)
		{
			worldScale = Vector3.Scale(worldScale,parent.localScale);
			parent = parent.parent;
		}

		return worldScale;
	}

	private void showParticle()
	{

	}

	private void hideParticle()
	{
		particle.SetActive(false);
	}

	public int produceCost
	{
		get;
		private set;
	}

	public int minStaminaCost
	{
		get;
		private set;
	}

	#region visibility
	/// <summary>
	/// Re-enters a state from the current data; since hide clears data, showing without a fresh
	/// setData lands in idle or locked.
	/// </summary>
	public override void show()
    {
    	base.show();
    	updateInfo();
    }

	/// <summary>
	/// Clears data and calls produceFSM.leave first, credits a harvest whose amount was never
	/// added, then hides every panel, destroys the worker and stops all actions on this object.
	/// </summary>
	public override void hide()
	{
		data = null;
		produceFSM.leave();
		base.hide();
		if(harvestItem.amount > 0)
		{
			updateStatusResources(harvestItem);
		}
		idlePanel.hide();
		notEnoughStaminaHint.GetComponent<UILabel>().hide();
		processingPanel.hide();
		timeBar.hide();
		hideParticle();
		collectingPanel.hide();
		curHarvestBg.enabled = false;
		confirmPanel.hide();
		confirmCollider.hide();
		skipCollider.hide();
		equipment.hide();
		chest.hide();
		lockedPanel.hide();
		costPanel.hide();
		harvestPanel.hide();
		harvestCostPanel.hide();
		areaElement.hide();
		element.hide();
		elementBg.hide();
        staminaDisplay.hide();
		dragGlow.hide();
		bees.SetActive(false);
		firepit.SetActive(false);
		if(workingLabor != null)
		{
			CocosAction.StopAllActions(workingLabor.gameObject);
			Destroy(workingLabor.gameObject);
			workingLabor = null;
		}
		CocosAction.StopAllActions(this.gameObject);
	}
	#endregion
}
