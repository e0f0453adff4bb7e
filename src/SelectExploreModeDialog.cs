/*
 * Lets the player spend a dino's stamina to explore a zone, or spend soul gems to raise the zone's
 * level, while showing stamina, zone experience and reward lists. initialize wires the buttons
 * once and hides the dialog. The caller then runs open as a coroutine: it stores the zone display
 * and zoo, shows the dialog (show runs updateInfo), and polls the close and explore triggers once
 * per frame. Each frame while visible, Update keeps the stamina label and bars in step with the
 * feed panel's animated stamina. When either trigger fires, open waits for the feed panel's
 * batchFeed and then hides the dialog.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class SelectExploreModeDialog : UIDialog
{
    private DatabaseManager dbManager;
    private HouseDialogs houseDialogs;

    [Header("Basic Info")]
    public UILabel title;
    public TextMeshEx fixRewardTitle;
    public TextMeshEx randomRewardTitle;
    public UIButton cancel;
    public UIButton exploreBtn;
    public UIIcon[] bgPanels;

    [Header("Cost Panel")]
    public UIIcon costPanel;
    public TextMeshEx costStaminaLabel;
    public TextMeshEx btnLabel;
    public UILabel time3;

    public UIIcon lvUpPanel;
    public UIButton lvUpBtn;
    public UILabel lvUpCost;
    public TextMeshEx lvUpDes;
    public UIIcon lvUpSoulGemIcon;

    public UIIcon dinoInfoPanel;
    public UIIcon dinoPic;
	public NumberAddAnimation dinoStaminaLabel;
	public UILabel dinoMaxStamina;
	public HealthBar staminaBar;
    public HealthBar animatedStaminaBar;

    /// <summary>
    /// The low positions are read from the scene layout in initialize. The high Y values replace
    /// them when the zone is at its top level and the level-up panel is hidden.
    /// </summary>
    private Vector3 lowPosForDinoInfo;
    private Vector3 lowPosForFeedPanel;
    private float highYForDinoInfo;
    private float highYForFeedPanel;

    /// <summary>
    /// Set by updateInfo from the zone's product time. Compared with the dino's stamina to decide
    /// whether the explore button is enabled.
    /// </summary>
    private int costStamina;

    [Header("Feed Panel")]
    public DinoFeedPanel feedPanel;

    [Header("Exp Panel")]
    public UIIcon expPanel;
    public UILabel lv;
    public GuildProgressControl progressBar;
    public UILabel expValue;
    public UILabel acquiredExpLabel;

    [Header("Reward Panel")]
    public UIIcon fixRewardPanel;
    public SelectExploreModeFixRewardPanel fixRewardScrollAdder;

    public UIIcon randomPanel;
    public SelectExploreModeRandomRewardScrollAdder randomRewardScrollAdder;
    public SelectExploreModeRandomRewardScrollAdderLocked randomRewardScrollAdderLocked;

    [Header("Reward Effect")]
    public GameObject manaRitual;
    public GameObject manaRitualType2;

    public SpriteRenderer whiteScreen;

    private Transform levelupHint;

    public BoxCollider2D blockPress;

    /// <summary>
    /// Holds one entry per manaRitual child, captured in initialize before any tween moves them.
    /// The level-up animation calls resetPos on each entry to undo its MoveTo.
    /// </summary>
    private List<ParticleInfoObject> particles = new List<ParticleInfoObject>();
    
    private Zoo zoo;
    private ExploreDisplay curExploreDisplay;
    /// <summary>
    /// True from the explore press onward. It switches Update from immediate to animated bar
    /// updates and stops Update from re-enabling the explore button.
    /// </summary>
    private bool isExploring = false;

    /// <summary>
    /// open replaces both triggers on every call. Without that, a trigger left on by the previous
    /// session would end the next session on its first frame.
    /// </summary>
    private CoroutineUtility.Trigger close = new CoroutineUtility.Trigger();
    private CoroutineUtility.Trigger explore = new CoroutineUtility.Trigger();
    
    public override void initialize()
    {
        dbManager = DatabaseManager.getRuntime();
        houseDialogs = transform.parent.GetComponent<HouseDialogs>();
        blockPress = transform.Find("BlockPress").GetComponent<BoxCollider2D>();

        progressBar.initialize(new SpriteSheet("UI/GuildDialog/Textures/SkillIcons"));
        fixRewardScrollAdder.initialize();
        randomRewardScrollAdder.initializingAdder();
        randomRewardScrollAdderLocked.initializingAdder();
        feedPanel.initialize(houseDialogs);
        staminaBar.initialize(1f);
        animatedStaminaBar.initialize(1f);
		dinoMaxStamina.text = "/" + dbManager.dinoMaxStamina;

        // Snapshots each child's position before any animation moves it.
        foreach (Transform pos in manaRitual.transform) {
            particles.Add(new ParticleInfoObject(pos));
        }

		dinoStaminaLabel.showFloatText = false;

        lowPosForDinoInfo = dinoInfoPanel.transform.localPosition;
        lowPosForFeedPanel = feedPanel.transform.localPosition;
        highYForDinoInfo = 0.207f;
        highYForFeedPanel = 0.177f;

        btnLabel.setText(dbManager.localeString("dialogs", "watchTower", "title"));
        fixRewardTitle.setText(dbManager.localeString("dialogs", "selectExploreMode", "fixRewardTitle"));
        randomRewardTitle.setText(dbManager.localeString("dialogs", "selectExploreMode", "randomRewardTitle"));
        
		UIEventListener exploreBtnListener = exploreBtn.GetComponent<UIEventListener>();
		exploreBtnListener.OnTapDelegateList += new VoidDelegate(onStartExplorePressed);
		exploreBtnListener.OnPressEndDelegateList += new VoidDelegate(onStartExplorePressed);
		UIEventListener cancelBtnListener = cancel.GetComponent<UIEventListener>();
		cancelBtnListener.OnTapDelegateList += new VoidDelegate((go)=> {
            close.turnOn();
        });
		cancelBtnListener.OnPressEndDelegateList += new VoidDelegate((go)=> {
            close.turnOn();
        });
        UIEventListener lvUpBtnListener = lvUpBtn.GetComponent<UIEventListener>();
        lvUpBtnListener.OnTapDelegateList += new VoidDelegate(onLevelUpPressed);
        lvUpBtnListener.OnPressEndDelegateList += new VoidDelegate(onLevelUpPressed);

        UIEventListener feedBtnListener = feedPanel.feedBtn.GetComponent<UIEventListener>();
        feedBtnListener.OnTapDelegateList += new VoidDelegate((go) => {
            // After a feed, explore becomes available as soon as the dino's stamina covers the
            // cost computed by the last updateInfo.
            exploreBtn.enabled = zoo.dino.stamina >= costStamina;
        });

        UIEventListener.setToFullScreen(blockPress);
        UIEventListener blockPressListener = blockPress.GetComponent<UIEventListener>();
        blockPressListener.OnTapDelegateList += new VoidDelegate(UIEventListener.blockTapEvent);
        blockPressListener.OnPressEndDelegateList += new VoidDelegate(UIEventListener.blockTapEvent);

        // The dialog starts hidden, so Update returns early until open shows it.
        hide();
    }

    void Update() {
        // Returning while hidden also keeps the rest of Update from reading zoo before open has
        // assigned it.
        if (isHiding()) {
            return;
        }
        if (zoo.dino != null) {
            // The button is re-enabled only outside the explore flow. The flow disables it itself
            // and turns it back on when it finishes.
            if (!exploreBtn.enabled && !isExploring) {
                exploreBtn.enabled = zoo.dino.stamina >= costStamina;
            }
            float dinoSta = zoo.dino.stamina;
            float feedPanelSta = feedPanel.getAnimatedStamina();
            // While exploring, the label and bars animate towards their targets; otherwise they
            // snap. The label shows the feed panel's animated stamina floored, so 37.8 displays as
            // 37.
            if (isExploring) {
                dinoStaminaLabel.changeTargetNumber(
                    Mathf.FloorToInt(feedPanel.getAnimatedStamina()), 
                    1f
                );
                staminaBar.setHP(dinoSta / zoo.dino.maxStamina);
                animatedStaminaBar.setHP(feedPanelSta / zoo.dino.maxStamina);
            }
            else {
                dinoStaminaLabel.init(
                    Mathf.FloorToInt(feedPanel.getAnimatedStamina()), 
                    null
                );
                staminaBar.setHPimmed(dinoSta / zoo.dino.maxStamina);
                animatedStaminaBar.setHPimmed(feedPanelSta / zoo.dino.maxStamina);
            }
        }
    }


    public IEnumerator open(ExploreDisplay curExploreDisplay, Zoo zoo) {
        CameraControl.getRuntime().showFilter(-6);

        this.curExploreDisplay = curExploreDisplay;
        this.zoo = zoo;

        // Started alongside the rest of open and not awaited.
        StartCoroutine(feedPanel.setDino(zoo.dino.dynamicData));
        zoo.applyExploreBuffedEffect();

        isExploring = false;
        close = new CoroutineUtility.Trigger();
        explore = new CoroutineUtility.Trigger();

        show();

        // Checks once per frame. close is checked first, so if both triggers are on in the same
        // frame, houseDialogs.exit is not signalled.
        while (true) {
            if (close.isOn()) {
                break;
            }
            if (explore.isOn()) {
                houseDialogs.exit.turnOn();
                break;
            }
            yield return null;
        }

        CameraControl.getRuntime().showFilter(-5);        
        // Awaited, so the dialog hides only after the feed panel's batch feed coroutine has
        // finished.
        yield return StartCoroutine(feedPanel.batchFeed(true));

        hide();
    }

    
    void updateInfo() {
        Discovery curDiscover = curExploreDisplay.discovery;
        // The settings are looked up by zone id, then by the zone's current level.
        DiscoveryStaticInfoObject discoverSetting = dbManager.discoverStaticInfoObject[curDiscover.id][curDiscover.level];

        title.text = "zone " + curDiscover.id;

        // dino info
        float dinoSta = zoo.dino.stamina;
        float fpSta = feedPanel.getAnimatedStamina();
        staminaBar.setHPimmed(dinoSta / zoo.dino.maxStamina);
        animatedStaminaBar.setHPimmed(fpSta / zoo.dino.maxStamina);
        time3.text = UILabel.getTimeCostString(getExploreDuration(discoverSetting), "HM");


        // TimeSpan counts 100 ns ticks, so multiplying by 10000 treats productTime as
        // milliseconds: 7,200,000 gives 2 hours. Hours is the hour component of the span, not its
        // total hours.
        TimeSpan productTime = new TimeSpan(discoverSetting.productTime * 10000);
        costStamina = dbManager.getExploreStaminaCost(productTime.Hours);
        costStaminaLabel.setText(dbManager.getExploreStaminaDes(costStamina));

        dinoPic.spriteRenderer.sprite = Resources.Load<Sprite>(
            "Dino/Icons/DinoPick_No" + 
            dbManager.dinoSettings[zoo.dino.staticDataID].defaultSkinId.ToString("000")
        );
        

        // stamina and lvUp
        int showXp = Mathf.FloorToInt(feedPanel.getAnimatedStamina());
        dinoStaminaLabel.init(showXp, null);
        // This test uses the feed panel's floored animated stamina, whereas Update and the feed
        // button use zoo.dino.stamina.
        exploreBtn.enabled = showXp >= costStamina;

        lv.text = "LV" + curDiscover.level;
        // Each level has its own background panel. hide hides all of them, and the level-up
        // animation hides the old level's panel before the level changes.
        bgPanels[curDiscover.level].show();

        int maxLevel = dbManager.discoverStaticInfoObject[curDiscover.id].Count;

        // A level equal to the number of entries stored for the zone counts as the top level. The
        // level-up panel is hidden, and the dino info and feed panels move up into the space it
        // frees.
        if (curDiscover.level == maxLevel) {
            lvUpPanel.hide();
            Vector3 infoPos = dinoInfoPanel.transform.localPosition;
            infoPos.y = highYForDinoInfo;
            dinoInfoPanel.transform.localPosition = infoPos;
            infoPos = feedPanel.transform.localPosition;
            infoPos.y = highYForFeedPanel;
            feedPanel.transform.localPosition = infoPos;
            acquiredExpLabel.hide();
            expValue.text = "MAX";
            progressBar.updateProgressBar(1f);
        }
        else {
            // Restores the layout positions, because an earlier session at the top level may have
            // moved the panels up.
            dinoInfoPanel.transform.localPosition = lowPosForDinoInfo;
            feedPanel.transform.localPosition = lowPosForFeedPanel;
            lvUpPanel.show();
            lvUpCost.text = "" + discoverSetting.requireCost;
            UILabel.centerWithIcon(
                lvUpSoulGemIcon, lvUpCost, lvUpBtn.transform.position + Vector3.back * 0.1f, 0.08f
            );
            // Level-up becomes available once the zone's stored exp reaches the exp required for
            // this level.
            lvUpBtn.enabled = (curDiscover.exp >= discoverSetting.exp);
            lvUpDes.setText(dbManager.localeString("dialogs", "exploreLvUp", "title"));
            acquiredExpLabel.show();

            // The exp one exploration would earn is scaled by the ExpUp buff and truncated by the
            // cast. For example, 40 exp with a 0.25 buff gives 50.
            int acquiredExpByNumber = (int)(Discovery.getExploreExp(zoo.dino.level, curDiscover) *
                (1f + zoo.getBuffedEffect(DiscoverBuffSet.ExpUp)));
            expValue.text = "" + curDiscover.exp + " exp/" + discoverSetting.exp + " exp";
            // For example, 30 of 120 exp fills the bar to 0.25.
            progressBar.updateProgressBar((float)curDiscover.exp / (float)discoverSetting.exp);
            acquiredExpLabel.text = "+" + acquiredExpByNumber;
        }

        // reward list
        fixRewardScrollAdder.setItemInfo(discoverSetting.id);

        List<ItemInfoObject> list = new List<ItemInfoObject>();
        list.Clear();
        // The first four gifts of the current level form the random list. GetRange throws if the
        // level has fewer than four gifts.
        list.AddRange(discoverSetting.gifts.GetRange(0, 4));
        randomRewardScrollAdder.setRewardList(list, zoo.getAllBuffedEffect());

        list.Clear();
        // The locked list comes from the gifts of the entry stored under key 4, with their first
        // four removed.
        list.AddRange(dbManager.discoverStaticInfoObject[curDiscover.id][4].gifts);
        list.RemoveRange(0, 4);
        randomRewardScrollAdderLocked.setRewardList(curDiscover, list, zoo.getAllBuffedEffect());
    }

    /// <summary>
    /// Scales the product time down by the TimeDown buff and the guild Exploring skill effect. For
    /// example, 3,600,000 × (1 − 0.1 − 0.05) gives 3,060,000. Convert.ToInt64 rounds to the nearest
    /// value rather than truncating.
    /// </summary>
    private long getExploreDuration(DiscoveryStaticInfoObject discoverSetting) {
        return Convert.ToInt64(discoverSetting.productTime *
            (1f - zoo.getBuffedEffect(DiscoverBuffSet.TimeDown) -
            GuildStaticSkillInfoObject.getGuildStaticSkillInfo(
                GuildSkillList.Exploring, 
                dbManager, 
                dbManager.guildSummary
                ).effect)
            );
    }

    private void onStartExplorePressed(GameObject go) {
        // Both flags are set before the coroutine starts, so Update cannot turn the button back on
        // while the flow is running.
        isExploring = true;
        exploreBtn.enabled = false;
        StartCoroutine(onStartExploreFlowControl());
    }
    private IEnumerator onStartExploreFlowControl() {
		dinoStaminaLabel.showFloatText = true;
		ResourceType resourceType = ResourceType.Coin;
        // The server request is started without waiting for it, and the stamina is deducted
        // locally at once.
        StartCoroutine(dbManager.startExplore(curExploreDisplay.discovery.id, zoo.dino.id, (int)resourceType));

        zoo.dino.stamina -= costStamina;
        // These bars divide by dbManager.dinoMaxStamina, while Update divides by
        // zoo.dino.maxStamina.
        staminaBar.setHP((float)zoo.dino.stamina / (float)dbManager.dinoMaxStamina);
        animatedStaminaBar.setHP((float)zoo.dino.stamina / (float)dbManager.dinoMaxStamina);
		// Waits until the stamina bar's animation ends, plus 0.3 s, before the exploration starts.
		while (true) {
			if (!staminaBar.isAniming()) {
                yield return new WaitForSeconds(0.3f);
				break;
			}
			yield return null;
		}
        exploreBtn.enabled = true;
        zoo.startExplore(curExploreDisplay);
        dinoStaminaLabel.showFloatText = false;
        // Set last, so open's polling loop signals exit only after zoo.startExplore has run.
        explore.turnOn();
    }

    private void onLevelUpPressed(GameObject go) {
        StartCoroutine(onLevelUpFlowControl());
    }
    private IEnumerator onLevelUpFlowControl() {
        int soulgemCost = curExploreDisplay.discoverySetting.requireCost;

        // Stays −1 unless the dialog's callback sets it. Only 1 triggers any action.
        int ok = -1;
        // Without enough soul gems, the player is asked whether to go to the shop instead.
        if (dbManager.tribeInfo.soulGem < soulgemCost) {
            yield return StartCoroutine(SystemDialog.yesNoDialog(
                string.Format(dbManager.localeString("dialogs", "notEnoughCoinNorSoulgem"), soulgemCost, dbManager.tribeInfo.soulGem),
                (x) => { ok = x; }
            ));

            if (ok == 1) {
                houseDialogs.gotoShop.turnOn();
            }
        }
        else {
            yield return StartCoroutine(SystemDialog.confirmSpendSoulgemDialog(
                dbManager.localeString("dialogs", "confirmLvUpExploreWithSoulgem"), soulgemCost, 
                (x) => { ok = x; }
            ));

            if (ok == 1) {
                // The soul gems are deducted locally and the store update is awaited. The level-up
                // request is then started without waiting, and the animation runs.
                dbManager.tribeInfo.soulGem -= soulgemCost;
                yield return StartCoroutine(dbManager.shop.updateStoreEventWithUI(false, soulgemCost));
                StartCoroutine(dbManager.upDiscoveryLv(curExploreDisplay.discovery.id));
                yield return StartCoroutine(onLevelUpAnim(curExploreDisplay.discovery));
            }
        }
    }
    private IEnumerator onLevelUpAnim(Discovery discovery) {
        // blockPress catches taps across the full screen until the animation's last line disables
        // it.
        blockPress.enabled = true;
        float time = 0.5f;
        yield return new WaitForSeconds(0.3f);
        playManaRitual();
        // iTween calls updateExpValue by name on every frame, counting the displayed exp down to 0
        // over 0.5 s.
        iTween.ValueTo(gameObject, iTween.Hash(
            "from", discovery.exp,
            "to", 0,
            "onupdatetarget", this.gameObject,
            "onupdate", "updateExpValue",
            "time", time,
            "easetype", iTween.EaseType.linear
        ));
        yield return new WaitForSeconds(time + 0.2f);
        // Every ritual point flies to the same local spot. resetPos in particles puts them back
        // later.
        foreach (Transform point in manaRitual.transform) {
            iTween.MoveTo(point.gameObject, iTween.Hash(
                "position", new Vector3(3f, -1.5f),
                "islocal", true,
                "time", time,
                "easetype", iTween.EaseType.easeInBack
            ));
        }
        yield return new WaitForSeconds(time);

        whiteScreen.enabled = true;
        // Fades the white overlay's alpha from 0 to 1 through valueTo.
        iTween.ValueTo(whiteScreen.gameObject, iTween.Hash(
            "from", 0,
            "to", 1f,
            "onupdatetarget", this.gameObject,
            "onupdate", "valueTo",
            "time", 0.7f,
            "easetype", iTween.EaseType.easeOutCubic
        ));
        yield return new WaitForSeconds(0.2f);
        iTween.ScaleTo(this.gameObject, iTween.Hash(
            "scale", Vector3.one * 1.03f,
            "time", 0.5f,
            "easetype", iTween.EaseType.linear
        ));
        yield return new WaitForSeconds(0.3f);

        stopManaRitual();

        yield return new WaitForSeconds(0.1f);

        playManaRitualType2();

        yield return new WaitForSeconds(0.1f);

        // The old level's background is hidden first, because updateInfo shows the panel for the
        // new level.
        bgPanels[discovery.level].hide();
        discovery.level++;
        discovery.exp = 0;
        // updateInfo runs again so that cost, exp and rewards are read from the new level's
        // settings.
        updateInfo();
        curExploreDisplay.updateInfo();
        
        // Undoes the 1.03 ScaleTo before the punch.
        transform.localScale = Vector3.one;
        iTween.PunchScale(gameObject, Vector3.one * 0.3f, 0.2f);
        // Stops the flash tween before zeroing its alpha, so the tween cannot set the alpha again.
        iTween.Stop(whiteScreen.gameObject);
        valueTo(0f);
        whiteScreen.enabled = false;

        Vector2 screenCenter = new Vector2(
            CameraControl.getRuntime().transform.position.x, 
            CameraControl.getRuntime().transform.position.y
        );

        // The hint is spawned just above the camera centre at nearly zero scale. smoothMove then
        // grows it to 0.7 while moving it up.
        levelupHint = Instantiate<Transform>(
            Resources.Load<Transform>("Animations/DinoLeveling/LevelupHint"),
            new Vector3(screenCenter.x, screenCenter.y + 1f, -9.6f),
            Quaternion.identity
            ) as Transform;
        levelupHint.localScale = new Vector3(0.001f, 0.001f, 1f);
        StartCoroutine(AnimationManager.smoothMove(
            levelupHint, new Vector3(screenCenter.x, screenCenter.y + 2f, -9.67f), Vector3.one* 0.7f, 
            0.2f, 0.3f));

        foreach (ParticleInfoObject info in particles) {
            info.resetPos();
        }

        yield return new WaitForSeconds(1f);

        iTween.ValueTo(levelupHint.gameObject, iTween.Hash(
            "from", 1f,
            "to", 0,
            "onupdatetarget", this.gameObject,
            "onupdate", "levelUpHintFadeOut",
            "time", 0.7f,
            "easetype", iTween.EaseType.easeOutCubic
        ));
        yield return new WaitForSeconds(0.7f);

        // Destroys the hint only if it still exists, then clears the reference.
        if (levelupHint != null) {
            Destroy(levelupHint.gameObject);
            levelupHint = null;
        }

        blockPress.enabled = false;
    }
    /// <summary>
    /// Called by iTween's onupdate during the level-up count-down. For example, a value of 60
    /// against 120 required exp sets the bar to 0.5.
    /// </summary>
    private void updateExpValue(int value) {
        expValue.text = "" + value + " exp/" + curExploreDisplay.discoverySetting.exp + " exp";
        progressBar.updateProgressBar((float)value / (float)curExploreDisplay.discoverySetting.exp);
    }

    /// <summary>
    /// Refreshes all content before the dialog becomes visible.
    /// </summary>
    public override void show() {
        updateInfo();
        staminaBar.show();
        animatedStaminaBar.show();
        exploreBtn.show();

        base.show();
    }
    public override void hide() {
        lvUpPanel.hide();
        whiteScreen.enabled = false;
        blockPress.enabled = false;
        exploreBtn.hide();

        // Null entries in the array are skipped.
        foreach (UIIcon go in bgPanels) {
            if (go != null) {
                go.hide();
            }
        }

        staminaBar.hide();
        animatedStaminaBar.hide();

        base.hide();
    }

    private void playManaRitual() {
        foreach (Transform child in manaRitual.transform) {
            child.GetComponent<ParticleSystem>().Play();
        }
    }
    private void playManaRitualType2() {
        foreach (Transform child in manaRitualType2.transform) {
            child.GetComponent<ParticleSystem>().Play();
        }
    }
    private void stopManaRitual() {
        foreach (Transform child in manaRitual.transform) {
            child.GetComponent<ParticleSystem>().Stop();
        }
    }

    /// <summary>
    /// Changes only the white screen's alpha and keeps its colour.
    /// </summary>
    private void valueTo (float value) {
        Color color = whiteScreen.color;
        color.a = value;
        whiteScreen.color = color;
    }
    /// <summary>
    /// Changes only the spawned hint's alpha. Called by iTween while the hint fades out.
    /// </summary>
    private void levelUpHintFadeOut(float value) {
        Color color = levelupHint.GetComponent<SpriteRenderer>().color;
        color.a = value;
        levelupHint.GetComponent<SpriteRenderer>().color = color;
    }
}
