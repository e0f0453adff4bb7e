/*
 * Plays a queue of gifts one after another on a single display: each gift zooms from six times to
 * twice scale while its sprites fade in, then its amount text grows from zero and fades to the
 * item type's color. A mouse-button release during the queue stops the rest of the sequence. When
 * the queue ends, a run of several gifts hides this display and calls the scroll adder, while a
 * single gift leaves the ability button visible.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PVPPlusGiftDisplay : PvEGiftDisplay
{
	public NumberAddAnimation numberAddAnimation;

	public PVPGiftDisplayListScrollAdder giftDisplayListScrollAdder;

	private List<ItemInfoObject> giftsList = new List<ItemInfoObject>();

	private Color textColor;

	private Vector3 giftAmountTextSize;

	public AbilityInfoButton abilityInfoButton;

	public void initialize(AbilityInfoSmall abilityInfoSmall)
	{
		base.initialize();
		numberAddAnimation = base.transform.Find("GiftAmount").GetComponent<NumberAddAnimation>();
		// Cached once so the text can be shrunk to zero and then tweened back to this size;
		// initialize must run before any animation.
		giftAmountTextSize = giftAmount.transform.localScale;
		abilityInfoButton.initialize(abilityInfoSmall);
	}

	public override void setGift(ItemInfoObject gift)
	{
		// A null gift is stored but nothing is redrawn or hidden.
		this.gift = gift;
		if (gift != null)
		{
			updateInfo();
		}
	}

	protected override void updateInfo()
	{
		base.updateInfo();
		textColor = dbManager.getCurrencyColor((DatabaseManager.ItemType)gift.type);
		// The text starts transparent on every update; only playDisplayAnimation fades it to
		// textColor. For amount 5 the text reads "x 5".
		giftAmount.color = new Color(0f, 0f, 0f, 0f);
		giftAmount.text = "x " + gift.amount;
	}

	public IEnumerator setAndPlayItemsAndPlayPluseGiftAnimation(List<ItemInfoObject> gifts)
	{
		giftsList.Clear();
		// Copied into a private list, so later changes to the caller's list do not affect this
		// run.
		giftsList.AddRange(gifts);
		// An empty list goes straight to onTextAnimationComplete, which then shows the ability
		// button since the count is not above one.
		if (giftsList.Count > 0)
		{
			bool isAnimationFinish = false;
			IEnumerator play = playPluseGiftAnimation(delegate(bool val)
			{
				isAnimationFinish = val;
			});
			StartCoroutine(play);
			// Polls each frame for a release of the primary mouse button; on release the sequence
			// coroutine is stopped and the frame is allowed to end before finishing.
			while (!isAnimationFinish)
			{
				if (Input.GetMouseButtonUp(0))
				{
					StopCoroutine(play);
					yield return new WaitForEndOfFrame();
					break;
				}
				yield return null;
			}
		}
		onTextAnimationComplete();
	}

	private IEnumerator playPluseGiftAnimation(System.Action<bool> finishCallBack)
	{
		for (int i = 0; i < giftsList.Count; i++)
		{
			// Each gift's animation finishes before the next starts, so gifts appear strictly in
			// list order.
			yield return StartCoroutine(setItemAndPlayPluseGiftAnimation(giftsList[i]));
		}
		finishCallBack(obj: true);
	}

	private IEnumerator setItemAndPlayPluseGiftAnimation(ItemInfoObject gift)
	{
		base.gameObject.SetActive(value: true);
		setGift(gift);
		abilityInfoButton.setGiftInfo(gift);
		yield return StartCoroutine(playDisplayAnimation());
	}

	private IEnumerator playDisplayAnimation()
	{
		setDisplayForAnimation();
		// One flag serves both phases: completeAction clears it and it is set again between them.
		bool isAnimationing = true;
		System.Action completeAction = delegate
		{
			isAnimationing = false;
		};
		iTween.ValueTo(base.gameObject, iTween.Hash("from", new Color(1f, 1f, 1f, 0f), "to", new Color(1f, 1f, 1f, 1f), "time", 0.3f, "onUpdate", "updateSpriteColor"));
		// Phase one ends when this scale tween completes; the 0.3 s fade runs alongside it.
		iTween.ScaleTo(base.gameObject, iTween.Hash("scale", Vector3.one * 2f, "islocal", true, "easetype", iTween.EaseType.easeOutBack, "time", 0.3f, "oncomplete", completeAction));
		while (isAnimationing)
		{
			yield return null;
		}
		isAnimationing = true;
		iTween.ValueTo(base.gameObject, iTween.Hash("from", new Color(1f, 1f, 1f, 0f), "to", textColor, "time", 0.2f, "onUpdate", "updateTextColor", "oncomplete", completeAction));
		// The text grows from zero back to its cached size; phase two waits on the color tween's
		// completion.
		iTween.ScaleTo(giftAmount.gameObject, iTween.Hash("scale", giftAmountTextSize, "islocal", true, "easetype", iTween.EaseType.easeOutBack, "time", 0.2f));
		while (isAnimationing)
		{
			yield return null;
		}
	}

	private void setDisplayForAnimation()
	{
		giftIcon.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 0f);
		giftAmount.color = new Color(0f, 0f, 0f, 0f);
		dinoFG.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 0f);
		dino.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 0f);
		GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 0f);
		// Z scale is zero here; the first scale tween moves the display to twice size.
		base.transform.localScale = new Vector3(6f, 6f, 0f);
		giftAmount.transform.localScale = giftAmountTextSize * 0f;
		abilityInfoButton.gameObject.SetActive(value: false);
	}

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

	private void onTextAnimationComplete()
	{
		// Handing off needs both more than one gift and an assigned scroll adder; otherwise the
		// display stays visible with its ability button shown.
		if (giftsList.Count > 1 && giftDisplayListScrollAdder != null)
		{
			base.gameObject.SetActive(value: false);
			giftDisplayListScrollAdder.endDisplayAnimationPlay();
		}
		else
		{
			abilityInfoButton.gameObject.SetActive(value: true);
		}
	}
}
