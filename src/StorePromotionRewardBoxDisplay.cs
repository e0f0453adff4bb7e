/*
 * Draws one reward box on the promotion progress bar for threshold index rewardID. setRewardBox
 * places the box at (rewardID + 1) / n along the parent width and picks its sprite by whether the
 * event amount has reached that threshold; the last box has its own sprite pair and a "Max" label.
 * An unreached box whose previous threshold the amount already exceeds, or box 0, gets the
 * open-box overlay and writes its previous index into lastGotRewardNum for the display's progress
 * calculation. Taps open the reward info only for unreached boxes.
 */
using UnityEngine;

public class StorePromotionRewardBoxDisplay : UIIcon
{
	StorePromotionDisplay storePromotionDisplay;
	SpriteRenderer openRewardBox;
	public Sprite openBox;
	public Sprite normalRewardBox;
	public Sprite lastNormalRewardBox;
	public Sprite gotRewardBox;
	public Sprite gotLastRewardBox;
	StoreEventStaticInfoObject storeEventData;
	int rewardID;
	bool getReward;

	public void initialize(int rewardID, StorePromotionDisplay storePromotionDisplay)
	{
		this.storePromotionDisplay = storePromotionDisplay;
		this.rewardID = rewardID;
		this.openRewardBox = transform.Find("OpenRewardBox").GetComponent<SpriteRenderer>();

		UIEventListener listener = transform.GetComponent<UIEventListener>();
		listener.OnTapDelegateList += checkPromotionReward;
		listener.OnPressEndDelegateList += checkPromotionReward;
	}

	public void setRewardBox(StoreEventStaticInfoObject storeEventData, StoreEventDynamicInfoObejct storeEvent)
	{
		Vector3 currentPostion = new Vector3(0f, 0f - 0.01f, -0.5f);

		float giftBoxWidth = transform.parent.GetComponent<UIIcon>().width;
		// Example: parent width 1, 4 thresholds and rewardID 1 give x = 1 × (2 / 4) × 2 = 1.0.
		float postionX = currentPostion.x + giftBoxWidth * ((rewardID + 1) / (float)storeEventData.condictions.Length)*2;
		currentPostion.x = postionX;
		this.transform.localPosition = currentPostion;

		// Index of the previous threshold, floored at 0, so rewardID 0 and 1 both use index 0.
		int correctIndex = rewardID -1 > 0 ? rewardID - 1 : 0;

		if (rewardID != storeEventData.condictions.Length - 1)
		{
			if (storeEvent.amount >= storeEventData.condictions[rewardID])
			{
				transform.GetComponent<SpriteRenderer>().sprite = gotRewardBox;
				openRewardBox.sprite = null;
				getReward = true;
			}
			else
			{
				transform.GetComponent<SpriteRenderer>().sprite = normalRewardBox;

				if(rewardID == 0)
				{
					openRewardBox.sprite = openBox;
					storePromotionDisplay.lastGotRewardNum = rewardID;
				}
				else
				{
					// The comparison is strict, so an amount exactly equal to the previous
					// threshold leaves the overlay off and does not update lastGotRewardNum.
					if (storeEventData.condictions[correctIndex] < storeEvent.amount)
					{
						openRewardBox.sprite = openBox;
						storePromotionDisplay.lastGotRewardNum = correctIndex;
					}
					else if (storeEvent.amount <= storeEventData.condictions[correctIndex])
					{
						openRewardBox.sprite = null;
					}
				}
				getReward = false;
			}
			transform.Find("Label").GetComponent<TextMeshEx>().setText(storeEventData.condictions[rewardID].ToString());
		}
		else
		{
			if (storeEvent.amount >= storeEventData.condictions[rewardID])
			{
				transform.GetComponent<SpriteRenderer>().sprite = gotLastRewardBox;
				openRewardBox.sprite = null;
				getReward = true;
			}
			else
			{
				transform.GetComponent<SpriteRenderer>().sprite = lastNormalRewardBox;

				if(rewardID == 0)
				{
					openRewardBox.sprite = openBox;
					storePromotionDisplay.lastGotRewardNum = correctIndex;
				}
				else
				{
					if (storeEventData.condictions[correctIndex] < storeEvent.amount)
					{
						openRewardBox.sprite = openBox;
						storePromotionDisplay.lastGotRewardNum = correctIndex;
					}
					else if (storeEvent.amount <= storeEventData.condictions[correctIndex])
					{
						openRewardBox.sprite = null;
					}
				}
				getReward = false;
			}
			transform.Find("Label").GetComponent<TextMeshEx>().setText("Max");
		}
	}

	/// <summary>
	/// Reached boxes ignore taps, so the getReward passed on is false whenever the dialog opens
	/// from here.
	/// </summary>
	void checkPromotionReward (GameObject go)
	{
		if (getReward)
			return;

		storePromotionDisplay.showPromotionReward(rewardID, getReward);
	}
}
