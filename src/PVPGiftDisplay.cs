/*
 * Shows one PvP reward: its amount text, colored by item type, and its sprites, and can pop the
 * whole display into view. Callers call setDisplayForAnimation before setGift so the amount stays
 * transparent, then run playDisplayAnimation, or jump to the final look with
 * setDisplayEndOfAnimation. textColor carries the target text color between these steps.
 */
using System.Collections;
using UnityEngine;

public class PVPGiftDisplay : PvEGiftDisplay
{
	public NumberAddAnimation numberAddAnimation;

	public AbilityInfoButton abilityInfoButton;

	private Color textColor;

	private bool useAnimtion;

	public void initialize(AbilityInfoSmall abilityInfoSmall)
	{
		base.initialize();
		numberAddAnimation = base.transform.Find("GiftAmount").GetComponent<NumberAddAnimation>();
		abilityInfoButton.initialize(abilityInfoSmall);
	}

	protected override void updateInfo()
	{
		base.updateInfo();
		numberAddAnimation.setNumber(gift.amount);
		// A negative rank amount is drawn in a fixed red; every other case uses the item type's
		// currency color.
		if (gift.type == (int)DatabaseManager.ItemType.rank && gift.amount < 0)
		{
			giftAmount.color = new Color(1f, 0.003921569f, 0.16862746f);
			textColor = giftAmount.color;
		}
		else
		{
			giftAmount.color = dbManager.getCurrencyColor((DatabaseManager.ItemType)gift.type);
			textColor = giftAmount.color;
		}
		// While an animation is pending the text stays transparent; the color saved in textColor
		// is what the fade or the end state restores.
		if (useAnimtion)
		{
			giftAmount.color = new Color(0f, 0f, 0f, 0f);
		}
		giftAmount.text = gift.amount.ToString();
	}

	public override void setGift(ItemInfoObject gift)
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
		// Runs for null too, so the ability button is also handed a cleared gift.
		abilityInfoButton.setGiftInfo(gift);
	}

	public void setDisplayForAnimation()
	{
		useAnimtion = true;
		giftIcon.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 0f);
		giftAmount.color = new Color(0f, 0f, 0f, 0f);
		dinoFG.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 0f);
		dino.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 0f);
		GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 0f);
		// Starts at a tenth of full size; playDisplayAnimation scales it back to one.
		base.transform.localScale = new Vector3(0.1f, 0.1f, 0f);
		abilityInfoButton.gameObject.SetActive(value: false);
	}

	public void setDisplayEndOfAnimation()
	{
		useAnimtion = false;
		giftIcon.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 1f);
		giftAmount.color = textColor;
		dinoFG.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 1f);
		dino.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 1f);
		GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 1f);
		base.transform.localScale = new Vector3(1f, 1f, 1f);
		abilityInfoButton.gameObject.SetActive(value: true);
		// Stops any tweens still running on this object so they cannot overwrite the final colors
		// and scale.
		iTween.Stop(base.gameObject);
	}

	public IEnumerator playDisplayAnimation(float delayTime)
	{
		// The ability button reappears only once the sprite fade completes.
		System.Action oncomplete = delegate
		{
			abilityInfoButton.gameObject.SetActive(value: true);
		};
		iTween.ValueTo(base.gameObject, iTween.Hash("from", new Color(1f, 1f, 1f, 0f), "to", new Color(1f, 1f, 1f, 1f), "time", 0.2f, "delay", delayTime, "onUpdate", "updateSpriteColor", "oncomplete", oncomplete));
		iTween.ValueTo(base.gameObject, iTween.Hash("from", new Color(1f, 1f, 1f, 0f), "to", textColor, "time", 0.2f, "delay", delayTime, "onUpdate", "updateTextColor"));
		// The scale takes 0.4 s against 0.2 s for the fades, with an elastic overshoot; all three
		// tweens start after delayTime.
		iTween.ScaleTo(base.gameObject, iTween.Hash("scale", Vector3.one, "islocal", true, "easetype", iTween.EaseType.easeOutElastic, "time", 0.4f, "delay", delayTime));
		yield return new WaitForSeconds(0.1f);
		// useAnimtion is cleared 0.1 s after the tweens are queued, independent of delayTime.
		useAnimtion = false;
	}

	/// <summary>
	/// Called by name from iTween's onUpdate on each step of the color tween, applying the same
	/// color to all four sprites.
	/// </summary>
	private void updateSpriteColor(Color newColor)
	{
		giftIcon.GetComponent<SpriteRenderer>().color = newColor;
		dinoFG.GetComponent<SpriteRenderer>().color = newColor;
		dino.GetComponent<SpriteRenderer>().color = newColor;
		GetComponent<SpriteRenderer>().color = newColor;
	}

	private void updateTextColor(Color newColor)
	{
		giftAmount.color = newColor;
	}
}
