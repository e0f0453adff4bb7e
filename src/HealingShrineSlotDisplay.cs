/*
 * Shows one slot of the healing shrine dialog, run by a small state machine with Idle, Processing,
 * Collecting and Locked states. initialize must run first: it builds the states, sets the fixed
 * hint texts, hooks up the speed-up, collect and unlock buttons, and hides the slot. setData then
 * picks the starting state from the produce setting, the slot's produce data and an optional
 * unlock requirement. While the slot is shown, Update ticks the machine so that Processing redraws
 * its countdown and moves to Collecting once the end time passes. A successful collect harvest
 * returns the slot to Idle.
 */
using UnityEngine;
using dbM = DatabaseManager;
using System;

public class HealingShrineSlotDisplay : UIIcon
{
    DatabaseManager dbManager;
    HouseDialogs houseDialogs;
    HealingShrineDialog healingShriceDialog;

    public BoxCollider2D dropArea;
    public int produceId {
        get;
        private set;
    }
    public int produceCost {
        get;
        private set;
    }

    public Villager patient;

    [Header("Idle Panel")]
    public UIIcon idlePanel;
    public UIIcon dragGlow;
    public TextMeshEx idleHint;

    [Header("Processing Panel")]
    public UIIcon processingPanel;
    public UILabel healingCountdownLbl;
    public TextMeshEx processingHint;
    public UILabeledButton speedUpBtn;
    public UIIcon soulgemIcn;
    public UILabel soulgemCostLbl;

    [Header("Collecting Panel")]
    public UIIcon collectingPanel;
    public TextMeshEx collectingHint;
    public TextMeshEx tapHint;
    public UIEventListener collectCollider;

    [Header("Locked Panel")]
    public UIIcon lockedPanel;
    public UIIcon unLockedSoulgemIcn;
    public UILabel unLockedCostLabel;
    public UIButton unLockedBtn;
    public TextMeshEx lockedHint;

    LivingAreaRequirement requirement;
    FSMSystem produceFSM;
    ProduceSetting setting;
    ProduceData data;
    People people;

    /// <summary>
    /// End of the current healing, as data.startProduceTime plus setting.produceTime;
    /// onExcuteProcessing reads it in milliseconds, and it is zero while idle.
    /// </summary>
    long produceEndTime;
    public void initialize(HouseDialogs houseDialogs, HealingShrineDialog healingShrineDialog)
    {
        dbManager = dbM.getRuntime();
        this.houseDialogs = houseDialogs;
        this.healingShriceDialog = healingShrineDialog;

        produceFSM = new FSMSystem();
        produceFSM.addState(new UIDisplayState(FSMStateID.Idle,onIdle,onIdleExit,null));
        UIDisplayState processingState = new UIDisplayState(FSMStateID.Processing,onProcessing,onProcessingExit,onExcuteProcessing);
        // checkIfProduceEnding acts as the Processing state's transition check, which lets the
        // slot leave Processing on its own without any button press.
        processingState.setTransition(checkIfProduceEnding);
        produceFSM.addState(processingState);
        produceFSM.addState(new UIDisplayState(FSMStateID.Collecting,onCollecting,onCollectingExit,null));
        produceFSM.addState(new UIDisplayState(FSMStateID.Locked,onLocked,onLockedExit,null));

        processingHint.setText(dbManager.localeString("dialogs","healingShrine","healing"));
        collectingHint.setText(dbManager.localeString("dialogs","healingShrine","complete"));
        tapHint.setText(dbManager.localeString("dialogs","confirm"));
        idleHint.setText(dbManager.localeString("dialogs","healingShrine","dragHint"));

        soulgemCostLbl.color = dbManager.getCurrencyColor(dbM.ItemType.soulGem);

        UIEventListener listener = speedUpBtn.GetComponent<UIEventListener>();
        // Each handler is subscribed to both the tap and the press-end events of its listener.
        listener.OnTapDelegateList += speedUpBtnPressed;
        listener.OnPressEndDelegateList += speedUpBtnPressed;

        listener = collectCollider;
        listener.OnTapDelegateList += collectBtnPressed;
        listener.OnPressEndDelegateList += collectBtnPressed;

        listener = unLockedBtn.GetComponent<UIEventListener>();
        listener.OnTapDelegateList += unLockBtnPressed;
        listener.OnPressEndDelegateList += unLockBtnPressed;

        // hide calls produceFSM.leave, so the machine has to be built above before this call.
        hide();
    }

