/*
 * A reusable item slot that picks a background, icon and amount badge from an item's numeric type
 * and shows a description bubble while touched. initialize must run once first: it finds every
 * child by fixed path, optionally hooks touch-start to show the bubble, calls the subclass hook,
 * then hides the whole slot. setItem stores the item and calls updateInfo, which shows exactly one
 * background per matched type range and then picks the amount badge in a separate pass. show
 * re-runs updateInfo, and Update closes the bubble on mouse release, so it stays visible only
 * while held.
 */
using UnityEngine;

public class ItemDisplay : UIIcon
{
	DatabaseManager dbManager;
	UIIcon itemBG;
	SpriteRenderer item;
	UIIcon runeBG;
	SpriteRenderer rune;
	UIIcon dinoFG;
	/// <summary>
	/// The frame sprite as first assigned, kept so skin-frame items can restore it after egg and
	/// skin-select items set the frame's sprite to null.
	/// </summary>
	Sprite dinoFGsprite;
	SpriteRenderer dino;
	UIIcon battleItemBG;
	SpriteRenderer battleItem;
	UIIcon equipmentBG;
	SpriteRenderer equipment;
	UIIcon amountBG;
	UILabel amount;
	UIIcon dinoAmountBG;
	UILabel dinoAmount;
	UIIcon battleItemAmountBG;
	UILabel battleItemAmount;
	/// <summary>
	/// True while the bubble is open; Update uses it to decide whether a mouse release should close
	/// the bubble.
	/// </summary>
	protected bool showingInfo;
	UIIcon infoBubble;
	protected TextMeshEx infoLabel;
	protected ItemInfoObject data;
	/// <summary>
	/// When set, the amount badge is chosen even for an amount of 0 or 1.
	/// </summary>
	bool alwaysShowAmount;

	/// <summary>
	/// Every child path must exist or the GetComponent calls fail; hide runs last because it
	/// touches every found child.
	/// </summary>
	public void initialize(bool showInfo = true, bool alwaysShowAmount = false)
	{
		dbManager = DatabaseManager.getRuntime();
		this.alwaysShowAmount = alwaysShowAmount;
		itemBG = transform.Find("ItemBG").GetComponent<UIIcon>();
		item = transform.Find("ItemBG/Item").GetComponent<SpriteRenderer>();
		runeBG = transform.Find("RuneBG").GetComponent<UIIcon>();
		rune = transform.Find("RuneBG/Rune").GetComponent<SpriteRenderer>();
		dinoFG = transform.Find("DinoFG").GetComponent<UIIcon>();
		dinoFGsprite = dinoFG.GetComponent<SpriteRenderer>().sprite;
		dino = transform.Find("DinoFG/Dino").GetComponent<SpriteRenderer>();
		battleItemBG = transform.Find("BattleItemBG").GetComponent<UIIcon>();
		battleItem = transform.Find("BattleItemBG/BattleItem").GetComponent<SpriteRenderer>();
		equipmentBG = transform.Find("EquipmentBG").GetComponent<UIIcon>();
		equipment = transform.Find("EquipmentBG/Equipment").GetComponent<SpriteRenderer>();
		amountBG = transform.Find("AmountBG").GetComponent<UIIcon>();
		amount = transform.Find("AmountBG/Amount").GetComponent<UILabel>();
		dinoAmountBG = transform.Find("DinoAmountBG").GetComponent<UIIcon>();
		dinoAmount = transform.Find("DinoAmountBG/Amount").GetComponent<UILabel>();
		battleItemAmountBG = transform.Find("BattleItemAmountBG").GetComponent<UIIcon>();
		battleItemAmount = transform.Find("BattleItemAmountBG/Amount").GetComponent<UILabel>();
		infoBubble = transform.Find("ItemInfo").GetComponent<UIIcon>();
		infoLabel = transform.Find("ItemInfo/Label").GetComponent<TextMeshEx>();

		if (showInfo)
		{
			UIEventListener eventListener = GetComponent<UIEventListener>();
			eventListener.OnTouchStartDelegateList += showInfoBubble;
		}

		// The subclass hook runs before hide, so anything a subclass sets up is in place before
		// the slot is hidden.
		initiallizeExtention();
		hide();
	}

	void Update()
	{
		// Bubble is shown on touch start and closed here on left-button release, but only while
		// the slot is not hiding.
		if (!isHiding() && showingInfo && Input.GetMouseButtonUp(0))
		{
			hideInfoBubble();
		}
	}

