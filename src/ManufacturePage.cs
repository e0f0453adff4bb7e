/*
 * Runs the recipe panel of the workshop dialog, where a formula is dragged from a scrolling list
 * into a merge area and then produced. A formula is dragged in with startDragging and dropped with
 * releaseRecipe. Update lights the slot glows while the drag is over the drop area. It also
 * enables the produce button only when a recipe is placed and no animation runs. productFomulaAnim
 * plays the result, then reset clears the slots, syncs the sorting label and empty hint, and
 * refreshes the list. The animation flag is mirrored on the parent dialog.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ManufacturePage : UIIcon {
	/// <summary>
	/// Each member name other than its numeric value is used as the locale key for the sorting
	/// button label in reset.
	/// </summary>
	public enum SortingCatalog : int {
		none = 0,

		healDinoBloodBook = 3510,
		attackReelBook = 3515,
		speedReelBook = 3520,
		soldierATKReelBook = 3525,
		fearReelBook = 3530,
		addBlueBallBook = 3535,
		addRedBallBook = 3540,
		addTimeReelBook = 3545,
		callCubShielderBook = 3550,
		callBomberBook = 3555,
		callPriestBook = 3560,
		callGuardianBook = 3565,
		callWarlockBook = 3570,
		callWarHornBook = 3575
	}

	private DatabaseManager dbManager;
	private EvoWorkshopDialog evoWorkshopDialog;

	private FormulaScrollAdder formulaScrollAdder;
	private SortingSelectBubble sortingSelectBubble;

	private BoxCollider2D acceptRecipeArea;
	public ItemDisplay[] formulaRequireds;
	public ItemDisplay resultBattleItem;
	private UIButton manufactureBtn;
	private TextMeshEx manufactureLabel;
	private TextMeshEx sortingButtonLabel;
	private UILabel emptyHint;
	public SpriteRenderer[] requirementGlows;

	private ProducBattleItemAnim anim;

	public bool isDraging {
		get {
			return (draggingItem != null);
		}
	}

	/// <summary>
	/// True only while a dropped recipe is in place and no production animation is playing.
	/// </summary>
	public bool isReady {
		get {
			return (currentRecipe != null) && !isAnimating;
		}
	}

	public bool isAnimating;
	public FormulaInfoObject currentRecipe;
	public SortingCatalog sortingOption;

	/// <summary>
	/// Starts as a fresh object rather than null, so the first Update sees currentRecipe (null) as
	/// changed and sets the button state.
	/// </summary>
	FormulaInfoObject prvRecipe = new FormulaInfoObject();
	FormulaInfoObject draggingItem;
	bool prvAnimating;

	public void initialize() {
		dbManager = DatabaseManager.getRuntime();
		evoWorkshopDialog = transform.parent.GetComponent<EvoWorkshopDialog>();


		formulaScrollAdder = transform.Find("FormulaBG/ScrollField").GetComponent<FormulaScrollAdder>();
		formulaScrollAdder.initializingAdder(this);

		sortingSelectBubble = transform.Find("SortingSelectBubble").GetComponent<SortingSelectBubble>();
		sortingSelectBubble.initialize(this);


		HouseDialogs houseDialogs = transform.parent.GetComponent<EvoWorkshopDialog>().houseDialogs;

		acceptRecipeArea = transform.Find("FormulaMergeArea").GetComponent<BoxCollider2D>();
		manufactureBtn = transform.Find("FormulaMergeArea/Confirm").GetComponent<UIButton>();
		sortingButtonLabel = transform.Find("SortingButton/Label").GetComponent<TextMeshEx>();

		emptyHint = transform.Find("FormulaBG/EmptyHint").GetComponent<UILabel>();

		foreach (ItemDisplay formulaRequired in formulaRequireds) {
			formulaRequired.initialize(false, false);
		}
		resultBattleItem.initialize(true, false);
		

		anim = transform.Find("FormulaMergeArea/ProductBattleItemAnim").GetComponent<ProducBattleItemAnim>();

		transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "battleItem", "upgradeFormula"));
		manufactureBtn.transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "battleItem", "product"));
		emptyHint.GetComponent<TextMeshEx>().setText(
			dbManager.localeString("dialogs", "battleItem", "formulaSelect", "emptyHint")
		);


		UIEventListener uiEventListener;

		uiEventListener = transform.Find("SortingButton").GetComponent<UIEventListener>();
		uiEventListener.OnTapDelegateList += showSortingSelect;
		uiEventListener.OnPressEndDelegateList += showSortingSelect;

		uiEventListener = manufactureBtn.GetComponent<UIEventListener>();
		// Both tap and press-end are wired, so either gesture on the produce button calls the
		// manufacture dialog's turnOn.
		uiEventListener.OnTapDelegateList += houseDialogs.manufacture.turnOn;
		uiEventListener.OnPressEndDelegateList += houseDialogs.manufacture.turnOn;

		hide();
	}


	void Update() {
		if (dbManager == null) return;

		if (draggingItem != null && acceptRecipeArea.OverlapPoint(CameraControl.convertMousePositionToWorld(Input.mousePosition)) ) {
			showGlows();
		}
		else {
			hideGlows();
		}

		// The button is touched only when the recipe or animation flag changes, not every frame.
		if (currentRecipe != prvRecipe || isAnimating != prvAnimating) {
			prvRecipe = currentRecipe;
			prvAnimating = isAnimating;
			
			if (currentRecipe == null || isAnimating) {
				disableLabeledButton(manufactureBtn);
			}
			else {
				enableLabeledButton(manufactureBtn);
			}
		}
	}

	void disableLabeledButton(UIButton btn) {
		btn.enabled = false;
		btn.transform.Find("Label").GetComponent<TextMesh>().color = new Color(1f, 1f, 1f, 0.5f);
	}

	void enableLabeledButton(UIButton btn) {
		btn.enabled = true;
		btn.transform.Find("Label").GetComponent<TextMesh>().color = new Color(1f, 1f, 1f, 1f);
	}


	/// <summary>
	/// A drag started during the production animation is ignored; otherwise any placed recipe is
	/// cleared so the slots are empty while dragging.
	/// </summary>
	public void startDragging(FormulaInfoObject target) {
		// if in charging status, stop dragging
		if (isAnimating) return;

		draggingItem = target;

		currentRecipe = null;
		foreach (ItemDisplay formulaRequired in formulaRequireds) {
			formulaRequired.hide();
		}
		resultBattleItem.hide();
		disableLabeledButton(manufactureBtn);
	}


	public void releaseRecipe() {
		// nothing being dragged ? skip
		if (draggingItem == null) return;

		// The drop counts only if the pointer's world position lies inside the merge area's
		// collider; any other drop resets the panel.
		if (acceptRecipeArea.OverlapPoint(CameraControl.convertMousePositionToWorld(Input.mousePosition)) ) {

			currentRecipe = draggingItem;

			// if insert this recipe, then show componets
			for (int i = 0; i < formulaRequireds.Length; i++) {
				formulaRequireds[i].setItem(
					new ItemInfoObject(currentRecipe.ingredientsId[i], 0, 1f)
				);
				formulaRequireds[i].show();
			}
			resultBattleItem.hide();

			enableLabeledButton(manufactureBtn);

			SFXspeaker.play(gameObject, "runes_mosaic", 1f);

		} else {
			// not inserted, then back to origin
			reset();
		}

		// Cleared on both paths, so a second release with no new drag does nothing.
		draggingItem = null;
	}

	void reset() {
		// Stops coroutines on this component and clears both animation flags, so the page and the
		// dialog are not left marked as animating.
		StopAllCoroutines();
		isAnimating = false;
		evoWorkshopDialog.isAnimating = false;
		currentRecipe = null;

		foreach (ItemDisplay formulaRequired in formulaRequireds) {
			formulaRequired.hide();
		}
		resultBattleItem.hide();

		sortingButtonLabel.setText(
			dbManager.localeString("dialogs", "battleItem", "formulaSelect", sortingOption.ToString())
		);

		if (sortingOption == SortingCatalog.none) {
			emptyHint.show();
		} else {
			emptyHint.hide();
		}

		disableLabeledButton(manufactureBtn);
		formulaScrollAdder.updateInfo();
	}

	/// <summary>
	/// Needs currentRecipe set, since its product type is compared with the produced item. With the
	/// 2.6 s effect and 1.2 s display, the panel resets 3.8 s after start.
	/// </summary>
	public IEnumerator productFomulaAnim(ItemInfoObject item) {
		isAnimating = true;
		evoWorkshopDialog.isAnimating = true;

		// item.type == currrecipe ? success : supersucess
		bool isSuperSuccess = (item.type != currentRecipe.product.type);
		
		anim.start(isSuperSuccess);
		yield return new WaitForSeconds(2.6f);

		for (int i = 0; i < formulaRequireds.Length; i++)
			formulaRequireds[i].hide();

		resultBattleItem.setItem(item);
		resultBattleItem.show();
		
		yield return new WaitForSeconds(1.2f);
		reset();
	}

	void showSortingSelect(GameObject go) {
		sortingSelectBubble.show();
		GameObject.Find("CameraPivot").GetComponent<CameraControl>()
			.showFilter(sortingSelectBubble.transform.position.z + 0.1f);
	}

	public void sortingFormula(int selectedSort) {
		sortingOption = (SortingCatalog)selectedSort;
		reset();
		closeSortingSelect();
	}

	public void closeSortingSelect() {
		sortingSelectBubble.hide();
		CameraControl.getRuntime().showFilter(-5f);
	}


	public override void show() {
		// Opening the page always starts unsorted, which makes reset show the empty hint.
		sortingOption = SortingCatalog.none;
		reset();
		base.show();
	}

	public override void hide() {
		anim.stop();

		foreach (ItemDisplay formulaRequired in formulaRequireds) {
			formulaRequired.hide();
		}
		resultBattleItem.hide();
		sortingSelectBubble.hide();
		emptyHint.hide();

		hideGlows();

		base.hide();
	}

	void showGlows() {
		for (int i = 0; i < requirementGlows.Length; i++) {
			requirementGlows[i].enabled = true;
		}
	}

	void hideGlows() {
		for (int i = 0; i < requirementGlows.Length; i++) {
			requirementGlows[i].enabled = false;
		}
	}
}
