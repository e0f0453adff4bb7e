/*
 * Shows one gift, an ItemInfoObject, as an icon with an amount and an optional info bubble.
 * setGift stores the gift and redraws it, and show redraws before becoming visible, so the visuals
 * follow the current gift; a null gift hides the display instead. updateInfo picks the child icons
 * from numeric ranges of the gift type, and the optional children are null-checked before use. The
 * bubble opens on touch start, and Update closes it on the next mouse-button release.
 */
using UnityEngine;

public class PvEGiftDisplay : UIIcon
{
	protected DatabaseManager dbManager;
	
	public UIIcon giftIcon;
	public UILabel giftAmount;
	public UIIcon dinoFG;
	public UIIcon dino;
	
	public UIIcon equipmentFrame;
	public UIIcon equipment;
	public UIIcon peopleExchange;
	
	private bool showingInfo = false;
	public UIIcon infoBubble;
	public TextMeshEx infoLabel;
	
	protected ItemInfoObject gift;
	
	/// <summary>
	/// Finds GiftIcon and GiftAmount by child name, replacing any assigned values. It hooks the
	/// bubble to touch start if a listener exists and starts hidden.
	/// </summary>
	public virtual void initialize()
	{
		dbManager = DatabaseManager.getRuntime();
		
		giftIcon = transform.Find("GiftIcon").GetComponent<UIIcon>();
		giftAmount = transform.Find("GiftAmount").GetComponent<UILabel>();
		
		UIEventListener uiEventListener = GetComponent<UIEventListener>();
		if (uiEventListener != null) {
			uiEventListener.OnTouchStartDelegateList += showInfoBubble;
		}
		hide();
	}
	
	/// <summary>
	/// Does nothing while hidden; otherwise a release of the primary mouse button closes an open
	/// bubble.
	/// </summary>
	void Update()
	{
		if (isHiding())
			return;
		
		if (showingInfo)
		{
			if (Input.GetMouseButtonUp(0))
			{
				infoBubble.hide();
				showingInfo = false;
				return;
			}
		}
	}

	
	/// <summary>
	/// Chooses the visuals by type range. Types below 1000 and from 3000 to 3999 use the item icon.
	/// Types from 1000 to 1999 and from 2000 to 2999 index dinoSettings after subtracting 1000 or
	/// 2000, and shards also show dinoFG. Types from 4000 to 5000 show equipment in a frame chosen
	/// by level, and 5001 to 5999 show the exchange icon. Above 10000 the type itself names the
	/// skin sprite. No branch matches 6000 through 10000, which leaves the icons as they were. The
	/// amount, its color and the description are set for every type.
	/// </summary>
	protected virtual void updateInfo()
	{
		if (gift.type < 1000) // item
		{
			hideOtherComponent();
			((SpriteRenderer)giftIcon.renderer).sprite = dbManager.getItemIcon(gift.type);
			if (dinoFG != null)
			{
				dinoFG.hide();
				((SpriteRenderer)dino.renderer).sprite = null;
				dino.hide();
			}
		}
		else if (gift.type < 2000) // dino shards
		{
			hideOtherComponent();
			((SpriteRenderer)giftIcon.renderer).sprite = null;
			if (dinoFG != null)
			{
				// Example: type 1012 reads dinoSettings[12], and a defaultSkinId of 7 loads
				// DinoPick_No00007.
				int iconId = dbManager.dinoSettings[gift.type - 1000].defaultSkinId;
				dinoFG.show();
				((SpriteRenderer)dino.renderer).sprite = Resources.Load<Sprite>("Dino/Icons/DinoPick_No" + iconId.ToString("00000"));
				dino.show();
			}
			else
			{
				Debug.LogWarning("PvEGiftDisplay: Component not found (dino shards)");
			}
		}
		else if (gift.type < 3000) // dino
		{
			hideOtherComponent();
			((SpriteRenderer)giftIcon.renderer).sprite = null;
			if (dinoFG != null)
			{
				int iconId = dbManager.dinoSettings[gift.type - 2000].defaultSkinId;
				dinoFG.hide();
				((SpriteRenderer)dino.renderer).sprite = Resources.Load<Sprite>("Dino/Icons/DinoPick_No" + iconId.ToString("00000"));
				dino.show();
			}
			else
			{
				Debug.LogWarning("PvEGiftDisplay: Component not found (dino)");
			}
		}
		else if (gift.type < 4000) // item
		{
			hideOtherComponent();
			((SpriteRenderer)giftIcon.renderer).sprite = dbManager.getItemIcon(gift.type);
			if (dinoFG != null)
			{
				dinoFG.hide();
				((SpriteRenderer)dino.renderer).sprite = null;
				dino.hide();
			}
		}
		else if (gift.type < 5001) // item - equipment
		{
			hideOtherComponent();
			((SpriteRenderer)giftIcon.renderer).sprite = null;
			if (equipmentFrame != null)
			{
				equipmentFrame.show();
				
				int level = dbManager.peopleEquipmentSettings[(DatabaseManager.ItemType)gift.type].level;
				equipmentFrame.spriteRenderer.sprite = dbManager.getEquipmentFrame(level);

				equipment.spriteRenderer.sprite = dbManager.getItemIcon(gift.type);
			}
			if (dinoFG != null)
			{
				dinoFG.hide();
				((SpriteRenderer)dino.renderer).sprite = null;
				dino.hide();
			}
		}
		else if (5001 <= gift.type && gift.type <= 5999) // people - exchange
		{
			hideOtherComponent();
			((SpriteRenderer)giftIcon.renderer).sprite = null;
			if (peopleExchange != null)
			{
				peopleExchange.show();
			}
			if (dinoFG != null)
			{
				dinoFG.hide();
				((SpriteRenderer)dino.renderer).sprite = null;
				dino.hide();
			}
		}
		else if (gift.type > 10000) // dino skin
		{
			hideOtherComponent();
			((SpriteRenderer)giftIcon.renderer).sprite = null;
			if (dinoFG != null)
			{
				dinoFG.hide();
				((SpriteRenderer)dino.renderer).sprite = Resources.Load<Sprite>("Dino/Icons/DinoPick_No" + (gift.type).ToString("00000"));
				dino.show();
			}
			else
			{
				Debug.LogWarning("PvEGiftDisplay: Component not found (dino skin)");
			}
		}
		
		giftAmount.color = dbManager.getCurrencyColor((DatabaseManager.ItemType)gift.type, Color.white);
		giftAmount.text = gift.amount.ToString();
		
		if (infoLabel != null) {
			infoLabel.setText(dbManager.getItemDesc(gift.type));
		}
	}
	
