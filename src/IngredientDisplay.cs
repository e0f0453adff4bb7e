/*
 * Shows one ingredient slot either as an unlocked item with an enabled or disabled indicator
 * sprite, or as a lock icon. setIngredientInfo stores the state and redraws, and show redraws as
 * well. initialize must run first to find the child objects, and it leaves the slot hidden.
 */
using UnityEngine;
using System.Timers;

public class IngredientDisplay : UIIcon {

	// components
	public ItemDisplay item;
	SpriteRenderer indicatorSpriteRenderer;
	UIIcon locked;
	/// <summary>
	/// Index 0 is used when enabled and index 1 when disabled, so at least two sprites are needed.
	/// </summary>
	public Sprite[] indicatorSprite;

	// data
	ItemInfoObject itemInfo;
	bool isUnlock;
	bool isEnable;

	// Initialize
	public void initialize() {
		if (item==null) {
			item = transform.Find ("ItemDisplay").GetComponent<ItemDisplay>();
		}
		// Looked up by child name only when no ItemDisplay was assigned in the inspector.
		item.initialize(true, false); // shadow: true, clickable: false
		indicatorSpriteRenderer = transform.Find("Indicator").GetComponent<SpriteRenderer>();
		locked = transform.Find("Lock").GetComponent<UIIcon>();
		
		hide();
	}

	// Function
	void updateInfo() {
		if (isUnlock) {
			item.setItem (itemInfo);
			if (isEnable) {
				indicatorSpriteRenderer.sprite = indicatorSprite[0];
			} else {
				indicatorSpriteRenderer.sprite = indicatorSprite[1];
			}

			item.show();
			locked.hide();
		} else {
			item.hide();
			// A locked slot shows no indicator at all.
			indicatorSpriteRenderer.sprite = null;
			locked.show();
		}
	}

	public void setIngredientInfo(ItemInfoObject itemInfo, bool isUnlock, bool isEnable) {
		this.itemInfo = itemInfo;
		this.isUnlock = isUnlock;
		this.isEnable = isEnable;

		updateInfo();
	}

	public override void show() {
		updateInfo();
		base.show();
	}

	public override void hide() {
		// Item and lock are hidden explicitly before the base hide.
		item.hide();
		locked.hide();
		base.hide();

	}

	public override void setCutoff (bool _cutoff, Vector4 _cutoffArea){
		item.setCutoff(_cutoff, _cutoffArea);
		locked.setCutoff(_cutoff, _cutoffArea);
		base.setCutoff(_cutoff, _cutoffArea);
	}


}
