/*
 * Shows one row of the win-reward list. setReward stores a RankRewardInfoObject and fills in the
 * required win count and up to rewards.Length gift slots. The background and progress icon switch
 * to the completed sprites once the player's nation war wins reach rankingPoint. hide and
 * setCutoff are forwarded to each gift slot as well as the base icon.
 */
using UnityEngine;


public class NationWarWinBattleRewardDisplay : UIIcon
{
	DatabaseManager dbManager;
	[Header("---- Component Handlers ---------------------------")]
	public SpriteRenderer background = null;
	public SpriteRenderer progressIcon = null;
	public TextMeshEx conditionLabel = null;
	public ItemDisplay[] rewards = null;
	[Header("---- Resources ------------------------------------")]
	public Sprite missionCompleteSprite = null;
	public Sprite missionInProgressSprite = null;
	public Sprite bgColor = null;
	public Sprite bgGray = null;

	RankRewardInfoObject data = null;

	public void initialize()
	{
		dbManager = DatabaseManager.getRuntime();
		
		for (int i = 0; i < rewards.Length; ++i)
		{
			rewards[i].initialize();
		}
		
		transform.Find("ConditionTitle").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "ranking", "condition"));
		transform.Find("RewardTitle").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "ranking", "reward"));
	}
	
	
	public void setReward(RankRewardInfoObject data)
	{
		this.data = data;
		
		updateInfo();
	}
	
	void updateInfo()
	{
		// A show before any setReward leaves the row's contents unchanged.
		if (data == null)
			return;
			
		conditionLabel.setText(data.rankingPoint.ToString());
		for (int i = 0; i < rewards.Length; ++i)
		{
			// Slots without a gift are hidden, and gifts beyond the slot count are not shown; for
			// example, three slots and two gifts hide slot 2.
			if (i < data.gifts.Count)
			{
				rewards[i].setItem(data.gifts[i]);
				rewards[i].show();
			}
			else
			{
				rewards[i].hide();
			}
		}
		
		// Reaching the point counts as complete; for example, 10 wins against a rankingPoint of 10
		// selects the gray background and the complete icon.
		if (dbManager.nationWarStatus.wins >= data.rankingPoint)
		{
			background.sprite = bgGray;
			progressIcon.sprite = missionCompleteSprite;
		}
		else
		{
			background.sprite = bgColor;
			progressIcon.sprite = missionInProgressSprite;
		}
	}
	
	public override void show()
	{
		updateInfo();
		base.show();
	}
	
	public override void hide()
	{
		for (int i = 0; i < rewards.Length; ++i)
		{
			rewards[i].hide();
		}
		base.hide();
	}
	
	public override void setCutoff(bool _cutoff, Vector4 _cutoffArea)
	{
		for (int i = 0; i < rewards.Length; ++i)
		{
			rewards[i].setCutoff(_cutoff, _cutoffArea);
		}
		
		base.setCutoff(_cutoff, _cutoffArea);
	}
}
