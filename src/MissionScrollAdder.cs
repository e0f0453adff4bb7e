/*
 * Fills the mission dialog's scroll field with MissionDisplay rows for the tab chosen by the
 * dialog's sortingOption. updateInfo rebuilds the filtered list, instantiates rows only when more
 * are needed, fills or hides each pooled row, and then sizes the content area. Rows are kept and
 * reused, so the pool grows to the largest list seen so far and never shrinks.
 */
using UnityEngine;
using System.Collections.Generic;

public class MissionScrollAdder : UIScrollFieldAdder
{
	DatabaseManager					dbManager;
	MissionCenter					missionCenter;
	MissionDialog					missionDialog;
	TextMeshEx						hint;
	
	/// <summary>
	/// Missions for the current tab, cleared and refilled by getMissionList on each update.
	/// </summary>
	List<MissionDynamicInfoObject>	missionList = new List<MissionDynamicInfoObject>();
	
	public Transform				missionDisplayPrefab;
	/// <summary>
	/// Pooled rows in display order; row i shows missionList[i] when that entry exists.
	/// </summary>
	List<Transform>					items = new List<Transform>();
	
	
	public void initializingAdder(MissionCenter missionCenter)
	{
		dbManager = DatabaseManager.getRuntime();
		this.missionCenter = missionCenter;
		// The dialog is taken from the parent, so this object must sit directly under the
		// MissionDialog.
		missionDialog = transform.parent.GetComponent<MissionDialog>();
		hint = transform.Find("Content/Hint").GetComponent<TextMeshEx>();
		
		base.initializingAdder();
	}
	
	public override void updateScrollFieldElements ()
	{
	}
	
	public override void updateInfo()
	{
		dbManager.inspectResetTime();
		
		getMissionList();
		
		//adding missionDisplay(s)
		if(items.Count < missionList.Count)
		{
			// New rows start at the current pool size, so createNewElement always finds row i - 1
			// already placed.
			for(int i = items.Count; i < missionList.Count; i++)
			{
				createNewElement(i);
			}
		}
		
		// info update
		for(int i = 0; i < items.Count; i++)
		{
			MissionDisplay temp = items[i].GetComponent<MissionDisplay>();
			
			if(i < missionList.Count)
			{
				temp.setMissionDisplay( missionList[i] );
				showAnItem(items[i]);
			}
			else
			{
				// Rows beyond the list are hidden rather than destroyed, ready for a longer list
				// later.
				hideAnItem(items[i]);
			}
		}
		
		
		content.transform.localPosition = new Vector3(0, 0, 0);
		content.width = scrollField.width;
		
		// With two or fewer rows, the content simply matches the field height.
		if(missionList.Count <= 2)
		{
			content.height = scrollField.height;
		}
		else
		{
			// Example: padding y+w of 0.4, a row height of 2, margin y+w of 0.2 and 3 missions
			// give 0.4 + 6 + 0.6 = 7. A result below the field height is raised to it.
			content.height = padding.y + padding.w;
			content.height += items[0].GetComponent<UIComponent>().height * missionList.Count;
			content.height += (margin.y + margin.w) * (missionList.Count);
			if(content.height < scrollField.height)
			{
				content.height = scrollField.height;
			}
		}
	}
	
	void getMissionList()
	{
		missionList.Clear();
		
		switch(missionDialog.sortingOption)
		{
			case 1:
				foreach(MissionDynamicInfoObject mission in missionCenter.missions)
				{
					if( missionCenter.isDailyMission(mission) )
					{
						missionList.Add(mission);
					}
				}
				
				// An empty tab shows a localized hint; otherwise the hint text is cleared.
				if(missionList.Count > 0)
				{
					hint.setText( string.Empty );
				}
				else
				{
					hint.setText( dbManager.localeString("dialogs", "mission", "noDialyMissionNotification") );
				}
				break;
				
			case 2: 
				foreach(MissionDynamicInfoObject mission in missionCenter.missions)
				{
					// The ordinary tab takes missions whose settings groupType is 2, plus the
					// newbieGetGoulgem task.
					if( mission.taskID == MissionCenter.newbieGetGoulgem // is diamond mission, is ordinary mission temporarily
					 || missionCenter.settings[mission.taskID].groupType == 2 )
					{
						missionList.Add(mission);
					}
				}
				
				if(missionList.Count > 0)
				{
					hint.setText( string.Empty );
				}
				else
				{
					hint.setText( dbManager.localeString("dialogs", "mission", "noOrdinaryMissionNotification") );
				}
				break;
				
			case 3:
				foreach(MissionDynamicInfoObject mission in missionCenter.missions)
				{
					if( missionCenter.isAchievementMission(mission) )
					{
						missionList.Add(mission);
					}
				}
				
				if(missionList.Count > 0)
				{
					hint.setText( string.Empty );
				}
				else
				{
					hint.setText( dbManager.localeString("dialogs", "mission", "noAchievementMissionNotification") );
				}
				break;
		}
	}
	
	
	protected override void createNewElement(int i)
	{
		Transform newElement = Transform.Instantiate(missionDisplayPrefab) as Transform;
		newElement.GetComponent<MissionDisplay>().initialize(missionDialog);
		
		items.Add(newElement);
		content.addChild(newElement.GetComponent<UIIcon>());
		
		Vector3 positionAdjustment = new Vector3(4.2f, 0, -0.1f);
		float itemHeight = newElement.GetComponent<UIComponent>().height;
		if(i == 0)
		{
			// The first row's centre sits padding.y + margin.y + half a row height below the top.
			// Each later row sits one height plus margin.w + margin.y below the previous one.
			// Example: padding.y 0.1, both margins 0.05 and height 2 give -1.15, then -3.25.
			positionAdjustment.y = -(padding.y + margin.y + itemHeight/2) ;
		}
		else
		{
			positionAdjustment.y = items[i - 1].localPosition.y;
			
			positionAdjustment.y -= itemHeight + margin.w + margin.y;
			
		}
		newElement.localPosition = positionAdjustment;
		
	}
}
