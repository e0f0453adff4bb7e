/*
 * Shows newbie missions as a seven-day set of tabs, each day split into four pages, with a scroll
 * list for the selected day and page. updateMissions sorts every newbie mission from MissionCenter
 * into missions[day - 1][page], reading the day and page from digits of the mission's settings
 * groupType. updateInfo then restyles the day and page tabs, toggles the all-complete message and
 * has NewbieMissionScrollAdder refresh. Tapping a day or page changes the focus and refreshes.
 * Claiming a reward completes the mission, removes it and rebuilds the grid, so an empty page
 * counts as complete.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class NewbieMissionDialog : UIDialog
{
	/// <summary>
	/// The number of day lists built, and also the cap for the day focused on first show.
	/// </summary>
	const int					TOTAL_DAYS = 7;
	const int					PAGE_BONUS = 0;
	const int					PAGE_QUEST = 1;
	const int					PAGE_CONSUME = 2;
	const int					PAGE_DEPOSIT = 3;
	/// <summary>
	/// Every day gets this many page lists, so getPage must return a value below it for the Add in
	/// updateMissions to find a list.
	/// </summary>
	const int					PAGE_SIZE = 4;	//bonus, quest, consume, deposit; DO NOT CHANGE THIS

	#region Fields

	DatabaseManager				dbManager;
	MissionCenter				missionCenter;
	MenuDialogs					menuDialogs;

	/// <summary>
	/// Indexed as [day - 1][page]; rebuilt from scratch by updateMissions on each show and after
	/// each claim.
	/// </summary>
	public List<List<List<MissionDynamicInfoObject>>>
	missions{ get; private set; }
	
	/// <summary>
	/// Stays -1 until the first show picks the current day; after that it is a zero-based day
	/// index.
	/// </summary>
	public int
	daySelectionFocus{ get; private set; }
	
	/// <summary>
	/// A zero-based page index that starts at the int default 0, which is PAGE_BONUS.
	/// </summary>
	public int
	pageSelectionFocus{ get; private set; }
	
	/// <summary>
	/// Set by jumpToAnother just before the menu's jumpToAnother trigger is turned on.
	/// </summary>
	public MissionDynamicInfoObject
	missionJumpTo { get; private set; }
	
	public TextMeshEx			title;
	public UIEventListener		btnCancel;
	
	public TextMeshEx[]			dayTitles;
	public TextMeshEx[]			pageTitles;
	
	public UIEventListener[]	dayEventListeners;
	public UIEventListener[]	pageEventListeners;
	
	public SpriteRenderer[]		dayBackgrounds;
	public SpriteRenderer[]		pageBackgrounds;
	
	public UIIcon[]				dayRewardNotifications;
	public UIIcon[]				dayCompleteNotifications;
	public UIIcon[]				pageRewardNotifications;
	public UIIcon[]				pageCompleteNotifications;
	
	public NewbieMissionScrollAdder newbieMissionScrollAdder;
	public TextMeshEx			allCompleteMessage;
	
	public Sprite				dayFocusBg;
	public Sprite				dayOpenedBg;
	public Sprite				dayClosedBg;
	
	public Sprite				pageFocusBg;
	public Sprite				pageNonFocusBg;
	
	public Color				dayTextFocusColor;
	public Color				dayTextNonFocusColor;
	
	public Color				pageTextFocusColor;
	public Color				pageTextNonFocusColor;

	#endregion

	#region Members

	public override void initialize()
	{
		dbManager = DatabaseManager.getRuntime();
		missionCenter = dbManager.missionCenter;
	
		menuDialogs = transform.parent.GetComponent<MenuDialogs>();
		newbieMissionScrollAdder.initializingAdder(this);

		missions = new List<List<List<MissionDynamicInfoObject>>>();
		
		title.setText( dbManager.localeString("dialogs", "newbieMission", "title") );

		for(int i = 0; i < dayTitles.Length; ++i)
		{
			// Day titles take a one-based day number as a string; for example, index 0 uses "1".
			dayTitles[i].setText( dbManager.localeString("dialogs", "newbieMission", "day", (i + 1).ToString()) );
		}

		allCompleteMessage.setText(dbManager.localeString("dialogs", "newbieMission", "allComplete"));

		btnCancel.OnTapDelegateList += 	menuDialogs.exit.turnOn;
		btnCancel.OnPressEndDelegateList += menuDialogs.exit.turnOn;

		for(int i = 0; i < dayEventListeners.Length; ++i)
		{
			dayEventListeners[i].OnTapDelegateList += onDaySelected;
			dayEventListeners[i].OnPressEndDelegateList += onDaySelected;
		}

		for(int i = 0; i < pageEventListeners.Length; ++i)
		{
			pageEventListeners[i].OnTapDelegateList += onPageSelected;
			pageEventListeners[i].OnPressEndDelegateList += onPageSelected;
		}

		// Marks that no day has been chosen yet, so show picks one the first time it runs.
		daySelectionFocus = -1;

		hide();
	}

	void updateInfo()
	{
		updateDaySelections();
		updatePageSelections();

		// The message appears when the focused page has no missions left.
		if(isPageAllComplete(daySelectionFocus, pageSelectionFocus))
			allCompleteMessage.GetComponent<UIComponent>().show();
		else allCompleteMessage.GetComponent<UIComponent>().hide();
			
		newbieMissionScrollAdder.updateInfo();
	}
	
	public void open(bool animated)
	{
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
			// Only an answer of 0 cancels; an unset -1 lets the claim continue.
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


		yield return StartCoroutine( missionCenter.completeMission(missionInfoObject) );
		missionCenter.missions.Remove(missionInfoObject);
		// The grid must be rebuilt before updateInfo, because the tab notifications and complete
		// checks read missions.
		updateMissions();
		updateInfo();
	}

	public void jumpToAnother(MissionDynamicInfoObject mission)
	{
		missionJumpTo = mission;
		menuDialogs.jumpToAnother.turnOn();
	}
	
	public override void show ()
	{
	    base.show ();
		
		if(daySelectionFocus == -1)
		{
			// The current day is used as a zero-based index like the tabs; for example, a value of
			// 9 is clamped to 6, the last day.
			daySelectionFocus = missionCenter.getNewbieMissionCurrentDay();
			if(daySelectionFocus >= TOTAL_DAYS) daySelectionFocus = TOTAL_DAYS - 1;
		}

		updateMissions();
		updateInfo();
	}

	public override void hide ()
	{
		base.hide ();
	}

	#endregion

	#region Utilities

	void updateMissions()
	{
		missions.Clear();
		for(int i = 0; i < TOTAL_DAYS; ++i)
		{
			missions.Add(new List<List<MissionDynamicInfoObject>>());
			for(int j = 0; j < PAGE_SIZE; ++j)
			{
				missions[i].Add(new List<MissionDynamicInfoObject>());
			}
		}

		for(int i = 0; i < missionCenter.missions.Count; ++i)
		{
			var mission = missionCenter.missions[i];
			if(missionCenter.isNewbieMission(mission))
			{
				int day = getDay(mission);
				// Missions whose day digit is 0 are skipped and never appear on any tab.
				if(day <= 0) continue;
				
				int page = getPage(mission);

				missions[day - 1][page].Add(mission);
			}
		}
	}

	void updateDaySelections()
	{
		int currentDay = missionCenter.getNewbieMissionCurrentDay();
		for(int i = 0; i < dayBackgrounds.Length; ++i)
		{
			if(i == daySelectionFocus)
			{
				dayBackgrounds[i].sprite = dayFocusBg;
				dayTitles[i].color = dayTextFocusColor;
				dayEventListeners[i].GetComponent<BoxCollider2D>().enabled = true;
			}
			else
			{
				// Days after the current day are drawn closed and their colliders disabled so they
				// can't be tapped. The focused day always stays tappable.
				if(i > currentDay)
				{
					dayBackgrounds[i].sprite = dayClosedBg;
					dayTitles[i].color = dayTextNonFocusColor;
					dayEventListeners[i].GetComponent<BoxCollider2D>().enabled = false;
				}
				else 
				{
					dayBackgrounds[i].sprite = dayOpenedBg;
					dayTitles[i].color = dayTextNonFocusColor;
					dayEventListeners[i].GetComponent<BoxCollider2D>().enabled = true;
				}
			}

			// Only reached days get marks: a reward dot when any of their missions is finished,
			// and a complete mark when every page is empty.
			if(i <= currentDay && isAnyDayFinished(i))
				dayRewardNotifications[i].show();
			else dayRewardNotifications[i].hide();

			if(i <= currentDay && isDayAllComplete(i))
				dayCompleteNotifications[i].show();
			else dayCompleteNotifications[i].hide();
		}
	}

	void updatePageSelections()
	{
		for(int i = 0; i < pageBackgrounds.Length; ++i)
		{
			if(i == pageSelectionFocus)
			{
				pageBackgrounds[i].sprite = pageFocusBg;
				pageTitles[i].color = pageTextFocusColor;
			}
			else
			{
				pageBackgrounds[i].sprite = pageNonFocusBg;
				pageTitles[i].color = pageTextNonFocusColor;
			}

			// Page titles depend on both the focused day and the page, each passed as a one-based
			// number.
			pageTitles[i].setText( dbManager.localeString("dialogs", "newbieMission", "page", (daySelectionFocus + 1).ToString(), (i + 1).ToString()) );

			if(isAnyPageFinished(daySelectionFocus, i))
				pageRewardNotifications[i].show();
			else pageRewardNotifications[i].hide();

			if(isPageAllComplete(daySelectionFocus, i))
				pageCompleteNotifications[i].show();
			else pageCompleteNotifications[i].hide();
		}
	}

	void onDaySelected(GameObject obj)
	{
		for(int i = 0; i < dayEventListeners.Length; ++i)
		{
			if(obj == dayEventListeners[i].gameObject)
			{
				// Tapping the already focused day plays no sound and causes no refresh.
				if(daySelectionFocus != i) 
				{
					SFXspeaker.play(gameObject, "click");
					daySelectionFocus = i;
					updateInfo();
				}
				break;
			}
		}
	}

	void onPageSelected(GameObject obj)
	{
		for(int i = 0; i < pageEventListeners.Length; ++i)
		{
			if(obj == pageEventListeners[i].gameObject)
			{
				if(pageSelectionFocus != i) 
				{
					SFXspeaker.play(gameObject, "click");
					pageSelectionFocus = i;
					updateInfo();
				}
				break;
			}
		}
	}

	int getDay(MissionDynamicInfoObject mission)
	{
		// The tens digit of groupType is the day and the units digit is the page. For example, 132
		// gives 132 % 100 = 32 and 32 / 10 = 3 for day 3, and 132 % 10 = 2 for page 2
		// (PAGE_CONSUME).
		return missionCenter.settings[mission.taskID].groupType % 100 / 10;
	}

	int getPage(MissionDynamicInfoObject mission)
	{
		return missionCenter.settings[mission.taskID].groupType % 10;
	}

	public bool isDepositMission(MissionDynamicInfoObject mission)
	{
		return getPage(mission) == PAGE_DEPOSIT;
	}

	bool isAnyDayFinished(int dayIndex)
	{
		// Walks all PAGE_SIZE page lists of the day and stops at the first page that has a
		// finished mission.
		for(int i = 0; i < missions[dayIndex].Count; ++i)
		{
			if(isAnyPageFinished(dayIndex, i))
				return true;
		}

		return false;
	}

	bool isDayAllComplete(int dayIndex)
	{
		for(int i = 0; i < missions[dayIndex].Count; ++i)
		{
			if(!isPageAllComplete(dayIndex, i))
				return false;
		}

		return true;
	}
	
	bool isAnyPageFinished(int dayIndex, int pageIndex)
	{
		return (missions[dayIndex][pageIndex].Find(x => x.finished) != null);
	}

	bool isPageAllComplete (int dayIndex, int pageIndex)
	{
		// An empty page counts as complete, because claimed missions are removed from the list.
		return (missions[dayIndex][pageIndex].Count == 0);
	}

	#endregion
}
