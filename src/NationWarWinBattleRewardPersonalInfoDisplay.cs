/*
 * Shows the player's own line in the win-reward dialog. initialize caches child labels by path and
 * loads the country mark sprite for the tribe's country. updateInfo writes the win count and
 * tribal level, then shows the FBFriendTab child when fbImageURL is not "-1" and the FriendTab
 * child otherwise.
 */
using UnityEngine;

public class NationWarWinBattleRewardPersonalInfoDisplay : UIIcon
{
	DatabaseManager dbManager;
	
	TextMeshEx conditionLabel;
	TextMeshEx levelLabel;
	
	UIIcon fbTag;
	TextMeshEx fbName;
	TextMeshEx fbPlayerName;
	
	UIIcon nonFbTag;
	TextMeshEx nonFbPlayerName;
	
	SpriteRenderer countrySprite;
	
	
	public void initialize()
	{
		dbManager = DatabaseManager.getRuntime();
		
		conditionLabel = transform.Find("Condition").GetComponent<TextMeshEx>();
		levelLabel = transform.Find("Level").GetComponent<TextMeshEx>();
		
		fbTag = transform.Find("FBFriendTab").GetComponent<UIIcon>();
		fbName = transform.Find("FBFriendTab/FBName").GetComponent<TextMeshEx>();
		fbPlayerName = transform.Find("FBFriendTab/FriendName").GetComponent<TextMeshEx>();
		
		nonFbTag = transform.Find("FriendTab").GetComponent<UIIcon>();
		nonFbPlayerName = transform.Find("FriendTab/FriendName").GetComponent<TextMeshEx>();
		
		// The country sprite is loaded only here; updateInfo does not refresh it.
		transform.Find("Country").GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Totem/Textures/CountryMark_" + dbManager.tribeInfo.country);
	}
	
	public void updateInfo()
	{
		conditionLabel.setText(dbManager.nationWarStatus.wins.ToString());
		levelLabel.setText(dbManager.tribeInfo.tribalLevel.ToString());
		
		// The "-1" value selects the tab that shows only the player name.
		if (dbManager.userInfo.fbImageURL != "-1")
		{
			fbName.setText(dbManager.userInfo.fbName);
			fbPlayerName.setText(dbManager.userInfo.name);
			fbTag.show();
			nonFbTag.hide();
		}
		else
		{
			nonFbPlayerName.setText(dbManager.userInfo.name);
			fbTag.hide();
			nonFbTag.show();
		}
	}
	
	public override void show()
	{
		base.show();
	}
	
	public override void hide()
	{
		// Both tabs are hidden directly because updateInfo shows one of them on its own.
		fbTag.hide();
		nonFbTag.hide();
		
		base.hide();
	}
}
