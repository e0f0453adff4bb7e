/*
 * One entry in the soul equip dialog's backpack list: it shows a dino's icon, name and ability
 * text and the reason, if any, that it cannot be equipped, and lets an equippable entry be dragged
 * into the dialog. setItem stores the dino and computes its status; Update redraws the cooldown
 * overlay each frame and re-checks status only while the dino is in cooldown. Starting a drag
 * hands the dino to SoulEquipDialog.startDragFromBackpack and blanks this entry until the dialog
 * stops dragging.
 */
using UnityEngine;
public class SoulEquipDisplay : UIIcon {

	private DatabaseManager dbManager;
	private SoulEquipDialog soulEquipDialog;

	private enum Status {
		equippable,
		cooldown,
		equipped,
		onExploringDino,
		inZoo,
		inHOC,
		soulOnSoul,
		banFromSameKind,
	}

	[Header("---- Component Handlers ---------------------------")]
	public SpriteRenderer background;
	public SpriteRenderer categoryIcn;
	public SpriteRenderer icon;
	public UIIcon dinoFilter;
	public TextMeshEx timeLeftLbl;
	public UIIcon infoBubble;
	public TextMeshEx nameLbl;
	public TextMeshEx descLbl;

	[Header("---- Resources ------------------------------------")]
	public Sprite bgOn;
	public Sprite bgOff;

	/// <summary>
	/// Cached by updateInfo and refreshed only from cooldown, so other changes show only after
	/// setItem or show.
	/// </summary>
	private Status curStatus;
	public bool isDraggable;
	public bool isDragging;

	private DinoDynamicInfoObject dinoInfo;

	public void initialize(SoulEquipDialog soulEquipDialog){
		dbManager = DatabaseManager.getRuntime();
		this.soulEquipDialog = soulEquipDialog;

		UIEventListener UIE = icon.GetComponent<UIEventListener>();
		UIE.OnTouchStartDelegateList += showInfoBubble;
		UIE.OnDragStartDelegateList += startDragging;
		UIE.OnTapDelegateList += tapDinoIcon;
		hide();
	}

	public void setItem(DinoDynamicInfoObject dinoInfo){
		this.dinoInfo = dinoInfo;
		updateInfo();
		updateCooldown();
	}

	void Update(){
		if(isHiding() || dbManager == null) return;

		updateCooldown();

		if(Input.GetMouseButtonUp(0)) infoBubble.hide();
	}

	private void updateInfo(){
		if(dinoInfo == null){
			return;
		}

		curStatus = getStatus();
		isDraggable = curStatus == Status.equippable;

		// Once the dialog's drag has ended, this entry's drag flag is cleared, so its icon and
		// background return.
		if(!soulEquipDialog.isDragging) {
			isDragging = false;
			icon.sprite = Resources.Load<Sprite>("Dino/Icons/DinoPick_No"+dinoInfo.curSkin.ToString("00000"));
		}

		if(isDragging || !isDraggable){
			background.sprite = bgOff;
		} else {
			background.sprite = bgOn;
		}

		if(isDragging){
			icon.sprite = null;
		} else {
			icon.sprite = Resources.Load<Sprite>("Dino/Icons/DinoPick_No"+dinoInfo.curSkin.ToString("00000"));
		}

		nameLbl.setText(dbManager.localeString("dinos", dinoInfo.staticDataID, "name"));

		int abilityID;

		switch (soulEquipDialog.filter) {
		case SoulEquipDialog.FilterType.dino:
			abilityID = dbManager.dinoSettings[dinoInfo.staticDataID].dinoAbilityId;
			break;
		case SoulEquipDialog.FilterType.discover:
			abilityID = dbManager.dinoSettings[dinoInfo.staticDataID].discoverAbilityId;
			break;
		default:
			abilityID = dbManager.dinoSettings[dinoInfo.staticDataID].defenseAbilityId;
			break;
		}
		descLbl.setText(dbManager.localeStringWithValue(dinoInfo.soulLevel, "abilities", abilityID.ToString(), "desc"));

		if(soulEquipDialog.filter == SoulEquipDialog.FilterType.dino){
			// The category icon is shown only under the battle filter.
			categoryIcn.sprite = soulEquipDialog.categoryIcons.get(dbManager.abilitySettings[abilityID].category);
		} else {
			categoryIcn.sprite = null;
		}
	}

