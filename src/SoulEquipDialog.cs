/*
 * Lets the player fill three soul slots on a dino or a tower with other dinos, by dragging them in
 * from the backpack list or between slots, and shows the abilities that result. open picks the
 * target's slot list, type, level and starting filter, then show resets the slot animators and
 * calls updateInfo, which redraws slots, ability text, set bonus and layout from targetSoulList. A
 * drag starts in startDragFromBackpack or startDragFromPanel, Update moves the dragged icon each
 * frame, and on mouse release stopDrag writes the list, saves it through a coroutine and redraws.
 * The toggles and the filter bubble change filter and filter2, which updateInfo and scrollAdder
 * read.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class SoulEquipDialog : UIDialog {
	private DatabaseManager dbManager;
	private DinoDialogs dinoDialogs;

	public SpriteRenderer targetAreaBG;

	public SpriteRenderer[] slotIcons;
	public SpriteRenderer[] abilityIcons;

	public UIIcon[] slotGlows;
	public BoxCollider2D[] slots;
	public UIIcon[] infoBubbles;
	public TextMeshEx[] infoLabels;
	public UIIcon[] lockIcons;

	public UIButton dinoToggle;
	public UIButton discoverToggle;

	public SoulEquipScrollAdder scrollAdder;
	public UIScrollField descField;
	public UIContent descContent;
	public TextMeshEx descLabel;
	public TextMeshEx setLabel;
	public UIIcon abilitySet;
	public UIButton showFilterBtn;
	public TextMeshEx showFilterLabel;
	public SoulFilterBubble soulFilterBubble;

	public enum FilterType {
		dino,
		discover,
		house,
		arrowTower,
		eggTower,
		wall,
	}

	[Serializable]
	public class AbilityAndSetFilter {
		public enum Type {
			none,
			ability,
			set,
		}
		public Type type;
		public string abilityCategory;
		public int setID;
	}

	public FilterType filter;
	public AbilityAndSetFilter filter2 = new AbilityAndSetFilter();

	public bool isDragging;
	public SpriteRenderer dinoDragger;
	public Animator[] slotAnims;
	public Animator[] linkAnims;
	/// <summary>
	/// Animator parameter hashes for the set and on bools, cached once in initialize and shared by
	/// the slot and link animators.
	/// </summary>
	private int setHash;
	private int onHash;

	public DinoDynamicInfoObject dragDino { get; private set; }
	/// <summary>
	/// Slot a drag began in: 0 to 2 for a panel slot, 3 for the backpack, -1 when no drag is
	/// active.
	/// </summary>
	private int dragFrom = -1;

	/// <summary>
	/// One entry per slot: -2 (any value below -1) is a locked slot, -1 is empty, and any other
	/// value is the equipped dino's id. open assigns the target's own equipDinoIds list here, so
	/// writes to it change the target's list directly.
	/// </summary>
	public List<int> targetSoulList;
	/// <summary>
	/// Static data ids of the slotted dinos, rebuilt by updateInfo; SoulEquipDisplay checks them to
	/// block dinos of the same evolution group.
	/// </summary>
	public List<int> targetSoulStaticIDs;
	public int targetType;
	public int targetID;
	public int targetLevel;

	/// <summary>
	/// Index of the first locked slot, chosen by unlockSlot just before the purchase trigger is
	/// turned on.
	/// </summary>
	public int purchasedSlot;

	public CoroutineUtility.Trigger clickForMission = new CoroutineUtility.Trigger();
	public CoroutineUtility.Trigger unlockFroMission = new CoroutineUtility.Trigger();
	public CoroutineUtility.Trigger cancelUnlockFroMission = new CoroutineUtility.Trigger();

	public int speedUpDinoID;

	public Sprite dinoSlotBG, defSlotBG;
	public SpriteSheet categoryIcons;

	public override void initialize ()
	{
		dbManager = DatabaseManager.getRuntime();
		dinoDialogs = transform.parent.GetComponent<DinoDialogs>();
		categoryIcons = new SpriteSheet("UI/DinoDialog/Textures/CategoryIcons");

		scrollAdder.initializingAdder(this);

		setHash = Animator.StringToHash("set");
		onHash = Animator.StringToHash("on");

		soulFilterBubble.initialize(this);

		transform.Find("Title").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "soulEquip", "title"));
		dinoToggle.transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "soulEquip", "battle"));
		discoverToggle.transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "soulEquip", "discover"));

		UIEventListener UIE = transform.Find("ButtonCancel").GetComponent<UIEventListener>();
		UIE.OnTapDelegateList		+= dinoDialogs.exit.turnOn;
		UIE.OnPressEndDelegateList	+= dinoDialogs.exit.turnOn;

		UIE = transform.Find("ButtonBack").GetComponent<UIEventListener>();
		UIE.OnTapDelegateList		+= dinoDialogs.back.turnOn;
		UIE.OnPressEndDelegateList	+= dinoDialogs.back.turnOn;

		// The slot index is not passed here; each handler reads it back later from the slot's
		// UIComponent id.
		for(int i = 0; i < 3; i++){
			UIE = slots[i].GetComponent<UIEventListener>();
			UIE.OnDragStartDelegateList += startDragFromPanel;
			UIE.OnTouchStartDelegateList += showInfoBubble;
			UIE.OnTapDelegateList += unlockSlot;
		}

		UIE = dinoToggle.GetComponent<UIEventListener>(); 
		UIE.OnTapDelegateList		+= toggleFilter;
		UIE.OnPressEndDelegateList	+= toggleFilter;
		UIE = discoverToggle.GetComponent<UIEventListener>(); 
		UIE.OnTapDelegateList		+= toggleFilter;
		UIE.OnPressEndDelegateList	+= toggleFilter;

		UIE = showFilterBtn.GetComponent<UIEventListener>();
		UIE.OnTapDelegateList		+= showFilter;
		UIE.OnPressEndDelegateList	+= showFilter;

		// The dialog starts hidden; open is what shows it.
		hide();
	}

	void Update () {
		if(isHiding() || dbManager == null) return;
		if(isDragging){
			// The dragged icon follows the pointer, lifted 0.6 units above it and pulled 4 units
			// toward the camera so it draws over the slots.
			dinoDragger.transform.position = CameraControl.convertMousePositionToWorld(Input.mousePosition, transform.position.z) + new Vector3(0, 0.6f, -4);
	
			// Only an empty slot under the pointer glows, marking where a drop will land;
			// getMouseSlotPos returns 3 when no slot is hit, and the check skips the glow.
			int insertPos = getMouseSlotPos();
			hideAllGlow();
			if(insertPos < 3 && targetSoulList[insertPos] == -1)
				slotGlows[insertPos].show();

			if (Input.GetMouseButtonUp(0)) {
				stopDrag();
				hideAllGlow();
			}
		} else if(Input.GetMouseButtonUp(0)){
			// A release while nothing is being dragged closes any open slot info bubbles.
			for(int i = 0; i < 3; i++) infoBubbles[i].hide();
		}
	}

	/// <summary>
	/// Redraws all three slots from targetSoulList, builds the ability text for the current filter,
	/// checks whether the slotted dinos form a set for this target type, sets the animator bools
	/// and then sizes the scrollable description. Every change to the slots or to filter goes
	/// through here.
	/// </summary>
	public void updateInfo(){
		string str = string.Empty;

		targetSoulStaticIDs.Clear();
		for(int i = 0; i < 3; i++){
			if(targetSoulList[i] < -1){
				slotIcons[i].sprite = null;
				lockIcons[i].show();
				abilityIcons[i].sprite = null;
				// Below the required level the label shows that level; at or above it, the unlock
				// cost. The locale key is suffixed with targetType, so each target kind has its
				// own level message.
				if(targetLevel < dbManager.equipDinoSlotLevel[targetType][i]){
					infoLabels[i].setText(string.Format(dbManager.localeString("dialogs", "soulEquip", "unlockLevel" + targetType), dbManager.equipDinoSlotLevel[targetType][i]));
				} else {
					infoLabels[i].setText(string.Format(dbManager.localeString("dialogs", "soulEquip", "unlockCost"), dbManager.equipDinoSlotCost[targetType][i]));
				}
			} else if(targetSoulList[i] < 0){
				slotIcons[i].sprite = null;
				lockIcons[i].hide();
				abilityIcons[i].sprite = null;
			} else {
				DinoDynamicInfoObject dyInfo = dbManager.tribeInfo.dinos.Find(x => x.id == targetSoulList[i]);
				slotIcons[i].sprite = Resources.Load<Sprite>("Dino/Icons/DinoPick_No"+dyInfo.curSkin.ToString("00000"));
				infoLabels[i].setText(dbManager.localeString("dinos", dyInfo.staticDataID, "name"));
				lockIcons[i].hide();
				abilityIcons[i].sprite = null;

				targetSoulStaticIDs.Add(dyInfo.staticDataID);

				// Which ability counts depends on filter: battle for dino, discover for discover,
				// and defense for every tower filter. Only the defense branch also puts the
				// ability icon on the slot.
				int abilityID;
				if (filter == FilterType.dino) {
					abilityID = dbManager.dinoSettings[dyInfo.staticDataID].dinoAbilityId;
					if(abilityID > 0){
						str += dbManager.localeString("dinos", dyInfo.staticDataID, "name") + ": ";
						str += dbManager.localeStringWithValue(dyInfo.soulLevel, "abilities", abilityID.ToString(), "desc") + "<p>";
					}
				} else if (filter == FilterType.discover) {
					abilityID = dbManager.dinoSettings[dyInfo.staticDataID].discoverAbilityId;
					if(abilityID > 0){
						str += dbManager.localeString("dinos", dyInfo.staticDataID, "name") + ": ";
						str += dbManager.localeStringWithValue(dyInfo.soulLevel, "abilities", abilityID.ToString(), "desc") + "<p>";
					}
				} else {
					abilityID = dbManager.dinoSettings[dyInfo.staticDataID].defenseAbilityId;
					if(abilityID > 0){
						str += dbManager.localeString("dinos", dyInfo.staticDataID, "name") + ": ";
						str += dbManager.localeStringWithValue(dyInfo.soulLevel, "abilities", abilityID.ToString(), "desc") + "<p>";
						abilityIcons[i].sprite = dbManager.abilitySettings[abilityID].icon;
					}
				}
			}
		}
			
		// The set lookup takes the static ids of the slotted dinos, and its bonus is used only
		// when the set's targetType matches this target.
		DinoSetInfoObject dinoSetInfoObj = DatabaseManager.getDinoSetInfoObject(targetSoulStaticIDs);

		bool isSetAbility = false;
		if(dinoSetInfoObj != null && dinoSetInfoObj.targetType == targetType){
			isSetAbility = true;
		}

		if(isSetAbility){
			abilitySet.show();
			abilitySet.GetComponent<SpriteRenderer>().sprite = dbManager.abilitySettings[dinoSetInfoObj.abilityID].icon;	
			// The set ability level is the floored average soul level of the three slotted dinos.
			int abilityLv = avgSoulLv(new int[]{targetSoulList[0], targetSoulList[1], targetSoulList[2]});

			string content = dbManager.localeString("abilities", dinoSetInfoObj.abilityID.ToString(), "name") + " Lv" + abilityLv + ": ";
			content += dbManager.localeStringWithValue(abilityLv, "abilities", dinoSetInfoObj.abilityID.ToString(), "desc");
			setLabel.setText(content);

		} else {
			abilitySet.hide();
			setLabel.setText(string.Empty);
		}

		// Links join neighbouring slots in a ring (0-1, 1-2, 2-0) and turn on when both ends hold
		// an id above zero.
		linkAnims[0].SetBool(onHash, targetSoulList[0] > 0 && targetSoulList[1] > 0);
		linkAnims[0].SetBool(setHash, isSetAbility);
		linkAnims[1].SetBool(onHash, targetSoulList[1] > 0 && targetSoulList[2] > 0);
		linkAnims[1].SetBool(setHash, isSetAbility);
		linkAnims[2].SetBool(onHash, targetSoulList[2] > 0 && targetSoulList[0] > 0);
		linkAnims[2].SetBool(setHash, isSetAbility);

		slotAnims[0].SetBool(onHash, targetSoulList[0] > 0);
		slotAnims[0].SetBool(setHash, isSetAbility);
		slotAnims[1].SetBool(onHash, targetSoulList[1] > 0);
		slotAnims[1].SetBool(setHash, isSetAbility);
		slotAnims[2].SetBool(onHash, targetSoulList[2] > 0);
		slotAnims[2].SetBool(setHash, isSetAbility);

		updateFilterLabel();

		scrollAdder.updateInfo();	
		descLabel.setText(str);
		// The set label sits just below the description text, and its height is added only when a
		// set bonus is shown.
		float descHeight = descLabel.renderer.bounds.size.y;
		setLabel.transform.localPosition = new Vector3(0, -descHeight+0.06f, 0);
		if(isSetAbility) descHeight += setLabel.renderer.bounds.size.y + 0.1f;
		descContent.width = descField.width;
		// The content is never shorter than the visible field, e.g. text 1.2 tall in a field 2.0
		// tall gives content height 2.0.
		if(descHeight > descField.height){
			descContent.height = descHeight;
		} else {
			descContent.height = descField.height;
		}
	}

	/// <summary>
	/// Shows the active ability or set filter on its button; a set filter shows the set ability's
	/// name in orange.
	/// </summary>
	private void updateFilterLabel(){
		if(filter2.type == AbilityAndSetFilter.Type.none){
			showFilterLabel.setText(dbManager.localeString("dialogs", "soulEquip", "showFilterBtn", "none"));
		} else if(filter2.type == AbilityAndSetFilter.Type.ability){
			showFilterLabel.setText(dbManager.localeString("dialogs", "soulEquip", "catagory", filter2.abilityCategory));
		} else {
			showFilterLabel.setText("<color=#EB8E02FF>" + dbManager.localeString("abilities", dbManager.dinoSetTable[filter2.setID].abilityID.ToString(), "name") + "</color>");
		}

		// The ability and set filter button is greyed out while the discover filter is on.
		if(filter == FilterType.discover){
			UIButton.disableLabeledButton(showFilterBtn, showFilterLabel.GetComponent<UILabel>(), new Color(0.5f, 0.5f, 0.5f, 1));
		} else {
			UIButton.enableLabeledButton(showFilterBtn, showFilterLabel.GetComponent<UILabel>(), Color.white);
		}
	}

	/// <summary>
	/// Sums the soul levels of the given dino ids and divides the total by a fixed 3 whatever the
	/// array length, e.g. levels 3, 4 and 6 give 13 / 3 = 4.33, floored to 4.
	/// </summary>
	private int avgSoulLv(int[] id){
		float lv = 0;
		for(int i = 0; i < id.Length; i++){
			lv += dbManager.tribeInfo.dinos.Find(x => x.id == id[i]).soulLevel;
		}
		return Mathf.FloorToInt(lv/3);
	}

	/// <summary>
	/// Takes either a dino (targetType 0, battle filter) or a Tower; any other object logs an error
	/// and leaves the dialog closed.
	/// </summary>
	public void open(bool animated, object target){
		if(target is DinoDynamicInfoObject){
			targetSoulList = (target as DinoDynamicInfoObject).equipDinoIds;
			targetType = 0;
			targetID = (target as DinoDynamicInfoObject).id;
			targetLevel = (target as DinoDynamicInfoObject).level;
			filter = FilterType.dino;
		} else if(target is Tower){
			targetSoulList = (target as Tower).equipDinoIds;
			targetType = (target as Tower).type;
			targetID = (target as Tower).id;
			targetLevel = (target as Tower).level;
			// Tower type maps one step up the FilterType enum, e.g. type 2 gives 3, arrowTower;
			// type 0 gives discover.
			filter = (FilterType) (targetType + 1);
		} else {
			Debug.LogError("SoulEquipDialog: invaild target");
			return;
		}

		// The ability and set filter is cleared on every open.
		filter2.type = AbilityAndSetFilter.Type.none;

		if(filter == FilterType.dino || filter == FilterType.discover){
			targetAreaBG.sprite = dinoSlotBG;
		} else {
			targetAreaBG.sprite = defSlotBG;
		}

		// The battle and discover toggles appear only for the dino and discover filters; the
		// greyed-out toggle marks the active filter.
		if(filter == FilterType.dino || filter == FilterType.discover){
			UIButton.disableLabeledButton(dinoToggle, dinoToggle.transform.Find("Label").GetComponent<UILabel>(), new Color(0.56f, 1, 0.71f, 1));
			UIButton.enableLabeledButton(discoverToggle, discoverToggle.transform.Find("Label").GetComponent<UILabel>(), Color.white);

			dinoToggle.show();
			discoverToggle.show();
		}

		show();

		if(animated){
			base.gameObject.AddComponent<BouncyEffect>().begin(0.4f, 1.5f, 1.5f, 0.05f, -0.1f);
			SFXspeaker.play(gameObject, "SE_Fuse", 0.5f);
		}
	}

	public void close(){
		hide();
	}

	/// <summary>
	/// Animators are reset to their off frame before updateInfo sets the on and set bools, so the
	/// transitions start from off.
	/// </summary>
	public override void show () {
		for(int i = 0; i < 3; i++){
			slots[i].enabled = true;
			linkAnims[i].gameObject.SetActive(true);
			linkAnims[i].Play("SoulLink_Off", 0, 0f);
			slotAnims[i].gameObject.SetActive(true);
			slotAnims[i].Play("SoulSlot_Off", 0, 0f);
		}
		updateInfo();
		base.show();
	}

	public override void hide() {
		for(int i = 0; i < 3; i++){
			slots[i].enabled = false;
			slotGlows[i].hide();
			infoBubbles[i].hide();
			lockIcons[i].hide();
			linkAnims[i].gameObject.SetActive(false);
			slotAnims[i].gameObject.SetActive(false);
		}
		abilitySet.hide();
		dinoToggle.hide();
		discoverToggle.hide();
		base.hide();
	}

	/// <summary>
	/// Switches between the battle and discover filters; for a tower filter it changes nothing but
	/// still redraws. filter2 is cleared only when switching to discover.
	/// </summary>
	public void toggleFilter(GameObject go){
		if(filter == FilterType.dino){
			filter = FilterType.discover;
			filter2.type = AbilityAndSetFilter.Type.none;
			UIButton.enableLabeledButton(dinoToggle, dinoToggle.transform.Find("Label").GetComponent<UILabel>(), Color.white);
			UIButton.disableLabeledButton(discoverToggle, discoverToggle.transform.Find("Label").GetComponent<UILabel>(), new Color(0.56f, 1, 0.71f, 1));
		} else if(filter == FilterType.discover){
			filter = FilterType.dino;
			UIButton.disableLabeledButton(dinoToggle, dinoToggle.transform.Find("Label").GetComponent<UILabel>(), new Color(0.56f, 1, 0.71f, 1));
			UIButton.enableLabeledButton(discoverToggle, discoverToggle.transform.Find("Label").GetComponent<UILabel>(), Color.white);
		}
		updateInfo();
	}

	/// <summary>
	/// Called by a backpack entry; dragFrom 3 marks the drag as coming from outside the slots, so
	/// stopDrag frees no slot.
	/// </summary>
	public void startDragFromBackpack(DinoDynamicInfoObject dinoInfo){
		isDragging = true;
		dragFrom = 3;
		dragDino = dinoInfo;
		dinoDragger.sprite = Resources.Load<Sprite>("Dino/Icons/DinoPick_No"+dinoInfo.curSkin.ToString("00000"));
	}

	public void startDragFromPanel(GameObject go, Vector2 delta){
		dragFrom = go.GetComponent<UIComponent>().id;

		// A locked or empty slot has nothing to drag, so no drag starts.
		if(targetSoulList[dragFrom] < 0)
			return;

		isDragging = true;
		dragDino = dbManager.tribeInfo.dinos.Find(x => x.id == targetSoulList[dragFrom]);

		if(dragDino != null){
			// The slot icon moves onto the dragger and the slot shows empty until the drop.
			dinoDragger.sprite = slotIcons[dragFrom].sprite;
			slotIcons[dragFrom].sprite = null;
		}

		for(int i = 0; i < 3; i++) infoBubbles[i].hide();
	}

	/// <summary>
	/// Frees the source slot and starts the dino's equip cooldown, then equips the dino into the
	/// slot under the pointer if that slot is empty. E.g. slot 0 dropped on empty slot 2 gives list
	/// [-1, x, id], while a backpack drag dropped outside every slot has dragFrom 3 and insertPos 3
	/// and changes nothing.
	/// </summary>
	private void stopDrag(){
		int insertPos = getMouseSlotPos();
		if(dragFrom < 3){
			targetSoulList[dragFrom] = -1;
			dragDino.isEquipped = false;
			dragDino.startEquipCDTime = DatabaseManager.now;
		}
		if(insertPos < 3 && targetSoulList[insertPos] == -1){
			targetSoulList[insertPos] = dragDino.id;
			dragDino.isEquipped = true;
			dragDino.releaseVillager();
		}

		// The list is saved and mission progress updated only when the drop point differs from the
		// start, so a drop back on the same slot or a backpack drag dropped outside sends no save.
		if(dragFrom != insertPos){
			StartCoroutine(DBCchangeEquipDinoIdsExt.changeEquipDinoIds(dbManager, targetType, targetID, targetSoulList.ToArray()));
			dbManager.missionCenter.updateMissionProgress();
		}

		isDragging = false;
		dinoDragger.sprite = null;
		dragDino = null;
		dragFrom = -1;
		updateInfo();
	}

	/// <summary>
	/// Tests the pointer against each slot collider in order and returns the first hit.
	/// </summary>
	private int getMouseSlotPos(){
		int result = 3; // out of range
		for(int i = 0; i < 3; i++){
			if(slots[i].OverlapPoint(CameraControl.convertMousePositionToWorld(Input.mousePosition, 0))){
				result = i;
				break;
			}	
		}

		return result;
	}

	private void hideAllGlow(){
		for(int i = 0; i < 3; i++) 
			slotGlows[i].hide();
	}
	
	public void showInfoBubble(GameObject go){
		int slotNo = go.GetComponent<UIComponent>().id;
		if(targetSoulList[slotNo] != -1) infoBubbles[slotNo].show(); 
	}

	/// <summary>
	/// Taps act only on a locked slot (-2). The unlock always goes to the first locked slot, so
	/// slots open in order whichever locked slot was tapped.
	/// </summary>
	public void unlockSlot(GameObject go){
		int purchasedSlot = go.GetComponent<UIComponent>().id;
		if(targetSoulList[purchasedSlot] != -2) return;
		
		this.purchasedSlot = 0;
		for(int i = 0; i < 3; i++){
			if(targetSoulList[i] == -2){
				this.purchasedSlot = i;
				break;
			}
		}

		// Below the required level only a message is shown; otherwise the purchase trigger and
		// clickForMission are turned on.
		if(targetLevel < dbManager.equipDinoSlotLevel[targetType][this.purchasedSlot]){
			StartCoroutine(SystemDialog.confirmDialog(string.Format(dbManager.localeString("dialogs", "soulEquip", "unlockLevel" + targetType), dbManager.equipDinoSlotLevel[targetType][purchasedSlot]), string.Empty));
		} else {
			dinoDialogs.buySoulSlot.turnOn();
			clickForMission.turnOn();
		}
	}

	/// <summary>
	/// Stores the dino id in speedUpDinoID and turns on the parent's speedUpEquipCD trigger.
	/// </summary>
	public void speedUpCD(int dinoID){
		speedUpDinoID = dinoID;
		dinoDialogs.speedUpEquipCD.turnOn();
	}

	public void showFilter(GameObject go){
		StartCoroutine(filterBubbleAnim());
	}

	/// <summary>
	/// Waits for the filter bubble's coroutine to finish, storing the chosen filter through the
	/// callback, then refreshes the button label and the backpack list.
	/// </summary>
	private IEnumerator filterBubbleAnim(){
		yield return StartCoroutine(soulFilterBubble.open(filter2, x => {
			filter2 = x;
		}));
		updateFilterLabel();
		scrollAdder.updateInfo();
	}

	/// <summary>
	/// A dino can be equipped only when it is not in a zoo, not already equipped, past its equip
	/// cooldown and carrying no souls of its own. E.g. with equipDinoCD 600 and a cooldown started
	/// at 1000, it is refused until now reaches 1600.
	/// </summary>
	public bool isEquipable(DinoDynamicInfoObject dino){
		if(dino.dinoZooID > 0 || dino.isEquipped) return false;
		if(dino.startEquipCDTime > 0 && dino.startEquipCDTime + dbManager.equipDinoCD > DatabaseManager.now) return false;
		for(int i=0; i<3; i++){
			if(dino.equipDinoIds[i] > 0) return false;
		}
		return true;
	}

}
