/*
 * Modal dialog shown when an exploration finishes. open fills in the result, plays a bounce and a
 * sound, then polls the confirm trigger every frame. Once the full-screen collider is tapped, it
 * adds every result item to the tribe and hides. updateInfo shows the first result of type 500 or
 * above in the main panel and sends the rest to the scroll grid. OnExpAnim counts the acquired exp
 * down and fills the level's exp bar.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ExploreRewardsDialog : UIDialog {
    [Header("Basic")]
    public UILabel lv;
    public TextMeshEx title;
    public TextMeshEx mainRewardTitle;
    public TextMeshEx bonusTitle;
    public ExploreItemScrollAdder exploreItemScrollAdder;
    public BoxCollider2D confirmCollider;
    public TextMeshEx tapLabel;
    
    public UIIcon[] bgPanels;

    DatabaseManager dbManager;
    Discovery discovery;
    DiscoveryStaticInfoObject discoverSetting;
    int maxLv;

    [Header("Main Reward Panel")]
    public TextMeshEx rewardName;
    public SpriteRenderer mainReward;
    public TextMeshEx rewardDesc;

    [Header("Exp Panel")]
    public GuildProgressControl progressBar;
    public UILabel expValue;
    string expUnit = " exp";
    public UILabel acquiredExpLabel;
    
    /// <summary>
    /// Turned on by a tap or press-end on the confirm collider. open resets it first so a stale tap
    /// cannot close the dialog at once.
    /// </summary>
    public CoroutineUtility.Trigger confirm = new CoroutineUtility.Trigger();

    public override void initialize() {
        dbManager = DatabaseManager.getRuntime();

        tapLabel.setText( dbManager.localeString("dialogs", "exploreReward", "tap") );

        exploreItemScrollAdder.initializingAdder();

        progressBar.initialize(new SpriteSheet("UI/GuildDialog/Textures/SkillIcons"));

        UIEventListener listener = confirmCollider.GetComponent<UIEventListener>();
        listener.OnTapDelegateList += confirm.turnOn; 
        listener.OnPressEndDelegateList += confirm.turnOn;

        // The collider is stretched over the whole screen so a tap anywhere confirms.
        UIEventListener.setToFullScreen(confirmCollider);

        listener = confirmCollider.GetComponent<UIEventListener>();
        listener.OnTapDelegateList += confirm.turnOn; 
        listener.OnPressEndDelegateList += confirm.turnOn;
        hide();
    }

    public IEnumerator open(ItemInfoObject[] resultItem,  int acquiredExp, Discovery discovery) {
        this.discovery = discovery;
        confirmCollider.enabled = true;
        confirm.reset();
        updateInfo(resultItem,  acquiredExp);
        show();
        gameObject.AddComponent<BouncyEffect>().begin(0.4f, 1.5f, 1.5f, 0.05f, -0.1f);
        SFXspeaker.play(this.gameObject, "SE_Fuse", 0.5f);

        while (true) {
            if (confirm.isOn()) {
                
                // Items reach the tribe only after the confirm tap, not when the dialog opens.
                for (int i = 0; i < resultItem.Length; i ++) {
                    resultItem[i].addToTribe(dbManager.tribeInfo);
                }
                confirmCollider.enabled = false;
                break;
            }
            yield return null;
        }

        close();
    }
    
    private void updateInfo(ItemInfoObject[] resultItem,  int acquiredExp) {
        discoverSetting = dbManager.discoverStaticInfoObject[discovery.id][discovery.level];
        // The number of levels for this discovery is taken as the maximum level; at that level the
        // bar is full and reads MAX.
        maxLv = dbManager.discoverStaticInfoObject[discovery.id].Count;

        lv.text = "LV" + discovery.level.ToString();
        // bgPanels is indexed by level number, so it needs an entry for each level shown.
        bgPanels[discovery.level].show();
        acquiredExpLabel.text = "+" + acquiredExp;
        if (discovery.level == maxLv) {
            expValue.text = "MAX";
            progressBar.updateProgressBar(1f);
        }
        else {
            updateExpValue(discovery.exp);                
        }
        StartCoroutine(OnExpAnim(acquiredExp));
        List<ItemInfoObject> resultDisplay = new List<ItemInfoObject>();
        resultDisplay.AddRange(resultItem);
        // The main reward is the first result with type 500 or more; its type is read in the next
        // lines.
        ItemInfoObject mainRewardItem = resultDisplay.Find(x => x.type >= 500);

        rewardName.setText(dbManager.localeString("items", ((DatabaseManager.ItemType)mainRewardItem.type).ToString(), "name")); 
        mainReward.sprite = dbManager.getItemIcon(mainRewardItem.type);
        rewardDesc.setText(dbManager.localeString("items", ((DatabaseManager.ItemType)mainRewardItem.type).ToString(), "desc")); 
       
        // Remove drops only that one entry, so the grid shows all the other results.
        resultDisplay.Remove(mainRewardItem);    

        exploreItemScrollAdder.setItem(resultDisplay);     
    }

    private void close(){
        hide();
    }

    /// <summary>
    /// After 0.5 s, the acquired label counts down to 0 over one second. Below the max level, the
    /// bar also tweens from the current exp toward the new value, capped at the level requirement.
    /// Example: exp 80 plus 50 with requirement 100 gives a target of 100, and discovery.exp is
    /// then set to 100.
    /// </summary>
    private IEnumerator OnExpAnim(int acquiredExp) {
        float time = 1f;

        int targetExp = 0;
        yield return new WaitForSeconds(0.5f);

        // iTween calls the onupdate method by name, so renaming updateAcquiredExp or
        // updateExpValue stops the label updates.
        iTween.ValueTo(this.gameObject, iTween.Hash(               
                "from", acquiredExp,
                "to", 0,              
                "onupdatetarget", this.gameObject,
                "onupdate", "updateAcquiredExp",
                "time", time,
                "easetype", iTween.EaseType.linear
             ));

        if (discovery.level != maxLv) {
            if (discovery.exp + acquiredExp >= discoverSetting.exp) {
                targetExp = discoverSetting.exp;
            }
            else {
                targetExp = discovery.exp + acquiredExp;
            }
            iTween.ValueTo(this.gameObject, iTween.Hash(               
                "from", discovery.exp,
                "to", targetExp,              
                "onupdatetarget", this.gameObject,
                "onupdate", "updateExpValue",
                "time", time,
                "easetype", iTween.EaseType.linear
            ));

            yield return new WaitForSeconds(time);
            discovery.exp = targetExp;
        }
    }

    private void updateExpValue(int value) {
        expValue.text = value + expUnit + "/" + discoverSetting.exp + expUnit;
        // The bar shows the fraction of the level requirement; 40 of 100 gives 0.4.
        progressBar.updateProgressBar( value * 1f / discoverSetting.exp * 1f);
    }

    private void updateAcquiredExp(int value) {
        acquiredExpLabel.text = "+" + value.ToString();
    }

    /// <summary>
    /// Punches the bar's scale at the start of each 0.1 s slice, for round(time / 0.1) - 1 slices.
    /// Example: time 0.5 gives 4 punches.
    /// </summary>
    private IEnumerator progressBarScale(float time) {
        float timers = 0f;
        float frequency = 0.1f;

        int times = Mathf.RoundToInt (time / frequency);

		while (times > 1) {
            if (timers == 0) {
			    iTween.PunchScale(progressBar.gameObject, Vector3.one * 0.5f, frequency);
            }

			timers += Time.deltaTime;
			if (timers >= frequency) {
				times --;
				timers = 0;
			}
			yield return null;
		}
    }

    public override void hide()
    {        
        // Disabling the collider stops taps from setting confirm while the dialog is hidden.
        confirmCollider.enabled = false;
        foreach (var panel in bgPanels){
            if (panel != null)
                panel.hide();
        }
        base.hide();       
    }
}
