/*
 * One row of the newbie-mission list, drawn either as a deposit entry (a store event's title and
 * description) or as a normal entry (localized text, progress bar, up to two reward items and a
 * button that reads receive or go-to). initialize must run once first: it fills the fixed titles,
 * wires both function buttons to one handler and hides the row. setMissionData stores the mission,
 * looks up its static settings by taskID and redraws, and show redraws again from the stored
 * mission. The button handler hands the mission back to the owning dialog, which claims the reward
 * or navigates.
 */
using UnityEngine;

public class NewbieMissionDisplay : UIIcon {
    public UIIcon normalType;
    public UIIcon depositType;

    public UIIcon normalBackground;
    public UIIcon depositBackground;

    public TextMeshEx normalMissionTitle;
    public TextMeshEx depositMissionTitle;
    public TextMeshEx normalRewardTitle;
    public TextMeshEx depositRewardTitle;

    public TextMeshEx normalInfoText;
    public TextMeshEx depositInfoText;
    public TextMeshEx depositRewardText;

    public HealthBar progressBar;
    public TextMeshEx progressCount;

    public ItemDisplay itemDisplay_01;
    public ItemDisplay itemDisplay_02;

    public UIEventListener normalFunctionButton;
    public TextMeshEx normalFunctionText;

    public UIEventListener depositFunctionButton;
    public TextMeshEx depositFunctionText;

    public Sprite rewardNormalSprite;
    public Sprite rewardPressSprite;
    public Sprite gotoNormalSprite;
    public Sprite gotoPressSprite;

    DatabaseManager dbManager;
    MissionCenter missionCenter;
    NewbieMissionDialog newbieMissionDialog;

    /// <summary>
    /// data is the static settings entry for mission.taskID and mission is its live state;
    /// setMissionData sets both together, so updateInfo always reads a matching pair.
    /// </summary>
    MissionStaticInfoObject data;
    MissionDynamicInfoObject mission;

    public void initialize( NewbieMissionDialog newbieMissionDialog ) {
        dbManager = DatabaseManager.getRuntime();
        missionCenter = dbManager.missionCenter;
        this.newbieMissionDialog = newbieMissionDialog;

        normalMissionTitle.setText( dbManager.localeString( "dialogs", "newbieMission", "mission" ) );
        depositMissionTitle.setText( dbManager.localeString( "dialogs", "newbieMission", "mission" ) );
        normalRewardTitle.setText( dbManager.localeString( "dialogs", "newbieMission", "reward" ) );
        depositRewardTitle.setText( dbManager.localeString( "dialogs", "newbieMission", "reward" ) );
        depositFunctionText.setText( dbManager.localeString( "dialogs", "newbieMission", "goTo" ) );

        itemDisplay_01.initialize( true, false );
        itemDisplay_02.initialize( true, false );

        progressBar.initialize();

        // Tap and press-end on either button call the same handler, which chooses its action from
        // mission.finished rather than from which button fired.
        normalFunctionButton.OnTapDelegateList += onFunctionBtnPress;
        normalFunctionButton.OnPressEndDelegateList += onFunctionBtnPress;
        depositFunctionButton.OnTapDelegateList += onFunctionBtnPress;
        depositFunctionButton.OnPressEndDelegateList += onFunctionBtnPress;

        // Rows start hidden; showing them later calls updateInfo.
        hide();
    }

	public void setMissionData( MissionDynamicInfoObject mission ) {
        this.mission = mission;
        data = missionCenter.settings[mission.taskID];
        updateInfo();
    }

    void updateInfo() {
        // Guards a show that happens before setMissionData has ever stored a mission.
        if ( mission == null ) {
            return;
        }
        if ( newbieMissionDialog.isDepositMission( mission ) ) {
            normalType.hide();
            // The row's height is copied from the variant's background because the scroll adder
            // reads UIComponent.height to stack rows, so deposit and normal rows take different
            // space.
            GetComponent<UIComponent>().height = depositBackground.height;
            progressBar.gameObject.SetActive( false );

            // For deposit missions data.maxCount is used as a key into storeEventData, not as a
            // count.
            StoreEventStaticInfoObject storeEvent = dbManager.shop.storeEventData[data.maxCount];
            depositInfoText.setText( storeEvent.title );
            depositRewardText.setText( storeEvent.desc );
        }
        else { 
            depositType.hide();
            GetComponent<UIComponent>().height = normalBackground.height;
            progressBar.gameObject.SetActive( true );

            normalInfoText.setText( dbManager.localeString( "Missions", mission.taskID.ToString(), "text" ) );
            MissionProgress progress = missionCenter.getMissionProgress( mission );
            // A finished mission shows the localized complete text in place of the progress label.
            progressCount.text = mission.finished ? dbManager.localeString( "dialogs", "complete" ) : progress.progressLabel;
            // Clamp01 keeps the bar within 0 to 1, e.g. a progress of 1.3 draws as 1.
            progressBar.setHPimmed( Mathf.Clamp01( progress.progressBar ) );

            // Only the first two rewards have slots: with three rewards the third is not shown,
            // and with none both slots are hidden.
            if ( data.rewards.Count > 0 ) {
                itemDisplay_01.setItem( data.rewards[0] );
                itemDisplay_01.show();
            }
            else {
                itemDisplay_01.hide();
            }

            if ( data.rewards.Count > 1 ) {
                itemDisplay_02.setItem( data.rewards[1] );
                itemDisplay_02.show();
            }
            else {
                itemDisplay_02.hide();
            }

            // Label and sprites follow the same test as onFunctionBtnPress, so the button reads
            // receive exactly when a press will call getReward.
            if ( mission.finished ) {
                normalFunctionText.setText( dbManager.localeString( "dialogs", "newbieMission", "receive" ) );
                normalFunctionButton.GetComponent<UIButton>().normal = rewardNormalSprite;
                normalFunctionButton.GetComponent<UIButton>().pressed = rewardPressSprite;
            }
            else {
                normalFunctionText.setText( dbManager.localeString( "dialogs", "newbieMission", "goTo" ) );
                normalFunctionButton.GetComponent<UIButton>().normal = gotoNormalSprite;
                normalFunctionButton.GetComponent<UIButton>().pressed = gotoPressSprite;
            }
        }
    }

    void onFunctionBtnPress( GameObject go ) {
        if ( mission == null ) {
            return;
        }
        if ( mission.finished ) {
            newbieMissionDialog.getReward( mission );
        }
        else {
            newbieMissionDialog.jumpToAnother( mission );
        }
    }

    public override void show() {
        base.show();
        updateInfo();
    }

    public override void hide() {
        base.hide();
        // The progress bar is switched off explicitly; updateInfo turns it back on only for normal
        // missions.
        progressBar.gameObject.SetActive( false );
    }

    public override void setCutoff( bool _cutoff, Vector4 _cutoffArea = new Vector4() ) {
        base.setCutoff( _cutoff, _cutoffArea );
        // The progress bar gets the same clip area so it is clipped together with the row while
        // scrolling.
        progressBar.setCutoff( _cutoff, _cutoffArea );
    }
}