	/// <summary>
	/// Does nothing with no item, so showing an empty slot leaves all parts hidden by initialize or
	/// hide.
	/// </summary>
	void updateInfo()
	{
		if (data == null)
		{
			return;
		}

		// Ranges are checked in order, so each lower bound is implied by the branch before it;
		// types 6000 to 10000 match no branch and keep the previous sprites and visibility.
		if (data.type < 11)		//bag capacity
		{
			item.sprite = dbManager.getItemIcon (data.type);
			itemBG.show();
			runeBG.hide();
			dinoFG.hide();
			battleItemBG.hide();
			equipmentBG.hide();
		}
		else if (data.type < 100) //other item
		{
			item.sprite = dbManager.getItemIcon (data.type);
			itemBG.show();
			runeBG.hide();
			dinoFG.hide();
			battleItemBG.hide();
			equipmentBG.hide();
		}
		else if (100 <= data.type && data.type < 501)	 //rune
		{
			rune.sprite = dbManager.getItemIcon (data.type);
			itemBG.hide();
			runeBG.show();
			dinoFG.hide();
			battleItemBG.hide();
			equipmentBG.hide();
		}
		else if (data.type < 1000)	//Skin Spine
		{
			item.sprite = dbManager.getItemIcon (data.type);
			itemBG.show();
			runeBG.hide();
			dinoFG.hide();
			battleItemBG.hide();
			equipmentBG.hide();
		}
		else if (data.type < 2000)	//Skin Frame
		{
			// The dino settings index is the type minus 1000, so type 1005 uses dinoSettings[5]
			// and its default skin, padded to five digits.
			int skin = dbManager.dinoSettings[data.type - 1000].defaultSkinId;
			dino.sprite = Resources.Load<Sprite> ("Dino/Icons/DinoPick_No" + skin.ToString("00000"));
			dinoFG.GetComponent<SpriteRenderer>().sprite = dinoFGsprite;
			itemBG.hide();
			runeBG.hide();
			dinoFG.show();
			battleItemBG.hide();
			equipmentBG.hide();
		}
		else if (data.type < 3000)	//Egg
		{
			// Same lookup offset by 2000, but the frame sprite is cleared so only the dino shows.
			int skin = dbManager.dinoSettings[data.type - 2000].defaultSkinId;
			dino.sprite = Resources.Load<Sprite> ("Dino/Icons/DinoPick_No" + skin.ToString("00000"));
			dinoFG.GetComponent<SpriteRenderer>().sprite = null;
			itemBG.hide();
			runeBG.hide();
			dinoFG.show();
			battleItemBG.hide();
			equipmentBG.hide();
		}
		else if (data.type < 4000)	//BattleItem
		{
			battleItem.sprite = dbManager.getItemIcon (data.type);
			itemBG.hide();
			runeBG.hide();
			dinoFG.hide();
			battleItemBG.show();
			equipmentBG.hide();
		}
		else if (data.type < 5001)  //Equipment (5000 for compare equipment window)
		{
			equipment.sprite = dbManager.getItemIcon(data.type);
			// The frame sprite comes from the equipment level looked up by the type as an
			// ItemType.
			equipmentBG.spriteRenderer.sprite = dbManager.getEquipmentFrame( dbManager.peopleEquipmentSettings[(DatabaseManager.ItemType)data.type].level);
			itemBG.hide();
			runeBG.hide();
			dinoFG.hide();
			battleItemBG.hide();
			equipmentBG.show();
		}
		else if( 5001 <= data.type && data.type <= 5999 )
		{
			item.sprite = dbManager.getItemIcon (data.type);
			itemBG.show();
			runeBG.hide();
			dinoFG.hide();
			battleItemBG.hide();
			equipmentBG.hide();
		}
		else if (data.type > 10000) //Skin Select
		{
			// The type itself is the skin id, so 10042 loads "DinoPick_No10042".
			dino.sprite = Resources.Load<Sprite>("Dino/Icons/DinoPick_No" + data.type.ToString("00000"));
			dinoFG.GetComponent<SpriteRenderer>().sprite = null;
			itemBG.hide();
			runeBG.hide();
			dinoFG.show();
			battleItemBG.hide();
			equipmentBG.hide();
		}

		// The badge pass is separate from the background pass; skin-frame items show their count
		// even at amount 1 via the else branch below.
		if (data.amount > 1 ||
			alwaysShowAmount)
		{
			if (1000 <= data.type && data.type < 2000) //DinoSkinFrameItem
			{
				dinoAmount.text = data.amount.ToString();
				amountBG.hide();
				dinoAmountBG.show();
				battleItemAmountBG.hide();
			}
			else if (2000 <= data.type && data.type < 3000) //DinoEggItem
			{
				amountBG.hide();
				dinoAmountBG.hide();
				battleItemAmountBG.hide();
			}
			else if (4111 <= data.type && data.type <= 4353	) //Gold Res
			{
				amount.color = Color.white;
				amount.text = data.amount.ToString();
				amountBG.show();
				dinoAmountBG.hide();
				battleItemAmountBG.hide();			
			}
			else if (3000 <= data.type) //battle item
			{
				battleItemAmount.text = data.amount.ToString();
				amountBG.hide();
				dinoAmountBG.hide();
				battleItemAmountBG.show();
			}
			else if (data.type <= 10000) //resource item
			{
				amount.color = dbManager.getCurrencyColor((DatabaseManager.ItemType)data.type, Color.white);
				amount.text = data.amount.ToString();
				amountBG.show();
				dinoAmountBG.hide();
				battleItemAmountBG.hide();
			}
			else
			{
				amountBG.hide();
				dinoAmountBG.hide();
				battleItemAmountBG.hide();
			}
		}
		else
		{
			if (1000 <= data.type && data.type < 2000) //DinoSkinFrameItem
			{
				dinoAmount.text = data.amount.ToString();
				amountBG.hide();
				dinoAmountBG.show();
				battleItemAmountBG.hide();
			}
			else
			{
				amountBG.hide();
				dinoAmountBG.hide();
				battleItemAmountBG.hide();
			}
		}

		// The bubble text is refreshed on every update, then the subclass hook can add to it.
		infoLabel.setText (dbManager.getItemDesc (data.type));
		infoExtention();
	}