	/// <summary>
	/// Each branch of updateInfo calls this first, so a frame or exchange icon from an earlier gift
	/// doesn't stay visible.
	/// </summary>
	private void hideOtherComponent()
	{
		if (equipmentFrame != null)
		{
			equipmentFrame.hide();
		}
		if (peopleExchange != null)
		{
			peopleExchange.hide();
		}
	}
	
	/// <summary>
	/// Redraws without showing; a null gift hides the display, and show keeps it hidden until a
	/// gift is set.
	/// </summary>
	public virtual void setGift(ItemInfoObject gift)
	{
		this.gift = gift;
		if (gift != null)
		{
			updateInfo();
		}
		else
		{
			hide();
		}
	}
	
	public override void show()
	{
		if (gift != null)
		{
			updateInfo();
			base.show();
		}
		else
		{
			hide();
		}
	}
	
	/// <summary>
	/// Resets showingInfo along with the bubble, so after a reshow Update has no bubble to close.
	/// </summary>
	public override void hide()
	{
		if (dinoFG != null)
		{
			dinoFG.hide();
		}
		if (dino != null)
		{
			dino.hide();
		}
		if (infoBubble != null)
		{
			showingInfo = false;
			infoBubble.hide();
		}
		if (equipmentFrame != null)
		{
			equipmentFrame.hide();
		}
		if (peopleExchange != null)
		{
			peopleExchange.hide();
		}
		base.hide();
	}
	
	/// <summary>
	/// Passes the cutoff to the dino icons as well as to this icon.
	/// </summary>
	public override void setCutoff(bool _cutoff, Vector4 _cutoffArea)
	{
		if (dinoFG != null)
		{
			dinoFG.setCutoff(_cutoff, _cutoffArea);
		}
		if (dino != null)
		{
			dino.setCutoff(_cutoff, _cutoffArea);
		}
		base.setCutoff(_cutoff, _cutoffArea);
	}
	
	/// <summary>
	/// Touch-start handler; the bubble stays open until Update sees the button released.
	/// </summary>
	public void showInfoBubble(GameObject go)
	{
		infoBubble.show();
		showingInfo = true;
	}
	
}
