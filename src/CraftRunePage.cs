/*
 * Lets the player drag a rune recipe from a scroll list into a merge area, shows the two required
 * rune icons and the discounted coin cost, and plays the upgrade animation. The scroll adder
 * receives this page and calls startDragging. Update tints the slot backgrounds while the dragged
 * item hovers over the area, and releaseRecipe either stores it as currentRecipe or clears the
 * page. The confirm button opens the upgradeRune dialog, and upgradeRuneAnim then holds
 * isAnimating on both this page and EvoWorkshopDialog until reset clears it. Update compares
 * currentRecipe and isAnimating with their values from the previous frame and refreshes the
 * confirm button only when either changes.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class CraftRunePage : UIIcon 
{
	// Cached variables
	DatabaseManager dbManager;
	EvoWorkshopDialog evoWorkshopDialog;
	
	BoxCollider2D acceptRecipeArea;
	SpriteRenderer requiredRune1;
	SpriteRenderer requiredRune2;
	SpriteRenderer resultRune;
	SpriteRenderer runeBG1;
	SpriteRenderer runeBG2;
	UIButton confirmBtn;
	UIIcon coinIcon;
	TextMeshEx coinLabel;

	UpgradeRuneAnim anim;

	Sprite runeBGempty;
	Sprite runeBGred;
	Sprite runeBGgreen;
	Sprite runeBGyellow;

	ItemStaticInfoObject draggingItem;
	/// <summary>
	/// Starts as a fresh object rather than null, so the first Update sees a change even when
	/// currentRecipe is null and sets the button state once.
	/// </summary>
	ItemStaticInfoObject prvRecipe = new ItemStaticInfoObject();
	
	bool prvAnimating;

	public bool isDraging
	{
		get
		{
			return draggingItem != null;
		}
	}
	
	// readay to set runes to be reforged
	public bool isReady
	{
		get
		{
			return (currentRecipe != null && !isAnimating);
		}
	}
	
	// use isAnimating to disable ui event (the status while tapped and animating)
	public bool isAnimating; // is upgrading a rune (play animation)

	// if userPressed confirmButton, currentRecipe shall be the target after confirmation...
	public ItemStaticInfoObject currentRecipe;

	// initialize the page
	public void initialize()
	{
		dbManager = DatabaseManager.getRuntime();
		evoWorkshopDialog = transform.parent.GetComponent<EvoWorkshopDialog>();
		
		// The parent must carry an EvoWorkshopDialog whose houseDialogs supplies the upgrade
		// dialog that the confirm button opens.
		HouseDialogs houseDialogs = transform.parent.GetComponent<EvoWorkshopDialog>().houseDialogs;

		// acceptRecipeArea
		acceptRecipeArea = transform.Find("RuneMergeArea").GetComponent<BoxCollider2D>();

		// Required1
		requiredRune1 = transform.Find("RuneMergeArea/Rune_Required1").GetComponent<SpriteRenderer>();

		// Required2
		requiredRune2 = transform.Find("RuneMergeArea/Rune_Required2").GetComponent<SpriteRenderer>();

		// Result
		resultRune = transform.Find("RuneMergeArea/Rune_Result").GetComponent<SpriteRenderer>();

		// Required1
		runeBG1 = transform.Find("RuneMergeArea/RuneBG_Required1").GetComponent<SpriteRenderer>();

		// Required2
		runeBG2 = transform.Find("RuneMergeArea/RuneBG_Required2").GetComponent<SpriteRenderer>();
		
		// Confirm
		confirmBtn = transform.Find("RuneMergeArea/Confirm").GetComponent<UIButton>();
		
		// CoinIcon
		coinIcon = confirmBtn.transform.Find("Gold_Small").GetComponent<UIIcon>();
		
		// CoinLabel
		coinLabel = confirmBtn.transform.Find("Label").GetComponent<TextMeshEx>();
		
		anim = transform.Find("RuneMergeArea/RuneUpgradeAnim").GetComponent<UpgradeRuneAnim>();

		//scrollfield
		transform.Find("RuneBG/ScrollField").GetComponent<RuneRecipeScrollAdder>().initializingAdder(this);

		// Get the sprites
		runeBGempty = Resources.Load<Sprite>("UI/HouseDialog/Textures/RuneBG_2");
		runeBGred = Resources.Load<Sprite>("UI/HouseDialog/Textures/RuneBG_4");
		runeBGgreen = Resources.Load<Sprite>("UI/HouseDialog/Textures/RuneBG_5");
		runeBGyellow = Resources.Load<Sprite>("UI/HouseDialog/Textures/RuneBG_6");

		// Set labels
		transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "craftRune", "upgradeFormula"));
		confirmBtn.transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "craftRune", "upgrade"));

		// Subscribe dialog functions
		UIEventListener listener = confirmBtn.GetComponent<UIEventListener>();
		// Confirm does not upgrade here; it turns on the upgrade dialog.
		listener.OnTapDelegateList += houseDialogs.upgradeRune.turnOn;
		listener.OnPressEndDelegateList += houseDialogs.upgradeRune.turnOn;

		hide();
	}
	
	void Update()
	{
		// Update does nothing until initialize has set dbManager.
		if (dbManager == null)
		{
			return;
		}
		
		// Background colour follows the dragged item's type while the pointer is over the merge
		// area: below 120, 120 to 139, and 140 and above each pick their own sprite; otherwise
		// both slots show the empty background.
		if (draggingItem != null && acceptRecipeArea.OverlapPoint(CameraControl.convertMousePositionToWorld(Input.mousePosition, 0.0f)))
		{
			if (draggingItem.type < 120) // redbg, red items
			{
				runeBG1.sprite = runeBGred;
				runeBG2.sprite = runeBGred;
			}
			else if (draggingItem.type < 140) // greenbg, green items
			{
				runeBG1.sprite = runeBGgreen;
				runeBG2.sprite = runeBGgreen;
			}
			else // yellowbg, yellow items
			{
				runeBG1.sprite = runeBGyellow;
				runeBG2.sprite = runeBGyellow;
			}
		}
		else
		{
			runeBG1.sprite = runeBGempty;
			runeBG2.sprite = runeBGempty;
		}

		// Reference comparison, so only a switch to another object or to null counts as a change.
		if (!object.ReferenceEquals(currentRecipe, prvRecipe) || isAnimating != prvAnimating)
		{
			prvRecipe = currentRecipe;
			prvAnimating = isAnimating;
			
			if (currentRecipe == null || isAnimating)
			{
				disableLabeledButton(confirmBtn);
			}
			else
			{
				enableLabeledButton(confirmBtn);
			}
		}
	}

	void disableLabeledButton(UIButton btn)
	{
		btn.enabled = false;
		// The coin icon dimmed here is always the page's own, whichever button is passed.
		btn.transform.Find("Label").GetComponent<TextMesh>().color = new Color(1.0f, 1.0f, 1.0f, 0.5f);
		coinIcon.GetComponent<SpriteRenderer>().color = new Color(1.0f, 1.0f, 1.0f, 0.5f);
	}

	void enableLabeledButton(UIButton btn)
	{
		btn.enabled = true;
		btn.transform.Find("Label").GetComponent<TextMesh>().color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
		coinIcon.GetComponent<SpriteRenderer>().color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
	}

	// start dragging the icon
	public void startDragging(ItemStaticInfoObject target)
	{
		// A drag cannot start while the upgrade animation runs.
		if (isAnimating)
		{
			return;
		}
		
		draggingItem = target;
		currentRecipe = null;

		requiredRune1.sprite = null;
		requiredRune2.sprite = null;

		runeBG1.sprite = runeBGempty;
		runeBG2.sprite = runeBGempty;

		coinLabel.setText(dbManager.localeString("dialogs", "craftRune", "upgrade"));
		// Puts the label back where it sits without the coin icon, undoing centerWithIcon from an
		// earlier drop.
		coinLabel.transform.localPosition = Vector3.back * 0.1f;
		
		coinIcon.hide();

		disableLabeledButton(confirmBtn);
	}

	// release the dragging item icon
	public void releaseRecipe()
	{
		if (draggingItem == null)
		{
			return;
		}

		// Drag to required box - check which required box it is from...
		if (acceptRecipeArea.OverlapPoint(CameraControl.convertMousePositionToWorld(Input.mousePosition, 0.0f)))
		{
			// Set required rune icons
			requiredRune1.sprite = dbManager.getItemIcon(draggingItem.id - 1);
			requiredRune2.sprite = requiredRune1.sprite;
			
			// Set reference
			currentRecipe = draggingItem;

			SFXspeaker.play(gameObject, "runes_mosaic", 1.0f);
			
			// Show cost
			int coin = Mathf.FloorToInt(dbManager.runeCraftingCosts[draggingItem.level]
			                            * (1.0f - GuildStaticSkillInfoObject.getGuildStaticSkillInfo(GuildSkillList.RuneCraftingDiscount, dbManager, dbManager.guildSummary).effect));
			coinLabel.setText(string.Format("<color=#ffc600ff>{0}<color>", coin));
			
			coinIcon.show();
			// Centers the coin icon and the amount together on the button.
			UILabel.centerWithIcon(coinIcon, coinLabel.GetComponent<UILabel>(), confirmBtn.transform.position + Vector3.back * 0.1f, 0.08f);
			
			// enable confirm button
			enableLabeledButton(confirmBtn);
		}
		else
		{
			// Clear
			reset();
		}

		// Cleared in both cases so that the next Update stops tinting.
		draggingItem = null;
	}

	void reset()
	{
		reset(true);
	}

	/// <summary>
	/// Stops any running upgradeRuneAnim and releases the animating flags on this page and the
	/// dialog. With false, the recipe, the required icons and the cost stay in place.
	/// </summary>
	void reset(bool isResetCurrent)
	{
		StopAllCoroutines();
		isAnimating = false;
		evoWorkshopDialog.isAnimating = false;
		
		if (isResetCurrent)
		{
			// Clear
			currentRecipe = null;
			requiredRune1.sprite = null;
			requiredRune2.sprite = null;
			resultRune.sprite = null;

			runeBG1.sprite = runeBGempty;
			runeBG2.sprite = runeBGempty;
			
			coinLabel.setText(dbManager.localeString("dialogs", "craftRune", "upgrade"));
			coinLabel.transform.localPosition = Vector3.back * 0.1f;
			
			coinIcon.hide();	

			disableLabeledButton(confirmBtn);
		}
	}
	
	/// <summary>
	/// Coroutine that needs currentRecipe to be set. A success waits 2.6 s, swaps the required
	/// icons for the result icon, waits 1.2 s more and then clears the whole page. A failure waits
	/// 3.3 s in total, clears only the result icon and keeps the recipe and its cost on the page.
	/// </summary>
	public IEnumerator upgradeRuneAnim(bool isSuccess)
	{
		isAnimating = true;
		evoWorkshopDialog.isAnimating = true;

		anim.start(isSuccess);
		
		if (isSuccess)
		{
			yield return new WaitForSeconds(2.6f);
			
			requiredRune1.sprite = null;
			requiredRune2.sprite = null;
			resultRune.sprite = dbManager.getItemIcon(currentRecipe.type + currentRecipe.level - 1);

			yield return new WaitForSeconds(1.2f);
		}
		else
		{
			yield return new WaitForSeconds(3.2f);
			
			resultRune.sprite = null;

			yield return new WaitForSeconds(0.1f);
		}

		reset(isSuccess);
	}

///////////////////////
//	UIObject Methods
//////////////////////
	public override void show()
	{
		// Reset
		reset();
	
		// Showing always starts from an empty page.
		base.show();
	}
	
	public override void hide()
	{
		// Reset
		reset();
		
		// Stops the animation object too, since reset only stops this page's own coroutines.
		anim.stop();
		
		coinIcon.hide();

		base.hide();
	}

}