    void Update() 
    {
        // Before initialize the machine is null, and a hidden slot does no per-frame work.
        if(isHiding() || produceFSM == null)
            return;
        produceFSM.update();

        // The patient's skeleton animation is advanced by hand here, and only once people data has
        // been set.
        if(people != null)
            patient.sAnim.Update(Time.deltaTime);
    }

    public void setData(int produceId,ProduceData data,People people,LivingAreaRequirement requirement = null)
    {
        // An unknown produceId returns early and leaves every field and the current state as they
        // were.
        if(!dbManager.produceSetting.ContainsKey(produceId))
            return;

        setting = dbManager.produceSetting[produceId];
        this.produceId = produceId;
        this.data = data;
        this.people = people;
        this.requirement = requirement;
        produceCost = setting.coinCost;

        // A requirement takes priority, so a slot that has one shows Locked even when produce data
        // exists.
        if(requirement != null)
            produceFSM.switchState(FSMStateID.Locked);
        else if(data == null)
        {
            produceFSM.switchState(FSMStateID.Idle);
            produceEndTime = 0;
        }
        else
        {
            // For example, a start of 1000 and a produceTime of 60000 give an end of 61000. With
            // now at 70000 the slot opens in Collecting; at exactly 61000 it opens in Processing,
            // and checkIfProduceEnding switches it once now exceeds the end.
            produceEndTime = data.startProduceTime + setting.produceTime;
            if(data.startProduceTime + setting.produceTime < dbM.now)
                produceFSM.switchState(FSMStateID.Collecting);
            else
                produceFSM.switchState(FSMStateID.Processing);
        }
    }

    public void onIdle()
    {
        dropArea.enabled = true;
        idlePanel.show();
    }
    public void onIdleExit()
    {
        dropArea.enabled = false;
        idlePanel.hide();
    }

    public void onProcessing()
    {
        processingPanel.show();
        // The villager is rebuilt from people on each entry, so people must not be null in this
        // state.
        initializePatient();
        patient.sAnim.state.SetAnimation(0,"action_hurt",true);
        showPatient();
    }
    public void onProcessingExit()
    {
        processingPanel.hide();
    }

    public void onCollecting()
    {
        collectingPanel.show();
        initializePatient();
        patient.sAnim.state.SetAnimation(0,"action_happy_05",true);
        showPatient();
    }
    public void onCollectingExit()
    {
        collectingPanel.hide();
        hidePatient();
    }

    public void onLocked()
    {
        lockedPanel.show();
        // This needs the requirement from setData; the Locked state is entered only when one was
        // given.
        unLockedCostLabel.text = requirement.requiredSoulgem.ToString();
        lockedHint.setText(dbManager.localeString("dialogs","healingShrine","unLockHint"));

        // Centres the cost label and its icon on the unlock button, set slightly toward the
        // camera.
        UILabel.centerWithIcon(unLockedSoulgemIcn,unLockedCostLabel,unLockedBtn.transform.position + Vector3.back * 0.1f,0.08f);    
    }
    public void onLockedExit()
    {
        lockedPanel.hide();
    }

    public void checkIfProduceEnding()
    {
        if(produceEndTime < dbM.now)
            produceFSM.switchState(FSMStateID.Collecting);

    }
  
