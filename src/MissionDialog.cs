/*
 * Shows a mission list split into three tabs (daily, ordinary and achievement), with sortingOption
 * holding the tab number 1 to 3. Each tab button carries that number in its id. A press goes
 * through sortingOptionBtnPressed to changeSortingOptionTo, which restyles the buttons and has
 * MissionScrollAdder rebuild the rows; the adder reads sortingOption back from this dialog. Rows
 * call getReward, which may ask the player to confirm, completes the mission through
 * MissionCenter, drops it from the mission list and refreshes. While the dialog is visible, Update
 * keeps each tab's notification sprite in step with whether that tab has a finished mission.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class MissionDialog : UIDialog
{
	DatabaseManager				dbManager;
	MissionCenter				missionCenter;
	MenuDialogs					menuDialogs;
	MissionScrollAdder			missionScrollAdder;
	
	/// <summary>
	/// MissionScrollAdder filters rows by this value. Any other value leaves the tab buttons as
	/// they were and gives an empty list.
	/// </summary>
	public int					sortingOption; // 1: daily, 2:ordinary, 3:achievement
	
	public UIButton				dailyMissionBtn;
	public UIButton				ordinaryMissionBtn;
	public UIButton				achievementMissionBtn;
	
	public SpriteRenderer		dailyNotification;
	public SpriteRenderer		ordinaryNotification;
	public SpriteRenderer		achievementNotification;
	
	
	//Inherited functions:
	//**********************
	public override void initialize ()
	{
		dbManager = DatabaseManager.getRuntime();
		missionCenter = dbManager.missionCenter;
	
		menuDialogs = transform.parent.GetComponent<MenuDialogs>();
		missionScrollAdder = transform.Find("ScrollField").GetComponent<MissionScrollAdder>();
		// The adder must be set up before the changeSortingOptionTo call below, because that call
		// refreshes the rows through it.
		missionScrollAdder.initializingAdder(missionCenter);
		
		// sortingOptionBtnPressed reads these ids back, so they must match the tab numbers that
		// changeSortingOptionTo and the adder's filter test.
		dailyMissionBtn.id = 1;
		ordinaryMissionBtn.id = 2;
		achievementMissionBtn.id = 3;
		
		transform.Find("Title").GetComponent<TextMeshEx>().setText( dbManager.localeString("dialogs", "mission", "name") );
		
		dailyMissionBtn.transform.Find("Label").GetComponent<TextMeshEx>().setText( dbManager.localeString("dialogs", "mission", "dialyMission") );
		ordinaryMissionBtn.transform.Find("Label").GetComponent<TextMeshEx>().setText( dbManager.localeString("dialogs", "mission", "ordinaryMission") );
		achievementMissionBtn.transform.Find("Label").GetComponent<TextMeshEx>().setText( dbManager.localeString("dialogs", "mission", "achievementMission") );
		
		
		UIEventListener listener2;
		
		listener2 = transform.Find("ButtonCancel").GetComponent<UIEventListener>();
		// Tap and press-end are both routed to the same handler on every button wired here.
		listener2.OnTapDelegateList += 	menuDialogs.exit.turnOn;
		listener2.OnPressEndDelegateList += menuDialogs.exit.turnOn;
		
		listener2 = transform.Find("ButtonBack").GetComponent<UIEventListener>();
		listener2.OnTapDelegateList += 	menuDialogs.back.turnOn;
		listener2.OnPressEndDelegateList += menuDialogs.back.turnOn;
		
		listener2 = dailyMissionBtn.GetComponent< UIEventListener >();
		listener2.OnTapDelegateList += 	sortingOptionBtnPressed;
		listener2.OnPressEndDelegateList += sortingOptionBtnPressed;
		
		listener2 = ordinaryMissionBtn.GetComponent< UIEventListener >();
		listener2.OnTapDelegateList += 	sortingOptionBtnPressed;
		listener2.OnPressEndDelegateList += sortingOptionBtnPressed;
		
		listener2 = achievementMissionBtn.GetComponent< UIEventListener >();
		listener2.OnTapDelegateList += 	sortingOptionBtnPressed;
		listener2.OnPressEndDelegateList += sortingOptionBtnPressed;
		
		// Starts on the daily tab, then stays hidden until open is called.
		changeSortingOptionTo(1);
	
		hide();
	}
	
	void Update()
	{
		// This is polled every frame while the dialog is shown, so the dots follow changes to
		// missions without an explicit refresh. It is skipped until initialize has set
		// missionCenter.
		if(!isHiding() && missionCenter != null)
		{
			dailyNotification.enabled		= missionCenter.isAnyDailyFinished();
			ordinaryNotification.enabled	= missionCenter.isAnyOrdinaryFinished();
			achievementNotification.enabled = missionCenter.isAnyAchievementFinished();
		}
	}
	
	
	
	void updateInfo()
	{
		missionScrollAdder.updateInfo();
	}
	
	public void open(bool animated)
	{
		// Opening defaults to the daily tab unless no mission passes isDailyMission, in which case
		// the ordinary tab (2) is chosen.
		bool dailyMissionIsEmpty = true;
		foreach(MissionDynamicInfoObject info in missionCenter.missions)
		{
			if(missionCenter.isDailyMission(info))
			{
				dailyMissionIsEmpty = false;
				break;
			}
		}
		
		dailyNotification.enabled		= missionCenter.isAnyDailyFinished();
		ordinaryNotification.enabled	= missionCenter.isAnyOrdinaryFinished();
		achievementNotification.enabled = missionCenter.isAnyAchievementFinished();
		
		if(dailyMissionIsEmpty)
		{
			sortingOption = 2;
		}
		else
		{
			sortingOption = 1;
		}
		changeSortingOptionTo(sortingOption);
		
		
		show();
		
		if(animated)
		{
			gameObject.AddComponent<BouncyEffect>().begin(0.4f, 1.5f, 1.5f, 0.05f, -0.10f);
			SFXspeaker.play (gameObject, "SE_Fuse", 0.5f);
		}
	}
	
	
	public void close()
	{
		hide();
	}
	
	public void getReward(MissionDynamicInfoObject missionInfoObject)
	{
		StartCoroutine( getRewardAnim( missionInfoObject ) );
	}
	
	IEnumerator getRewardAnim(MissionDynamicInfoObject missionInfoObject)
	{
		// check is there any item reach maximun amount
		bool isAnyItemReachMax = false;
		// Rewards come from the static settings keyed by taskID. A single reward that has hit its
		// cap is enough to trigger the prompt.
		foreach(ItemInfoObject item in missionCenter.settings[missionInfoObject.taskID].rewards)
		{
			if( dbManager.isItemAmountReachMax(item) )
			{
				isAnyItemReachMax = true;
				break;
			}
		}
		if(isAnyItemReachMax)
		{
			// ok stays -1 unless the callback sets it. Only an answer of 0 stops the claim; any
			// other value, including an unset -1, lets it go on.
			int ok = -1;
			yield return StartCoroutine( SystemDialog.yesNoDialog( dbManager.localeString("dialogs", "mission", "reachMaximun")
																,delegate(Int32 y) {ok = y;}
																,""
																,"") );
			if(ok == 0)
			{
				yield break;
			}
		}
	
	
		// The mission is removed and the list redrawn only after the completeMission coroutine has
		// finished.
		yield return StartCoroutine( missionCenter.completeMission(missionInfoObject) );
		missionCenter.missions.Remove(missionInfoObject);
		updateInfo();
	}
	
	public override void show()
	{
		// Rows are filled before the base show makes the dialog visible.
		updateInfo();
		base.show();
	}
	
	public override void hide()
	{
		// The dots are cleared on hide; Update only sets them again while the dialog is not
		// hiding.
		dailyNotification.enabled		= false;
		ordinaryNotification.enabled	= false;
		achievementNotification.enabled = false;
		
		base.hide();
	}
	
	
	// change Sorting Option
	// *******************************************
	public void sortingOptionBtnPressed(GameObject go)
	{
		// The id assigned in initialize maps the pressed button to its tab number.
		changeSortingOptionTo( go.GetComponent<UIButton>().id );
	}
	
	void changeSortingOptionTo(int option)
	{
		sortingOption = option;
		
		// The active tab's button is disabled and its label tinted, while the other two are
		// enabled with white labels.
		if(sortingOption == 1)
		{
			disableLabeledButton(dailyMissionBtn);
			enableLabeledButton(ordinaryMissionBtn);
			enableLabeledButton(achievementMissionBtn);
		}
		else if(sortingOption == 2)
		{
			enableLabeledButton(dailyMissionBtn);
			disableLabeledButton(ordinaryMissionBtn);
			enableLabeledButton(achievementMissionBtn);
		}
		else if(sortingOption == 3)
		{
			enableLabeledButton(dailyMissionBtn);
			enableLabeledButton(ordinaryMissionBtn);
			disableLabeledButton(achievementMissionBtn);
		}
		
		
		// The refresh runs for any option, so the rows always match sortingOption.
		updateInfo();
	}
	
	void disableLabeledButton(UIButton btn)
	{
		btn.enabled = false;
		btn.transform.Find("Label").GetComponent<TextMesh>().color = new Color(0.56f, 1f, 0.71f);
	}
	
	void enableLabeledButton(UIButton btn)
	{
		btn.enabled = true;
		btn.transform.Find("Label").GetComponent<TextMesh>().color = new Color(1f, 1f, 1f);
	}
	

	
}
