/*
 * A popup where the player picks the secondary soul filter, either an ability category or a set.
 * initialize labels and wires the category buttons, the set list, the two page toggles and cancel,
 * blocks touches on the popup body, and then hides it. open is a coroutine: it stores the incoming
 * filter and shows the bubble. It polls anyBtnPressed each frame until cancel, a category button
 * or a set choice turns it on, then hides and passes curFilter to the callback. When the dialog's
 * main filter is not dino, only the set page is used and the toggles stay hidden.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class SoulFilterBubble : UIIcon
{
	#region Manager
	[Header("---- Managers -------------------------------------")]
	public SoulEquipDialog soulEquipDialog;
	DatabaseManager dbManager;
	CameraControl cameraCtrl;
	#endregion

	#region General Component
	[Header("---- General Components ---------------------------")]
	public UIButton cancelBtn;
	#endregion

	#region Ability category filter
	[Header("---- Ability category filters ---------------------")]
	public UIButton abilityToggleBtn;
	public UIIcon abilityDot;
	public UIIcon abilityFilterPage;
	public SoulFilterBtn[] abilityFilterBtns;
	#endregion

	#region Set filters
	[Header("---- Set filters ----------------------------------")]
	public UIButton setToggleBtn;
	public UIIcon setDot;
	public UIIcon setFilterPage;
	public SetRecommendScrollAdder setScrollAdder;
	#endregion
	
	#region Data
	[Header("---- Data -----------------------------------------")]
	public SoulEquipDialog.AbilityAndSetFilter curFilter;
	/// <summary>
	/// toggleBtnPressed casts a toggle button's UIButton.id to this enum, so those ids must be 0
	/// for ability and 1 for set.
	/// </summary>
	enum Pages
	{
		ability,
		set
	}
	Pages curPage;
	#endregion

	// Coroutine
	CoroutineUtility.Trigger anyBtnPressed = new CoroutineUtility.Trigger();

	public void initialize(SoulEquipDialog soulEquipDialog)
	{
		dbManager = DatabaseManager.getRuntime();
		cameraCtrl = CameraControl.getRuntime();

		this.soulEquipDialog = soulEquipDialog;

		// Must be in the same order as abilityFilterBtns and at least as long. The final empty
		// entry is the "all" button, which the set-page branch of updateInfo addresses as the last
		// button.
		string[] types = {
			"士兵回復",
			"士兵攻擊",
			"士兵減傷",
			"士兵速度",
			"恐龍回復",
			"恐龍攻擊",
			"恐龍減傷",
			"恐龍速度",
			"弱化建築",
            "特殊效果",
            string.Empty
		};

		for (int i = 0; i < abilityFilterBtns.Length; ++i) {
			abilityFilterBtns[i].initialize(this, types[i]);
		}

		setScrollAdder.initializingAdder(soulEquipDialog);

		// Set the labels for the filters
		transform.Find("Title").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "soulEquip", "filterTitle"));
		abilityToggleBtn.transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "soulEquip", "catagory", "toggle"));
		setToggleBtn.transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "soulEquip", "set", "toggle"));
		UILabel.centerWithIcon(abilityToggleBtn.transform.Find("checkbox").GetComponent<UIIcon>(), 
		                       abilityToggleBtn.transform.Find("Label").GetComponent<UILabel>(), 
		                       abilityToggleBtn.transform.position + Vector3.back * 0.1f, 0.08f);
		UILabel.centerWithIcon(setToggleBtn.transform.Find("checkbox").GetComponent<UIIcon>(), 
		                       setToggleBtn.transform.Find("Label").GetComponent<UILabel>(), 
		                       setToggleBtn.transform.position + Vector3.back * 0.1f, 0.08f);

		// Event Initialization
		// Cancel
		UIEventListener uiListener = cancelBtn.GetComponent<UIEventListener>();
		uiListener.OnTapDelegateList += anyBtnPressed.turnOn;
		uiListener.OnPressEndDelegateList += anyBtnPressed.turnOn;

		// Toggle
		uiListener = abilityToggleBtn.GetComponent<UIEventListener>();
		uiListener.OnTapDelegateList += toggleBtnPressed;
		uiListener.OnPressEndDelegateList += toggleBtnPressed;

		uiListener = setToggleBtn.GetComponent<UIEventListener>();
		uiListener.OnTapDelegateList += toggleBtnPressed;
		uiListener.OnPressEndDelegateList += toggleBtnPressed;

		// Anti-click
		uiListener = GetComponent<UIEventListener>();
		uiListener.OnTouchStartDelegateList += UIEventListener.blockTouchStartEvent;
		uiListener.OnPressStartDelegateList += UIEventListener.blockPressStartEvent;
		uiListener.OnDragStartDelegateList += UIEventListener.blockDragEvent;
		uiListener.OnTapDelegateList += UIEventListener.blockTapEvent;
		uiListener.OnPressEndDelegateList += UIEventListener.blockPressEndEvent;
		uiListener.OnDeepPressDelegateList += UIEventListener.blockDeepPressEvent;

		// The popup starts hidden; the overridden hide also hides both pages, the toggles and the
		// dots.
		hide();
	}

	public IEnumerator open(SoulEquipDialog.AbilityAndSetFilter filter, Action<SoulEquipDialog.AbilityAndSetFilter> res)
	{
		this.curFilter = filter;
		// A non-dino main filter forces the set page. Otherwise curPage keeps whichever page was
		// last chosen.
		if (soulEquipDialog.filter != SoulEquipDialog.FilterType.dino)
			curPage = Pages.set;

		// Reset before showing so a press from an earlier opening cannot end this one at once.
		anyBtnPressed.reset();
		cameraCtrl.showFilter(-6f);
		show();

		while (true) {
			if (anyBtnPressed.isOn()) {
				break;
			}

			// Waits one frame between checks of the trigger.
			yield return null;
		}
		
		hide();
		cameraCtrl.showFilter(-5f);
		// Cancel only turns the trigger on, so curFilter comes back unchanged unless a category or
		// a set was chosen.
		res(curFilter);
	}
	
	private void updateInfo()
	{
		if (curPage == Pages.ability) {
			for (int i = 0; i < abilityFilterBtns.Length; ++i) {
				// && binds tighter than ||. A button is disabled when the filter is none and it is
				// the empty "all" button, or when the filter is ability and the category matches.
				if (curFilter.type == SoulEquipDialog.AbilityAndSetFilter.Type.none && string.IsNullOrEmpty(abilityFilterBtns[i].type) || 
					curFilter.type == SoulEquipDialog.AbilityAndSetFilter.Type.ability && abilityFilterBtns[i].type == curFilter.abilityCategory) {
					abilityFilterBtns[i].btn.enabled = false;
				} else {
					abilityFilterBtns[i].btn.enabled = true;
				}
			}

			abilityFilterPage.show();
			setFilterPage.hide();

			if (soulEquipDialog.filter != SoulEquipDialog.FilterType.dino) {
				abilityToggleBtn.hide();
				abilityDot.hide();
				setToggleBtn.hide();
				setDot.hide();
			} else {
				abilityToggleBtn.show();
				abilityDot.show();
				setToggleBtn.show();
				setDot.hide();
			}
		} else {		// setPage
			if (curFilter.type == SoulEquipDialog.AbilityAndSetFilter.Type.none) {
				// On the set page only the last ("all") button's enabled state is refreshed.
				abilityFilterBtns[abilityFilterBtns.Length-1].btn.enabled = false;
			} else {
				abilityFilterBtns[abilityFilterBtns.Length-1].btn.enabled = true;
			}

			// The set list is refreshed each time the set page is drawn.
			setScrollAdder.updateInfo();
			setFilterPage.show();
			abilityFilterPage.hide();

			if (soulEquipDialog.filter != SoulEquipDialog.FilterType.dino) {
				abilityToggleBtn.hide();
				abilityDot.hide();
				setToggleBtn.hide();
				setDot.hide();
			} else {
				abilityToggleBtn.show();
				abilityDot.hide();
				setToggleBtn.show();
				setDot.show();
			}
		}
	}

	public override void show ()
	{
		// The page state is applied before the base show makes the popup visible.
		updateInfo();
		base.show();
	}

	public override void hide ()
	{
		abilityToggleBtn.hide();
		abilityDot.hide();
		abilityFilterPage.hide();
		setToggleBtn.hide();
		setDot.hide();
		setFilterPage.hide();

		base.hide();
	}

	public void toggleBtnPressed(GameObject go)
	{
		// Choosing the page already shown does nothing.
		Pages id = (Pages)go.GetComponent<UIButton>().id;
		if (id != curPage) {
			curPage = id;
			updateInfo();
		}
	}

	public void onCategoryBtnPressed(string category)
	{
		// Choosing "all" sets the type to none and leaves the old abilityCategory in place.
		if (string.IsNullOrEmpty(category))
			curFilter.type = SoulEquipDialog.AbilityAndSetFilter.Type.none;
		else {
			curFilter.type = SoulEquipDialog.AbilityAndSetFilter.Type.ability;
			curFilter.abilityCategory = category;
		}
		anyBtnPressed.turnOn();
	}

	/// <summary>
	/// Called with the chosen set id; it makes the filter a set filter and ends the waiting loop in
	/// open.
	/// </summary>
	public void onSetBtnPressed(int setID)
	{
		curFilter.type = SoulEquipDialog.AbilityAndSetFilter.Type.set;
		curFilter.setID = setID;
		anyBtnPressed.turnOn();
	}
}