    public void onExcuteProcessing()
    {
        // Both remaining times count down to the same end when produceEndTime was set from this
        // data. For example, an end of 61000 with now at 31000 gives 30000 ms for the countdown
        // text, and a 30 s span for the soul gem speed-up price.
        TimeSpan remainTimeSpan = new TimeSpan((produceEndTime - dbM.now) * TimeSpan.TicksPerMillisecond);
        long remainTimeMillisecond = setting.produceTime - (dbM.now - data.startProduceTime);
        healingCountdownLbl.textEx = UILabel.getTimeLeftString(remainTimeMillisecond);
        soulgemCostLbl.text = string.Format("{0}",dbM.speedUpSoulGemRate(remainTimeSpan));
        UILabel.centerWithIcon(soulgemIcn,soulgemCostLbl,speedUpBtn.transform.position + Vector3.back * 0.1f,0.08f); 
    }

    void initializePatient() 
    {
         // people comes from the last setData call.
         patient.initialize(people,dbManager.tribeInfo.country,true);
    }

    void speedUpBtnPressed(GameObject go) 
    {
        // The slot is recorded on the shrine dialog before the speed-up dialog opens.
        healingShriceDialog.activatedSlotDisplay = this; 
        houseDialogs.speedupHealing.turnOn();
    }
    void collectBtnPressed(GameObject go) 
    {
        // The stamina refill, the removal from produceDataList and the state switch below run
        // once the harvest result comes back, and only when it succeeded: a failed harvest brings
        // no item and leaves the slot collecting.
        StartCoroutine(DBCharvestProduceResourceExt.harvestProduceResource(dbManager,produceId,x => {},y => {
            if(y == null)
                return;
            people.refillStamina();
            SFXspeaker.play(gameObject,"villager_stamina_refill",0.5f);            
            // The entry is removed by its produceId key, so the slot no longer has pending produce
            // data.
            dbManager.tribeInfo.produceDataList.Remove(produceId);

            produceFSM.switchState(FSMStateID.Idle);
            healingShriceDialog.updateInfo();
            dbManager.missionCenter.updateMissionProgress(MissionCenter.MissionGroup.healingVillager,1);
            dbManager.missionCenter.updateMissionProgress(MissionCenter.MissionGroup.newbieHealingVillager,1);
        },z => {}));
    }

    void unLockBtnPressed(GameObject go) 
    {
        healingShriceDialog.activatedSlotDisplay = this;
        houseDialogs.unlockPeopleSlot.turnOn();
    }
    public bool isIdling()
    {
        return produceFSM.currentState.ID == FSMStateID.Idle;
    }
    public bool isProcessing()
    {
        return produceFSM.currentState.ID == FSMStateID.Processing;
    }
    public bool isCollecting()
    {
        return produceFSM.currentState.ID == FSMStateID.Collecting;
    }
    public bool isJustUnlocking()
    {
        // This is true only right after a Locked to Idle switch, until the next switch changes
        // preStateID.
        return produceFSM.preStateID == FSMStateID.Locked && isIdling();
    }
    public void switchToCollect()
    {
        produceFSM.switchState(FSMStateID.Collecting);
    }
    public void switchToIdle()
    {
        produceFSM.switchState(FSMStateID.Idle);
    }
    public int getUnlockRequireSoulgem()
    {
        // This is valid only when setData was given a requirement.
        return requirement.requiredSoulgem;
    }

    void showPatient() 
    {
        patient.gameObject.SetActive(true);
        // One update applies the animation just set before the patient is drawn.
        patient.sAnim.Update(Time.deltaTime);
    }
    void hidePatient() 
    {
        patient.gameObject.SetActive(false);
    }
    public override void hide()
    {
        dragGlow.hide();
        idlePanel.hide();
        processingPanel.hide();
        collectingPanel.hide();
        lockedPanel.hide();

        hidePatient();
        produceFSM.leave();
        dropArea.enabled = false;
        base.hide();
    }


}
