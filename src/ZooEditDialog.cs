/*
 * Shows and edits one dino from a Zoo and routes most button presses to HouseDialogs triggers.
 * initialize wires every control once and hides the dialog. open stores the zoo and its dino,
 * starts the feed panel and calls show, which rebuilds every label through updateInfo. While a
 * dino is set, Update redraws the stamina bars each frame and counts down the NPC speech bubble.
 * close waits for the feed panel's batch feed, then clears dino and hides, which stops Update. The
 * rename and info buttons are handled here, and the edit areas forward taps to HouseDialogs.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class ZooEditDialog : UIDialog
{
    DatabaseManager dbManager;
    HouseDialogs houseDialogs;
    public UIButton levelingBtn;
    public UIButton growingBtn;
    public UIButton evoluteBtn;
    public UIButton exploreBtn;
    public UIIcon unlockNewZone;
    public UIButton salvageBtn;
    public UIButton illustrationBtn;

    public UnityEngine.SpriteRenderer icon;
    public UILabel idLabel;
    public UIButton zoomInBtn;
    public UnityEngine.SpriteRenderer elementRenderer;
    public UnityEngine.SpriteRenderer genderRenderer;
    public UILabel nameLabel;
    public StarDisplay starDisplay;
    public UILabel nicknameLabel;
    public UIButton renameBtn;
    public UILabel lockLabel;
    public UIButton lockBtn;
    public DinoSoulDisplay dinoSoulDisplay;
    public BoxCollider2D soulEdit;

    public UIButton lvInfoBtn;
    public UILabel lv;
    public UILabel exp;
    public HealthBar expBar;
    public UIButton soulLvInfoBtn;
    public UILabel soulLv;
    public UILabel soulExp;
    public HealthBar soulExpBar;
    public UIButton hpInfoBtn;
    public UILabel hp;
    public UIButton dpsInfoBtn;
    public UILabel dps;
    public UILabel stamina;
    public UILabel staminaRecoverTime;
    public HealthBar staminaBar;
    public HealthBar animatedStaminaBar;

    public UIButton skinBtn;

    public DinoFeedPanel feedPanel;
    public DinoAbilityDesc dinoAbilityDesc;

    public BoxCollider2D warriorEdit;
    public UIIcon soldierStamina1;
    public TextMeshEx soldierStaminaLabel1;
    public UIIcon soldierStamina2;
    public TextMeshEx soldierStaminaLabel2;

    public RuneDisplay runeDisplay;
    public BoxCollider2D runeEdit;

    public BattleItemDisplay battleItemDisplay;
    public BoxCollider2D itemEdit;

    public DinoLevelInfoPage lvDialog;
    public DinoSoulInfoPage soulDialog;
    public DinoHpInfoPage hpDialog;
    public DinoDpsInfoPage dpsDialog;

    public UnityEngine.Transform npc;
    public UIIcon npcSpeechBubble;
    public TextMeshEx npcSpeechContext;
    /// <summary>
    /// Index into the gossip groups. npcTapped raises it by 1 or 2 on each tap, and open resets it
    /// to 0.
    /// </summary>
    int counter = 0;

    //state
    public Zoo zoo;
    public Dino dino;

    public Sprite lockBTNSprite = null;
    public Sprite lockBTNDownSprite = null;
    public Sprite unlockBTNSprite = null;
    public Sprite unlockBTNDownSprite = null;
    public Sprite[] elementSprites;
    public Sprite genderMaleSprite = null;
    public Sprite genderFemaleSprite = null;

    /// <summary>
    /// Seconds left before the speech bubble hides. A value of zero or below means no countdown;
    /// npcSpeaks sets it.
    /// </summary>
    float timer = -1.0f;

    public override void initialize()
    {
        dbManager = DatabaseManager.getRuntime();
        houseDialogs = this.transform.parent.GetComponent<HouseDialogs>();

        dbManager.GetComponent<NPCatlasManager>().applyCutoffSkin("Maya", npc.GetComponent<SkeletonAnimation>());

        // Child pages, bars and displays are initialized here once, before any open() can show
        // them.
        lvDialog.initialize();
        soulDialog.initialize();
        hpDialog.initialize();
        dpsDialog.initialize();

        expBar.initialize();
        soulExpBar.initialize();
        staminaBar.initialize();
        animatedStaminaBar.initialize();

        feedPanel.initialize(houseDialogs);
        dinoAbilityDesc.initialize();

        dinoSoulDisplay.initialize();
        runeDisplay.initialize();
        battleItemDisplay.initialize();


        this.transform.Find("Title").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "zoo", "title"));
        this.transform.Find("Name").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "zoo", "title"));
        levelingBtn.transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "leveling"));
        growingBtn.transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "growing"));
        evoluteBtn.transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "evolute"));
        exploreBtn.transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "watchTower", "title"));
        salvageBtn.transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "salvage"));
        illustrationBtn.transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "illustration"));
        skinBtn.transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "zoo", "skin"));

        this.transform.Find("DinoInfoArea/PassiveAbilityLabel").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "dinoInfo", "passiveAbilityLabel"));
        this.transform.Find("DinoInfoArea/AbilityLabel").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "dinoInfo", "abilityLabel"));

        UIEventListener uiListener;

        uiListener = this.transform.Find("ButtonCancel").GetComponent<UIEventListener>();
        // Cancel and Back map to separate HouseDialogs triggers, exit and back.
        uiListener.OnTapDelegateList += houseDialogs.exit.turnOn;
        uiListener.OnPressEndDelegateList += houseDialogs.exit.turnOn;

        uiListener = this.transform.Find("ButtonBack").GetComponent<UIEventListener>();
        uiListener.OnTapDelegateList += houseDialogs.back.turnOn;
        uiListener.OnPressEndDelegateList += houseDialogs.back.turnOn;

        uiListener = npc.GetComponent<UIEventListener>();
        uiListener.OnTapDelegateList += npcTapped;
        uiListener.OnPressEndDelegateList += npcTapped;

        uiListener = levelingBtn.GetComponent<UIEventListener>();
        uiListener.OnTapDelegateList += houseDialogs.leveling.turnOn;
        uiListener.OnPressEndDelegateList += houseDialogs.leveling.turnOn;

        uiListener = growingBtn.GetComponent<UIEventListener>();
        uiListener.OnTapDelegateList += houseDialogs.growing.turnOn;
        uiListener.OnPressEndDelegateList += houseDialogs.growing.turnOn;

        uiListener = evoluteBtn.GetComponent<UIEventListener>();
        uiListener.OnTapDelegateList += houseDialogs.evolute.turnOn;
        uiListener.OnPressEndDelegateList += houseDialogs.evolute.turnOn;

        uiListener = exploreBtn.GetComponent<UIEventListener>();
        uiListener.OnTapDelegateList += houseDialogs.explore.turnOn;
        uiListener.OnPressEndDelegateList += houseDialogs.explore.turnOn;

        uiListener = salvageBtn.GetComponent<UIEventListener>();
        uiListener.OnTapDelegateList += houseDialogs.salvage.turnOn;
        uiListener.OnPressEndDelegateList += houseDialogs.salvage.turnOn;

        uiListener = illustrationBtn.GetComponent<UIEventListener>();
        uiListener.OnTapDelegateList += houseDialogs.illustrate.turnOn;
        uiListener.OnPressEndDelegateList += houseDialogs.illustrate.turnOn;

        uiListener = zoomInBtn.GetComponent<UIEventListener>();
        uiListener.OnTapDelegateList += houseDialogs.zoomIn.turnOn;
        uiListener.OnPressEndDelegateList += houseDialogs.zoomIn.turnOn;

        uiListener = renameBtn.GetComponent<UIEventListener>();
        uiListener.OnTapDelegateList += updateNickname;
        uiListener.OnPressEndDelegateList += updateNickname;

        uiListener = lockBtn.GetComponent<UIEventListener>();
        uiListener.OnTapDelegateList += houseDialogs.lockDino.turnOn;
        uiListener.OnPressEndDelegateList += houseDialogs.lockDino.turnOn;

        uiListener = lvInfoBtn.GetComponent<UIEventListener>();
        uiListener.OnTapDelegateList += showLvDetail;
        uiListener.OnPressEndDelegateList += showLvDetail;

        uiListener = soulLvInfoBtn.GetComponent<UIEventListener>();
        uiListener.OnTapDelegateList += showSoulEffect;
        uiListener.OnPressEndDelegateList += showSoulEffect;

        uiListener = hpInfoBtn.GetComponent<UIEventListener>();
        uiListener.OnTapDelegateList += showHpDetail;
        uiListener.OnPressEndDelegateList += showHpDetail;

        uiListener = dpsInfoBtn.GetComponent<UIEventListener>();
        uiListener.OnTapDelegateList += showDpsDetail;
        uiListener.OnPressEndDelegateList += showDpsDetail;

        uiListener = skinBtn.GetComponent<UIEventListener>();
        uiListener.OnTapDelegateList += houseDialogs.skin.turnOn;
        uiListener.OnPressEndDelegateList += houseDialogs.skin.turnOn;

        // The four edit areas respond to tap only, unlike the buttons above, which also respond to
        // press-end.
        uiListener = warriorEdit.GetComponent<UIEventListener>();
        uiListener.OnTapDelegateList += houseDialogs.warriorEdit.turnOn;

        uiListener = runeEdit.GetComponent<UIEventListener>();
        uiListener.OnTapDelegateList += houseDialogs.runeEdit.turnOn;

        uiListener = itemEdit.GetComponent<UIEventListener>();
        uiListener.OnTapDelegateList += houseDialogs.itemEdit.turnOn;

        uiListener = soulEdit.GetComponent<UIEventListener>();
        uiListener.OnTapDelegateList += houseDialogs.equipSoul.turnOn;

        // hide() also turns off the edit colliders and the NPC collider, so nothing on the dialog
        // accepts taps until show() turns them on again.
        hide();
    }

    public void npcSpeaks(string text,
                          float timer = 2.5f)
    {
        // Null or empty text hides the bubble at once and leaves the existing timer alone.
        if (String.IsNullOrEmpty(text))
        {
            npcSpeechBubble.hide();
            return;
        }

        npcSpeechContext.setText(text);
        npcSpeechBubble.show();
        // Update counts this down only while the dialog is visible, then hides the bubble.
        this.timer = timer;
    }

    public void open(bool animated, Zoo zoo)
    {
        this.zoo = zoo;
        // dino must be set before show(), because show calls updateInfo, which reads it
        // throughout.
        dino = zoo.dino;
        counter = 0;

        // The feed panel coroutine is started but not awaited, so the dialog shows while it runs.
        StartCoroutine(feedPanel.setDino(dino.dynamicData));
        if (dbManager.exploreUnlockZone)
        {
            // Shown only when the flag is set; hide() always hides it again.
            unlockNewZone.show();
        }

        show();
        if (animated)
        {
            this.gameObject.AddComponent<BouncyEffect>().begin(0.4f, 1.5f, 1.5f, 0.05f, -0.1f);
            SFXspeaker.play(this.gameObject, "SE_Fuse", 0.5f);
        }

        // The illustration tutorial runs at most once. It is skipped if it has already been shown,
        // if the main tutorial is unfinished, or if a mission tutorial is running; otherwise the
        // flag is set and member data saved.
        if (dbManager.zooTutorialShow)
        {
            return;
        }
        if (!dbManager.missionCenter.isTutorialFinished() || dbManager.missionCenter.isAnyMissionTutorialExecuting())
        {
            return;
        }
        else
        {
            // show trial in zoo> illustration button once
            houseDialogs.illustrate.turnOn();
            dbManager.zooTutorialShow = true;
            dbManager.updateMemberData();
        }
    }

    public void updateInfo()
    {
        // The effective level cap is the smaller of the tribe level and the dino's current cap.
        // For example, tribe level 30 with curLevelCap 40 gives 30; it drives the LOCKED
        // experience state below.
        int maxLevelCap = dbManager.tribeInfo.tribalLevel;

        if (dino.curLevelCap < maxLevelCap)
        {
            maxLevelCap = dino.curLevelCap;
        }

        int maxStarLevel = Dino.getMaxStarLevel(dino.staticDataID, dbManager);
        // The soul level cap is the smaller of the soul level limit and the star level, raised to
        // at least 1. For example, limit 0 and star level 3 give 0, which becomes 1.
        int curSoulLevelCap = dino.dynamicData.getSoulLevelLimit() >= dino.starLevel ? dino.starLevel : dino.dynamicData.getSoulLevelLimit();
        curSoulLevelCap = curSoulLevelCap <= 0 ? 1 : curSoulLevelCap;

        //disable some buttons because they are useless
        if (996 <= dino.staticDataID && 
            dino.staticDataID < 1000)
        {
            // For static IDs 996 to 999, leveling, growing and evolving are all disabled and
            // grayed out.
            UIButton.disableLabeledButton(levelingBtn,
                                      levelingBtn.transform.Find("Label").GetComponent<UILabel>(),
                                      new Color(0.5f, 0.5f, 0.5f));

            UIButton.disableLabeledButton(growingBtn,
                                      growingBtn.transform.Find("Label").GetComponent<UILabel>(),
                                      new Color(0.5f, 0.5f, 0.5f));

            UIButton.disableLabeledButton(evoluteBtn,
                                      evoluteBtn.transform.Find("Label").GetComponent<UILabel>(),
                                      new Color(0.5f, 0.5f, 0.5f));
        }
        else
        {
            UIButton.enableLabeledButton(levelingBtn,
                                     levelingBtn.transform.Find("Label").GetComponent<UILabel>(),
                                     Color.white);
            // Growing is enabled only while the current cap is below the absolute max level.
            // Evolving needs a positive evoID.
            if (dino.curLevelCap < dino.maxLevel)
            {
                UIButton.enableLabeledButton(growingBtn,
                                         growingBtn.transform.Find("Label").GetComponent<UILabel>(),
                                         Color.white);
            }
            else
            {
                UIButton.disableLabeledButton(growingBtn,
                                          growingBtn.transform.Find("Label").GetComponent<UILabel>(),
                                          new Color(0.5f, 0.5f, 0.5f));
            }

            if (dino.evoID > 0)
            {
                UIButton.enableLabeledButton(evoluteBtn,
                                         evoluteBtn.transform.Find("Label").GetComponent<UILabel>(),
                                         Color.white);
            }
            else
            {
                UIButton.disableLabeledButton(evoluteBtn,
                                          evoluteBtn.transform.Find("Label").GetComponent<UILabel>(),
                                          new Color(0.5f, 0.5f, 0.5f));
            }
        }

        // The skin ID is padded to five digits, so skin 12 loads "DinoInfo_No00012". The ID label
        // uses three digits, so 7 shows "NO.007".
        icon.sprite = Resources.Load<Sprite>("Dino/Icons/DinoInfo_No" + dino.curSkin.ToString("00000"));
        idLabel.text = "NO." + dino.staticDataID.ToString("000");
        // The element enum value indexes elementSprites directly, so the array needs an entry for
        // every element value.
        elementRenderer.sprite = elementSprites[(int)dino.dynamicData.element];
        // A gender of 1 picks the male sprite; any other value picks the female one.
        genderRenderer.sprite = dino.dynamicData.gender == 1 ? genderMaleSprite : genderFemaleSprite;
        nameLabel.textEx = dbManager.localeString("dinos", dino.staticDataID, "name");
        // The second argument is the number of stars still missing. For example, star level 2 out
        // of a max of 5 passes 3.
        starDisplay.show(dino.starLevel,
                         Dino.getMaxStarLevel(dino.staticDataID, dbManager) - dino.starLevel);
        nicknameLabel.textEx = dino.nickname;
        lockLabel.textEx = dino.isLock ? dbManager.localeString("dialogs", "locked") : 
                                       dbManager.localeString("dialogs", "unlocked");
        (lockBtn.renderer as SpriteRenderer).sprite = dino.isLock ? lockBTNSprite : unlockBTNSprite;
        lockBtn.normal = dino.isLock ? lockBTNSprite : unlockBTNSprite;
        lockBtn.pressed = dino.isLock ? lockBTNDownSprite : unlockBTNDownSprite;

        dinoSoulDisplay.show(dino.equipDinoIds, SoulEquipDialog.FilterType.dino);

        // At max level this shows "LV:50(MAX)"; otherwise it shows level over curLevelCap, such as
        // "LV:12/30", not over the tribe-limited cap.
        lv.text = "LV:" + (dino.level >= dino.maxLevel ? dino.maxLevel.ToString() + "(MAX)" :
                                                         dino.level.ToString() + "/" + dino.curLevelCap.ToString());
        // Soul level counts as MAX when it reaches the star level; otherwise it is shown over the
        // soul level cap computed above.
        soulLv.textEx = "S.LV:" + (dino.soulLevel >= dino.starLevel ? dino.soulLevel.ToString() + "(MAX)" :
                                                                      dino.soulLevel.ToString() + "/" + curSoulLevelCap.ToString());
        
        
        hp.text = "HP:" + dino.maxHP.ToString();
        dps.text = "DPS:" + dino.dps.ToString("0.#");
        // Order matters here. Max level wins first; then a level at or above the effective cap
        // shows LOCKED with an empty bar; otherwise the bar shows exp/maxExp, for example 40/100 =
        // 0.4.
        if (dino.level >= dino.maxLevel)
        {
            exp.text = "EXP:MAX";
            expBar.setHPimmed(1.0f);
        }
        else if (dino.level >= maxLevelCap)
        {
            exp.text = "EXP:LOCKED";
            expBar.setHPimmed(0.0f);
        }
        else
        {
            exp.text = "EXP:" + dino.exp.ToString() + "/" + dino.maxExp.ToString();
            expBar.setHPimmed((float)dino.exp / (float)dino.maxExp);
        }

        // Soul experience shows MAX once soul level reaches the dino's max star level. It shows
        // LOCKED with a full bar if the level exceeds the limit or the experience has reached its
        // cap. Otherwise it shows the ratio to nextSoulExpLimit.
        if (dino.soulLevel >= maxStarLevel)
        {
            soulExp.text = "Soul Exp:MAX";
            soulExpBar.setHPimmed(1.0f);
        }
        else if (dino.dynamicData.soulLevel > dino.dynamicData.getSoulLevelLimit())
        {
            soulExp.text = "Soul Exp:LOCKED";
            soulExpBar.setHPimmed(1.0f);
        }
        else if (dino.dynamicData.soulExp >= dino.dynamicData.getSoulExpLimit())
        {
            soulExp.text = "Soul Exp:LOCKED";
            soulExpBar.setHPimmed(1.0f);
        }
        else
        {
            soulExp.text = "Soul Exp:" + dino.soulExp + "/" + dino.nextSoulExpLimit;
            soulExpBar.setHPimmed((float)dino.soulExp / (float)dino.nextSoulExpLimit);
        }

        float st = dino.stamina;
        float animatedStamina = feedPanel.getAnimatedStamina();
        // The text uses the floored animated stamina over dbManager.dinoMaxStamina, while both
        // bars divide by dino.maxStamina. The solid bar uses the real stamina, the other the
        // animated value.
        stamina.text = "STAMINA:" + Mathf.FloorToInt(animatedStamina).ToString() + "/" +
                                                                     dbManager.dinoMaxStamina.ToString();
        staminaBar.setHPimmed(st / dino.maxStamina);
        animatedStaminaBar.setHPimmed(animatedStamina / dino.maxStamina);
        staminaRecoverTime.text = string.Empty;

        // The skin button appears only when more than one skin is available.
        if (dino.staticData.availableSkinIdList.Count <= 1)
        {
            skinBtn.hide();
        }
        else
        {
            skinBtn.show();
        }

        feedPanel.show();
        dinoAbilityDesc.setDino(dino.dynamicData);

        // Soldier stamina widgets are only switched on here, and hide() switches them off. A dino
        // without soldiers therefore shows none after a fresh show().
        if (dino.soldier1ID > 0)
        {
            soldierStamina1.gameObject.SetActive(true);
            soldierStaminaLabel1.gameObject.SetActive(true);

            // The soldier is looked up in the tribe's people by ID; the result is used without a
            // null check.
            People p = dbManager.tribeInfo.people.Find(x => x.id == dino.soldier1ID);
            string stStr = p.stamina + "/" + p.maxStamina;

            // Stamina of 1 or less is wrapped in a red rich-text tag. For example, "1/5" is drawn
            // in red.
            if (p.stamina <= 1)
            {
                stStr = "<color=#ff0000ff>" + stStr + "</color>";
            }

            soldierStaminaLabel1.setText(stStr);
        }

        if (dino.soldier2ID > 0)
        {
            soldierStamina2.gameObject.SetActive(true);
            soldierStaminaLabel2.gameObject.SetActive(true);

            People p = dbManager.tribeInfo.people.Find(x => x.id == dino.soldier2ID);
            string stStr = p.stamina + "/" + p.maxStamina;

            if (p.stamina <= 1)
            {
                stStr = "<color=#ff0000ff>" + stStr + "</color>";
            }

            soldierStaminaLabel2.setText(stStr);
        }

        runeDisplay.show(dino.runeID);

        battleItemDisplay.show(dino.battleItems);
    }

    void Update()
    {
        // dino is null before the first open and after close, and this check stops every per-frame
        // update then.
        if (dino == null)
        {
            return;
        }

        //check npc speaking timer
        if (!isHiding() && timer > 0.0f)
        {
           // The speech timer runs down only while visible, so hiding the dialog pauses the
           // countdown.
           timer -= Time.deltaTime;
           if (timer <= 0.0f)
            {
                npcSpeechBubble.hide();
            }
        }

        float st = dino.stamina;
        float animatedStamina = feedPanel.getAnimatedStamina();
        
        stamina.text = "STAMINA:" + Mathf.FloorToInt(animatedStamina).ToString() + "/" +
                                                                    dbManager.dinoMaxStamina.ToString();
        // The same stamina ratios as in updateInfo are redrawn every frame through setHP,
        // following the feed panel's animated value.
        staminaBar.setHP(st / dino.maxStamina);
        animatedStaminaBar.setHP(animatedStamina / dino.maxStamina);
        staminaRecoverTime.text = string.Empty;
    }

    public IEnumerator close()
    {
        // The batch feed finishes before dino is cleared, so Update keeps redrawing stamina while
        // the feed completes.
        yield return StartCoroutine(feedPanel.batchFeed(true));

        dino = null;
        hide();
    }

    public override void show()
    {
        // Each show sets the status bar field to clover.
        WindowManager.getRuntime().statusBar.setField(DatabaseManager.ItemType.clover);

        warriorEdit.enabled = true;
        runeEdit.enabled = true;
        itemEdit.enabled = true;
        soulEdit.enabled = true;
        npc.GetComponent<Renderer>().enabled = true;
        npc.GetComponent<BoxCollider2D>().enabled = true;
        // updateInfo runs before the bars and the base dialog are shown, so they first appear with
        // the current dino's values.
        updateInfo();
        expBar.show();
        soulExpBar.show();
        staminaBar.show();
        animatedStaminaBar.show();
        base.show();
    }

    public override void hide()
    {
        warriorEdit.enabled = false;
        runeEdit.enabled = false;
        itemEdit.enabled = false;
        soulEdit.enabled = false;
        // The NPC is hidden and untappable while the dialog is hidden, and show() turns both back
        // on.
        npc.GetComponent<Renderer>().enabled = false;
        npc.GetComponent<BoxCollider2D>().enabled = false;
        unlockNewZone.hide();
        npcSpeechBubble.hide();
        starDisplay.hide();
        dinoSoulDisplay.hide();
        runeDisplay.hide();
        battleItemDisplay.hide();
        expBar.hide();
        soulExpBar.hide();
        staminaBar.hide();
        animatedStaminaBar.hide();
        skinBtn.hide();
        feedPanel.hide();

        soldierStamina1.gameObject.SetActive(false);
        soldierStaminaLabel1.gameObject.SetActive(false);
        soldierStamina2.gameObject.SetActive(false);
        soldierStaminaLabel2.gameObject.SetActive(false);

        // Only the soul info page is closed here; the other info pages are left as they are.
        soulDialog.hide();

        base.hide();
    }

    public void npcTapped(GameObject go)
    {
        // Random.Range with integers excludes the upper bound, so each tap adds 1 or 2.
        counter += UnityEngine.Random.Range(1, 3);

        string[] left = dbManager.getGossipingGroup("AIhint(ZooEditDialog)", counter);
        string[] right = dbManager.getGossipingGroup("AIhint(WatchtowerDialog)", counter);

        string[] textLines = new string[left.Length + right.Length];
        left.CopyTo(textLines, 0);
        right.CopyTo(textLines, left.Length);

        // Both gossip groups are joined, and index 0 or 1 is picked, so only the first two lines
        // of the combined array can be spoken. With one line in the left group, index 1 is the
        // first line of the right group.
        npcSpeaks(textLines[UnityEngine.Random.Range(0, 2)], 2.5f);
    }

    public void updateNickname(GameObject go)
    {
        StartCoroutine(renameRoutine());
    }

    IEnumerator renameRoutine()
    {
        // Starts from the current nickname, so closing the input without a callback leaves it
        // unchanged. The input is limited to 16.
        string newName = dino.nickname;
        yield return StartCoroutine(SystemDialog.inputDialog(dbManager.localeString("dialogs", "dinoInfo", "dinoRename"),
                                                             newName, TouchScreenKeyboardType.Default, 16,
                                                             (string r) =>
                                                             {
                                                                 newName = r as string;
                                                             }));


        if (!WordFilter.isValid(newName))
        {
            // A rejected name waits for the warning to be confirmed, then reverts to the old
            // nickname, so nothing is saved.
            yield return StartCoroutine(SystemDialog.confirmDialog(dbManager.localeString("dialogs", "invalidWord"),
                                                                   String.Empty));

            newName = dino.nickname;
        }

        // The local name is changed at once and the label refreshed. The server rename coroutine
        // is started without waiting for its result.
        if (newName != dino.nickname)
        {
            dino.nickname = newName;
            StartCoroutine(dbManager.reNickname(dino.id, newName));
            updateInfo();
        }
    }

    public void openShop()
    {
        houseDialogs.gotoShop.turnOn();
    }

    public void showLvDetail(GameObject go)
    {
        // Each info button opens its page with the current dino's dynamic data, so it relies on
        // dino being set by open().
        lvDialog.show(dino.dynamicData);
    }

    public void showSoulEffect(GameObject go)
    {
        soulDialog.show(dino.dynamicData);
    }

    public void showHpDetail(GameObject go)
    {
        hpDialog.show(dino.dynamicData);
    }

    public void showDpsDetail(GameObject go)
    {
        dpsDialog.show(dino.dynamicData);
    }
}
