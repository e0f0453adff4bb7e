/*
 * Shows a player's personal nation war win rewards in a dialog. initialize finds the child
 * personal info display and reward scroll list, sets the title, and wires the cancel and back
 * buttons to the exit and back actions of the parent NationWarDialogs. It then starts hidden. Each
 * show refreshes both children from the database before the dialog becomes visible, so open only
 * needs to show it and, if animated, add a bounce and play a sound.
 */
using UnityEngine;


public class NationWarWinBattleRewardDialog : UIDialog 
{
	DatabaseManager dbManager;
	NationWarDialogs nationWarDialogs;
	
	NationWarWinBattleRewardPersonalInfoDisplay playerInfoDisplay;
	NationWarWinBattleRewardScrollAdder nationWarWinBattleRewardScrollAdder;
	
	public override void initialize()
	{
		dbManager = DatabaseManager.getRuntime();
		// The parent object must carry NationWarDialogs, because its exit and back members are
		// used for the buttons.
		nationWarDialogs = transform.parent.GetComponent<NationWarDialogs>();
		
		playerInfoDisplay = transform.Find("NationWarWinBattleRewardPersonalInfoDisplay").GetComponent<NationWarWinBattleRewardPersonalInfoDisplay>();
		playerInfoDisplay.initialize();
		nationWarWinBattleRewardScrollAdder = transform.Find("ScrollField").GetComponent<NationWarWinBattleRewardScrollAdder>();
		nationWarWinBattleRewardScrollAdder.initializingAdder();
		
		transform.Find("Title").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "nationWarRanking", "personalReward"));
			
		UIEventListener listener;
		listener = transform.Find("ButtonCancel").GetComponent<UIEventListener>();
		// Tap and press-end are both subscribed, so either gesture triggers the action.
		listener.OnTapDelegateList += nationWarDialogs.exit.turnOn;
		listener.OnPressEndDelegateList += nationWarDialogs.exit.turnOn;
		listener = transform.Find("ButtonBack").GetComponent<UIEventListener>();
		listener.OnTapDelegateList += nationWarDialogs.back.turnOn;
		listener.OnPressEndDelegateList += nationWarDialogs.back.turnOn;
		
		hide();
	}
	
	public void open(bool animated)
	{
		show();
		if (animated)
		{
			// A new BouncyEffect component is added on each animated open.
			gameObject.AddComponent<BouncyEffect>().begin( 0.4f, 1.5f, 1.5f, 0.05f, -0.1f);
			SFXspeaker.play(gameObject, "SE_Fuse", 0.5f);
		}
	}
	
	void updateInfo()
	{
		playerInfoDisplay.updateInfo();
		nationWarWinBattleRewardScrollAdder.setRankRewardList();
	}
	
	public override void show()
	{
		// Data is refreshed before base.show, so the dialog never appears with the previous
		// values.
		updateInfo();
		base.show();
	}

	public void close()
	{
		hide();
	}
}