	/// <summary>
	/// When the cooldown expires, status is recomputed so the entry becomes draggable without a
	/// fresh setItem.
	/// </summary>
	private void updateCooldown(){
		if(dinoInfo == null) return;

		if(curStatus == Status.cooldown) {
			curStatus = getStatus();
			isDraggable = curStatus == Status.equippable;
		}

		switch (curStatus) {
		case Status.equippable:
			dinoFilter.hide();
			timeLeftLbl.setText(string.Empty);
			break;
		case Status.cooldown:
			// The overlay width shrinks with the time left, e.g. 150 of 600 seconds gives 34 *
			// 0.25 = 8.5.
			long leftTime = dinoInfo.startEquipCDTime + dbManager.equipDinoCD - DatabaseManager.now;
			dinoFilter.transform.localScale = new Vector3(34 * leftTime / (float)dbManager.equipDinoCD, 33, 1);
			dinoFilter.show();
			timeLeftLbl.setText(UILabel.getTimeLeftString(leftTime) + "<p>" +dbManager.localeString("dialogs", "soulEquip", "CD"));
			break;
		case Status.equipped:
			dinoFilter.transform.localScale = new Vector3(34, 33, 1);
			dinoFilter.show();
			timeLeftLbl.setText(dbManager.localeString("dialogs", "soulEquip", "isEquipped"));
			break;
		case Status.onExploringDino:
		case Status.inZoo:
		case Status.inHOC:
		case Status.soulOnSoul:
		case Status.banFromSameKind:
			dinoFilter.transform.localScale = new Vector3(34, 33, 1);
			dinoFilter.show();
			// The status name itself is the locale key, so renaming these enum members changes
			// which strings load.
			timeLeftLbl.setText(dbManager.localeString("dialogs", "soulEquip", curStatus.ToString()));
			break;
		}
	}
	
	/// <summary>
	/// Checks in priority order: zoo, hall, carrying souls, same evolution group as a slotted dino,
	/// equipped (exploring if its holder has a discoverId), cooldown, then equippable.
	/// </summary>
	private Status getStatus () {
		if(dinoInfo.dinoZooID > 0) return Status.inZoo;
		if(dinoInfo.isInHOC) return Status.inHOC;

		foreach(int equipId in dinoInfo.equipDinoIds){
			if(equipId > 0) return Status.soulOnSoul;
		}

		foreach(int targetStaticID in soulEquipDialog.targetSoulStaticIDs){
			if(Dino.isSameEvoGroup(dinoInfo.staticDataID, targetStaticID, dbManager)){
				return Status.banFromSameKind;
			}
		}

		if(dinoInfo.isEquipped){
			DinoDynamicInfoObject eqDinoInfo = null;
			// Finds the dino whose slots hold this dino's id, to tell whether that holder is out
			// exploring.
			foreach (var dino in dbManager.tribeInfo.dinos) {
				foreach(int img in dino.equipDinoIds){
					if(img == dinoInfo.id) {
						eqDinoInfo = dino;
						break;
					}
				}
			}

			if(eqDinoInfo != null && eqDinoInfo.discoverId > 0){
				return Status.onExploringDino;
			} else {
				return Status.equipped;
			}
		}

		if(dinoInfo.startEquipCDTime > 0 && dinoInfo.startEquipCDTime + dbManager.equipDinoCD > DatabaseManager.now) return Status.cooldown;
		return Status.equippable;
	}

	public void showInfoBubble(GameObject go){
		infoBubble.show();
	}

	public override void show () {
		updateInfo();
		updateCooldown();
		base.show();
	}

	public override void hide() {
		dinoFilter.hide();
		infoBubble.hide();
		base.hide();
	}

	public override void setCutoff(bool _cutoff, Vector4 _cutoffArea)	{
		dinoFilter.setCutoff(_cutoff, _cutoffArea);
		base.setCutoff(_cutoff, _cutoffArea);
	}

	public void startDragging(GameObject go, Vector2 delta){
		if(!isDraggable || isDragging) return;
		soulEquipDialog.startDragFromBackpack(dinoInfo);
		isDragging = true;
		icon.sprite = null;
		background.sprite = bgOff;
	}

	public void tapDinoIcon(GameObject go){
		// A tap opens the speed-up flow only while the equip cooldown is still running.
		if(dinoInfo.startEquipCDTime > 0 && dinoInfo.startEquipCDTime + dbManager.equipDinoCD > DatabaseManager.now){
			soulEquipDialog.speedUpCD(dinoInfo.id);
		}
	}
}