	public virtual void initiallizeExtention()
	{
	}

	public virtual void infoExtention()
	{
	}

	/// <summary>
	/// Updates immediately even if the slot is hidden; show will run updateInfo again.
	/// </summary>
	public virtual void setItem(ItemInfoObject item)
	{
		data = item;
		updateInfo();
	}

	public void setInfoBubbleSize(Vector3 size)
	{
		infoBubble.transform.localScale = size;
	}

	public ItemInfoObject getItem()
	{
		return data;
	}
		
	public override void show()
	{
		// Content is refreshed before the base show so the right parts are set when the slot
		// appears.
		updateInfo ();
		base.show ();
	}

	/// <summary>
	/// Closing the bubble here also clears showingInfo, so a later release does nothing.
	/// </summary>
	public override void hide()
	{
		itemBG.hide();
		runeBG.hide();
		dinoFG.hide();
		battleItemBG.hide();
		equipmentBG.hide();
		amountBG.hide();
		dinoAmountBG.hide();
		battleItemAmountBG.hide();
		showingInfo = false;
		infoBubble.hide();
		base.hide();
	}

	public virtual void hideInfoBubble()
	{
		infoBubble.hide();
		showingInfo = false;
	}

	/// <summary>
	/// Every background receives the cutoff before the base applies it to the slot itself.
	/// </summary>
	public override void setCutoff(bool _cutoff, Vector4 _cutoffArea)
	{
		runeBG.setCutoff(_cutoff, _cutoffArea);
		itemBG.setCutoff(_cutoff, _cutoffArea);
		dinoFG.setCutoff(_cutoff, _cutoffArea);
		battleItemBG.setCutoff(_cutoff, _cutoffArea);
		equipmentBG.setCutoff(_cutoff, _cutoffArea);
		amountBG.setCutoff(_cutoff, _cutoffArea);
		dinoAmountBG.setCutoff(_cutoff, _cutoffArea);
		battleItemAmountBG.setCutoff(_cutoff, _cutoffArea);
		base.setCutoff(_cutoff, _cutoffArea);
	}

	public void showInfoBubble(GameObject go)
	{
		infoBubble.show();
		showingInfo = true;
	}

	/// <summary>
	/// Also hides the labels themselves; updateInfo toggles only the backgrounds, so these labels
	/// stay hidden afterwards.
	/// </summary>
	public void hideAllAmount()
	{
		amountBG.hide();
		amount.hide();
		dinoAmountBG.hide();
		dinoAmount.hide();
		battleItemAmountBG.hide();
		battleItemAmount.hide();
	}
}
