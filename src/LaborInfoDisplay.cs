/*
 * Wraps a PeopleInfoDisplay card for one villager on the produce edit page and routes the card's
 * buttons, drags and taps back to ProduceEditPage. produceId records the villager's assignment: a
 * positive value that is not a healing shrine means working, and a negative value means free.
 * updateInfo uses that, together with whether a person is set, to choose the empty, working or
 * idle look. The idle look rewires the function button to either kick the villager out or open the
 * healing shrine. initialize must run before anything else, since it creates the card and
 * registers every listener.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using System.Timers;

public class LaborInfoDisplay : UIIcon {

	//--------------------------------------------------
	// Components
	//--------------------------------------------------
	public UIIcon billboard;
	public TextMeshEx billboardContext;
	PeopleInfoDisplay infoDisplay;
	DatabaseManager dbManager;
	ProduceEditPage editPage;	

	/// <summary>
	/// A positive value is an assignment whose last digit minus one indexes editPage.slotDisplays.
	/// switchToIdle sets it to -1.
	/// </summary>
	int produceId;


	//--------------------------------------------------
	// Initialize
	//--------------------------------------------------

	public void initialize(ProduceEditPage editPage) {
		dbManager = DatabaseManager.getRuntime();
		this.editPage = editPage;
		
		
		// Created without a parent, then reparented under this display at its local origin.
		infoDisplay = PeopleInfoDisplay.Create(null, PeopleInfoDisplay.Type.Simple, PeopleInfoDisplay.DataType.People);
		addChild(infoDisplay);
		infoDisplay.transform.parent = this.transform;
		infoDisplay.transform.localPosition = Vector3.zero;
		
		
		// A villager drag both starts the labor drag and hides any open ability info.
		infoDisplay.simpleVillagerEventListener.OnDragStartDelegateList += startDraggingLabor;
		infoDisplay.simpleVillagerEventListener.OnDragStartDelegateList += delegate(GameObject x, Vector2 y) { 
			editPage.hideAbilityInfo();
		};
		// The simple and complete layouts each have a stamina button, and both share one handler.
		infoDisplay.simpleAddStaminaBtnEventListener.OnTapDelegateList += fillStamina;
		infoDisplay.simpleAddStaminaBtnEventListener.OnPressEndDelegateList += fillStamina;
		infoDisplay.completeAddStaminaBtnEventListener.OnTapDelegateList += fillStamina;
		infoDisplay.completeAddStaminaBtnEventListener.OnPressEndDelegateList += fillStamina;
		infoDisplay.equipBtnEventListener.OnTapDelegateList += onDetailBtnPressed;
		infoDisplay.equipBtnEventListener.OnPressEndDelegateList += onDetailBtnPressed;
		infoDisplay.completeProfessionIconEventListener.OnTouchStartDelegateList += onPressProfessionIcon;
		infoDisplay.simpleProfessionIconEventListener.OnTouchStartDelegateList += onPressProfessionIcon;
		infoDisplay.completeProfessionIconEventListener.OnDragStartDelegateList += delegate(GameObject x, Vector2 y) { 
			editPage.hideAbilityInfo();
		};
		infoDisplay.simpleProfessionIconEventListener.OnDragStartDelegateList += delegate(GameObject x, Vector2 y) { 
			editPage.hideAbilityInfo();
		};
		infoDisplay.simpleCostTapUnlockEventListener.OnTapDelegateList += onPressUnlockBtn;
		infoDisplay.simpleDirectTapUnlockEventListener.OnTapDelegateList += onPressUnlockBtn;
		infoDisplay.completeCostTapUnlockEventListener.OnTapDelegateList += onPressUnlockBtn;
		infoDisplay.completeDirectTapUnlockEventListener.OnTapDelegateList += onPressUnlockBtn;

		hide();
	}


	//--------------------------------------------------
	// Function
	//--------------------------------------------------

	public void setPeople(People people, int produceId) {
		this.produceId = produceId;
		infoDisplay.setPeople(people);
		updateInfo();
	}

	public void updateInfo() {
		// Checks run in order: no person, then working, then the shrine case, then the idle test.
		if (infoDisplay.getPeople()==null ) {
			onEmpty();
		} else if (produceId>0 && !TribalInfoObject.isInHealingShrine(produceId)) {
			startWorking();
		} else {
			if (TribalInfoObject.isInHealingShrine(produceId)) {
				onIdle();
			} else {
			// C# remainder keeps the dividend's sign. produceId 23 gives index 2. produceId 20 and
			// -1 give -1 and -2, which count as idle. If the indexed slot is not idling, no look
			// is applied and the card keeps its current state.
			int buildingInd = produceId%10-1;
			if ((buildingInd>=0 && editPage.slotDisplays[buildingInd].isIdling()) || buildingInd<0) {
				onIdle();
				}
			}
		}
	}

	void startDraggingLabor(GameObject go, Vector2 delta) {
		if (isWorkable()) {
			infoDisplay.hideVillager();
			editPage.startDraggingLabor(this);
		}
	}

	void startWorking() {
		infoDisplay.setFunctionBtnEnabled(false);
		infoDisplay.setFunctionBtnText(dbManager.localeString("dialogs", "barrack", "kickOut"));
		infoDisplay.setAddStaminaBtnEnabled(false);
		billboard.show();
		// The billboard text is the localized area name keyed by produceId.
		billboardContext.GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "produceArea", produceId));
		Vector3 pos = billboard.transform.localPosition;
		// Offsets differ because the complete and simple layouts place the billboard differently.
		if (infoDisplay.getType()==PeopleInfoDisplay.Type.Complete) {
			pos.x = 0.8f;
			pos.y = -1.15f;	
		} else {
			pos.x = 0.47f;
			pos.y = -1.131f;	
		}
		billboard.transform.localPosition = pos;
		infoDisplay.hideVillager();	
	}

	void kickOutBtnPressed(GameObject go) {
		editPage.kickOutLabor(infoDisplay.getPeople());
	}

	void onDetailBtnPressed(GameObject go) {
		editPage.onDetailBtnPressed(infoDisplay.getPeople().id);
	}

	public void onPressProfessionIcon(GameObject go) {
		editPage.showProfessionInfo(infoDisplay.getPeople().profession, go.transform.position);
	}

	public void onPressUnlockBtn(GameObject go) {
		editPage.unlockSelectDisplay = infoDisplay;
		editPage.onPressUnlockBtn();
	}

	void fillStamina(GameObject go) {
		// Honey is deducted and stamina refilled locally before the server call starts. If honey
		// is short, the player is sent to the apiary instead.
		if(dbManager.tribeInfo.honey >= dbManager.peopleFullStaminaHoneyCost){
			List<int> peopleIds = new List<int>();
			peopleIds.Add(infoDisplay.getPeople().id);
			infoDisplay.getPeople().refillStamina();
			dbManager.tribeInfo.honey -= dbManager.peopleFullStaminaHoneyCost;
			StartCoroutine(DBCpeopleFillStaminaExt.peopleFillStamina(dbManager, peopleIds));
		} else {
			editPage.moveToApiary();
		}
	}

	void moveToHealingShrine(GameObject go) {
		editPage.moveToHospital();
	}
	void onIdle() {
		billboard.hide();
		infoDisplay.showVillager();

		infoDisplay.setFunctionBtnEnabled(true);
		// Both lists are cleared before adding a handler, so repeated onIdle calls do not stack
		// handlers.
		infoDisplay.functionBtnEventListener.OnTapDelegateList.Clear();
		infoDisplay.functionBtnEventListener.OnPressEndDelegateList.Clear();
		infoDisplay.setAddStaminaBtnEnabled(true);
		if (TribalInfoObject.isInHealingShrine(produceId)) {
			infoDisplay.functionBtnEventListener.OnTapDelegateList += moveToHealingShrine;
			infoDisplay.functionBtnEventListener.OnPressEndDelegateList += moveToHealingShrine;
			infoDisplay.setFunctionBtnText(dbManager.localeString("dialogs", "healingShrine", "title"));

		} else {
			infoDisplay.functionBtnEventListener.OnTapDelegateList += kickOutBtnPressed;
			infoDisplay.functionBtnEventListener.OnPressEndDelegateList += kickOutBtnPressed;
			infoDisplay.setFunctionBtnText(dbManager.localeString("dialogs", "barrack", "kickOut"));
		}
	}

	void onEmpty() {
		billboard.hide();
		infoDisplay.hideVillager();
	}

	bool isWorkable() {
		// produceId must be negative, so a card with produceId 0 cannot be dragged either.
		if (infoDisplay.getDataType() != PeopleInfoDisplay.DataType.Empty &&  infoDisplay.getPeople().stamina>0 && produceId<0) {
			return true;
		} 

		return false;
	}

	public void switchToIdle() {
		onIdle();
		// produceId changes after onIdle, so the shrine check inside onIdle still sees the old
		// assignment.
		produceId = -1;
	}

	public void removeEvent() {
		// Removes only the drag and simple profession-icon handlers. Each removeEvent must be
		// paired with one recoverEvent, because calling recoverEvent twice registers the handlers
		// twice.
		infoDisplay.simpleVillagerEventListener.OnDragStartDelegateList -= startDraggingLabor;
		infoDisplay.simpleProfessionIconEventListener.OnTouchStartDelegateList -= onPressProfessionIcon;
	}

	public void recoverEvent() {
		infoDisplay.simpleVillagerEventListener.OnDragStartDelegateList += startDraggingLabor;
		infoDisplay.simpleProfessionIconEventListener.OnTouchStartDelegateList += onPressProfessionIcon;
	}


	public float getDisplayWidth() {
		return infoDisplay.getDisplayWidth();
	}

	public People getPeople() {
		return infoDisplay.getPeople();
	}

	public void setDataType(PeopleInfoDisplay.DataType dataType) {
		infoDisplay.setDataType(dataType);
	}

	public void setDisplayType(PeopleInfoDisplay.Type type) {
		infoDisplay.setType(type);
		updateInfo();
	}

	public void setUnlockInfo(int unlockLevel, int haveWood, int needWood, int haveStone, int needStone, int needSoulgem) {
		infoDisplay.setUnlockInfo(unlockLevel, haveWood, needWood, haveStone, needStone, needSoulgem);
	}

	public override void setCutoff (bool _cutoff, Vector4 _cutoffArea){
		base.setCutoff(_cutoff, _cutoffArea);
		billboard.setCutoff(_cutoff, _cutoffArea);
	}

	public override void show() {
		base.show();
		// Redraws after the base show so the card reflects the current produceId and person.
		updateInfo();
	}

	public override void hide() {
		base.hide();
		infoDisplay.hideVillager();
	}

}
