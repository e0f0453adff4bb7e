/*
 * Draws one mission row: a localized title and description, up to two reward items, and either a
 * progress bar or a claim button depending on whether the mission is finished. MissionScrollAdder
 * creates the row and calls initialize once with the owning dialog, then calls setMissionDisplay
 * on each refresh. The button hands the stored mission back to MissionDialog.getReward. Static
 * data comes from missionCenter.settings, keyed by the mission's taskID.
 */
using UnityEngine;

public class MissionDisplay : UIIcon
{
	DatabaseManager			dbManager;
	MissionCenter			missionCenter;
	MissionDialog			missionDialog;
	
	MissionStaticInfoObject	data;
	
	public TextMeshEx		missionName;
	public TextMeshEx		missionIndex;
	public TextMeshEx		rewardTittle;
	
	public UIIcon			missionIcon_01;
	public UIIcon			missionIcon_02;
	public UIIcon			missionIcon_03;
	public UIButton			actionBtn;
	public UILabel			actionBtnLabel;
	
	public UIIcon			missionProgress;
	public TextMeshEx		missionProgreesLabel;
	public HealthBar		missionProgressBar;
	
	public ItemDisplay		itemDisplay_01;
	public ItemDisplay		itemDisplay_02;
	
	/// <summary>
	/// Null until setMissionDisplay runs; updateInfo and onActionBtnPress do nothing while it is
	/// null.
	/// </summary>
	MissionDynamicInfoObject missionInfo;
	
	
	public void initialize(MissionDialog missionDialog)
	{
		dbManager = DatabaseManager.getRuntime();
		missionCenter = dbManager.missionCenter;
		this.missionDialog = missionDialog;
		
		actionBtnLabel.transform.GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "mission", "reward"));
		rewardTittle.setText( dbManager.localeString("dialogs", "ranking", "reward") );
		
		itemDisplay_01.initialize(true, false);
		itemDisplay_02.initialize(true, false);
		
		missionProgressBar.initialize(1);
		
		// Both a tap and a press-end claim the reward.
		actionBtn.GetComponent<UIEventListener>().OnTapDelegateList += onActionBtnPress;
		actionBtn.GetComponent<UIEventListener>().OnPressEndDelegateList += onActionBtnPress;
		
		hide();
	}
	
	
	void updateInfo()
	{
		if(missionInfo == null)
		{
			return;
		}
		// Settings are looked up on every refresh, so a reused row picks up the new mission's
		// rewards and texts.
		data = missionCenter.settings[ missionInfo.taskID ];
		
		missionName.setText( dbManager.localeString("Missions", missionInfo.taskID, "title") );
		missionIndex.setText( dbManager.localeString("Missions", missionInfo.taskID, "text") );

		// Only the first two rewards have displays. For example, with three rewards the third is
		// not shown, and with none both displays are hidden.
		if(data.rewards.Count > 0)
		{
			itemDisplay_01.setItem( data.rewards[0] );
			itemDisplay_01.show();
		}
		else
		{
			itemDisplay_01.hide();
		}
		if(data.rewards.Count > 1)
		{
			itemDisplay_02.setItem( data.rewards[1] );
			itemDisplay_02.show();
		}
		else
		{
			itemDisplay_02.hide();
		}
		// A finished mission gets icon state 3 with the enabled claim button. Otherwise the row
		// gets state 2 with the progress bar and a disabled button.
		if(missionInfo.finished == true)
		{
			actionBtn.enabled = true;
			actionBtnLabel.color = new Color(1f, 1f, 1f, 1f);
			missionIconShow(3);
		}
		else
		{
			actionBtn.enabled = false;
			missionIconShow(2);
		}
	}
	
	public void setMissionDisplay(MissionDynamicInfoObject missionDynamicInfoObject)
	{
		missionInfo = missionDynamicInfoObject;
		updateInfo();
	}
	
	
	/// <summary>
	/// States 1 and 2 hide the button and show the progress parts; state 3 shows the button and
	/// hides both progress parts.
	/// </summary>
	void missionIconShow(int i)
	{
		if(i == 1)
		{
			missionIcon_01.show();
			missionIcon_02.hide();
			missionIcon_03.hide();
			
			actionBtn.hide();
			
			showMissionProgreessBar();
		}
		else if(i == 2)
		{
			missionIcon_01.hide();
			missionIcon_02.show();
			missionIcon_03.hide();
			
			actionBtn.hide();
			
			showMissionProgreessBar();
		}
		else if(i == 3)
		{
			missionIcon_01.hide();
			missionIcon_02.hide();
			missionIcon_03.show();
			
			actionBtn.show();
			
			missionProgress.hide();
			missionProgressBar.hide();
		}
	}
	
	
	public void onActionBtnPress(GameObject go)
	{
		if(missionInfo == null)
		{
			return;
		}
		missionDialog.getReward( missionInfo );
	}
	
	
	void showMissionProgreessBar()
	{
		
		// This local name hides the missionProgress field, which is why the field is reached
		// through this further down.
		MissionProgress missionProgress = missionCenter.getMissionProgress(missionInfo);
		
		missionProgreesLabel.text = missionProgress.progressLabel;
		
		missionProgressBar.setHPimmed( missionProgress.progressBar );
		missionProgressBar.show();
		this.missionProgress.show();
	}
	
	
	/// <summary>
	/// Passes the same cutoff flag and area to every child widget as to the row itself.
	/// </summary>
	public override void setCutoff(bool _cutoff, Vector4 _cutoffArea)
	{
		missionIcon_01.setCutoff(_cutoff, _cutoffArea);
		missionIcon_02.setCutoff(_cutoff, _cutoffArea);
		missionIcon_03.setCutoff(_cutoff, _cutoffArea);
		itemDisplay_01.setCutoff(_cutoff, _cutoffArea);
		itemDisplay_02.setCutoff(_cutoff, _cutoffArea);
		actionBtn.setCutoff(_cutoff, _cutoffArea);
		missionProgress.setCutoff(_cutoff, _cutoffArea);
		missionProgressBar.setCutoff(_cutoff, _cutoffArea);
		
		base.setCutoff(_cutoff, _cutoffArea);
	}
	
	public override void show()
	{
		// updateInfo returns early when no mission is set, and the row is still shown.
		updateInfo();
	
		base.show();
	}
	
	public override void hide()
	{
		// Hides every child part, including the progress bar and button that updateInfo may have
		// shown.
		missionIcon_01.hide();
		missionIcon_02.hide();
		missionIcon_03.hide();
		itemDisplay_01.hide();
		itemDisplay_02.hide();
		
		actionBtn.hide();
		
		missionProgress.hide();
		missionProgressBar.hide();
		
		base.hide();
	}
	
	
}
