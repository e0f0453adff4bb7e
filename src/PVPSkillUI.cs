/*
 * Builds and refreshes the in-battle skill panel: two soldier buttons, a retreat button, three
 * battle item buttons and the skill button, with their cooldown and charm counters. Start hides
 * everything and loads the shared sprites. gameStepUse fills the panel at GamePlay and closes it
 * at GameOver. Once inGamePlay is set, Update polls the game manager's soldier and battle item
 * managers every frame and pushes their state into the buttons and counters. Replay mode gets only
 * the battle item icons, with no input events, and skips element animations and cooldown
 * visibility.
 */
using UnityEngine;
using System.Collections.Generic;

public class PVPSkillUI : MonoBehaviour {

    public PVPSkillButton           soldier_01_btn;
    public PVPSkillButton           soldier_02_btn;
    public PVPSkillButton 			soldier_retreat_btn;
    public PVPBattleIteamButton 	battleItem_01_btn;
    public PVPBattleIteamButton 	battleItem_02_btn;
    public PVPBattleIteamButton 	battleItem_03_btn;
	public PVPUIButton 				skill_btn;
    public Transform soldierUIContent;
    public Transform buttleIteamUIContent;

    public ImageFloatText soldier01CDImageText;
    public ImageFloatText soldier02CDImageText;
    public ImageFloatText retreatCDImageText;

    public ImageFloatText soldier01CharmImageText;
    public ImageFloatText soldier02CharmImageText;
    
    public SpriteRenderer           soldierElementIcon_01;
    public SpriteRenderer           soldierElementIcon_02;
    public Sprite                   elementSprite_Fire;
    public Sprite                   elementSprite_Water;
    public Sprite                   elementSprite_Wood;

    public Sprite                   empty_warrior;
    private PVPGameManager           pvpGameManager;
    private DatabaseManager          dbManager;

    /// <summary>
    /// Gates the polling in Update; gameStepUse sets it at GamePlay in both normal and replay mode.
    /// </summary>
    private bool                    inGamePlay;
    private SpriteSheet             battleItemSpriteSheet;
    private Sprite                  battleItemLockSprite;
    private Sprite                  battleItemEmptySprite;

	void Start () {
        pvpGameManager                      = PVPGameManager.getRuntime();
        dbManager                           = DatabaseManager.getRuntime();
        soldier_01_btn.GetComponent<UIButton>().hide();
        soldier_02_btn.GetComponent<UIButton>().hide();
        soldier_retreat_btn.GetComponent<UIButton>().hide();
        battleItem_01_btn.GetComponent<UIButton>().hide();
        battleItem_02_btn.GetComponent<UIButton>().hide();
        battleItem_03_btn.GetComponent<UIButton>().hide();
		skill_btn.hide();

        soldier01CharmImageText.init(0, "PVP/Textures/number");
        soldier02CharmImageText.init(0, "PVP/Textures/number");

        soldier01CDImageText.init(5, "PVP/Textures/number");
        soldier02CDImageText.init(5, "PVP/Textures/number");
        retreatCDImageText.init(5, "PVP/Textures/number");

        // Loaded once and reused for every battle item slot: the sheet supplies item icons by id,
        // and the lock and empty sprites stand for the -2 and -1 codes.
        battleItemSpriteSheet               = new SpriteSheet("UI/MenuDialog/Textures/BattleItem");
        battleItemLockSprite                = Resources.Load<Sprite>("PVP/Textures/Props/ItemLock_01");
        battleItemEmptySprite               = Resources.Load<Sprite>("PVP/Textures/Props/PVPItemEmpty_BG");
        soldier01CharmImageText.gameObject.SetActive(false);
        soldier02CharmImageText.gameObject.SetActive(false);

        soldier01CDImageText.gameObject.SetActive(false);
        soldier02CDImageText.gameObject.SetActive(false);
        retreatCDImageText.gameObject.SetActive(false);
    }

    void Update()
    {
        if (pvpGameManager != null && inGamePlay)
        {
            // Step codes from the battle item manager use the same -1 empty and -2 locked
            // convention as item ids, so each slot's state follows the manager every frame.
            setBattleIteamBtnType(battleItem_01_btn, pvpGameManager.pvpBattleItemManager.getBattleIteamStep(1));
            setBattleIteamBtnType(battleItem_02_btn, pvpGameManager.pvpBattleItemManager.getBattleIteamStep(2));
            setBattleIteamBtnType(battleItem_03_btn, pvpGameManager.pvpBattleItemManager.getBattleIteamStep(3));

            // Called every frame; setButtonUseful returns early when the flag is unchanged, so
            // sprites swap only on transitions.
            soldier_01_btn.setButtonUseful(pvpGameManager.pvpSoldierCreateManager.soldierCharmUse_1);
            soldier_02_btn.setButtonUseful(pvpGameManager.pvpSoldierCreateManager.soldierCharmUse_2);
            soldier_retreat_btn.setButtonUseful(pvpGameManager.pvpSoldierCreateManager.retreatUse);

            // In replay mode the element overlay is never driven from here.
            if (dbManager.pvpSetInfoObject.pvpMode != PvpModeSet.replay)
            {
                soldier_01_btn.setElementStrongAnimation(pvpGameManager.pvpSoldierCreateManager.isSoldierElementStrong_1);
                soldier_02_btn.setElementStrongAnimation(pvpGameManager.pvpSoldierCreateManager.isSoldierElementStrong_2);
            }
            skill_btn.skillEnergy = pvpGameManager.currentAngerPoint;

            soldier01CharmImageText.setTextInt(pvpGameManager.pvpSoldierCreateManager.soldierCharmAmount_01, Element.none, enumElementRelation.None);
            soldier02CharmImageText.setTextInt(pvpGameManager.pvpSoldierCreateManager.soldierCharmAmount_02, Element.none, enumElementRelation.None);

            // Cooldown and charm counters are rewritten every frame, even while their objects are
            // hidden.
            soldier01CDImageText.setTextInt(pvpGameManager.pvpSoldierCreateManager.getCharmCDTimer_1, Element.none, enumElementRelation.None);
            soldier02CDImageText.setTextInt(pvpGameManager.pvpSoldierCreateManager.getCharmCDTimer_2, Element.none, enumElementRelation.None);
            retreatCDImageText.setTextInt(pvpGameManager.pvpSoldierCreateManager.getRetreatCDTimer, Element.none, enumElementRelation.None);

            // Outside replays, each cooldown counter shows only while its timer is non-zero, so it
            // vanishes once the action is ready again; in replays the counters keep the hidden
            // state set in Start.
            if (dbManager.pvpSetInfoObject.pvpMode != PvpModeSet.replay)
            {
                soldier01CDImageText.gameObject.SetActive(pvpGameManager.pvpSoldierCreateManager.getCharmCDTimer_1 == 0 ? false : true);
                soldier02CDImageText.gameObject.SetActive(pvpGameManager.pvpSoldierCreateManager.getCharmCDTimer_2 == 0 ? false : true);

                retreatCDImageText.gameObject.SetActive(pvpGameManager.pvpSoldierCreateManager.getRetreatCDTimer == 0 ? false : true);
            }

        }
    }

    /// <summary>
    /// 設定技能頭像面板
    /// </summary>
    /// <param name="soldier_01">英雄1技能資料</param>
    /// <param name="soldier_02">英雄2技能資料</param>
    public void setSkillBtnPic(People soldier_01, People soldier_02, int skillID)
    {
        // 設置英雄1按鈕
        if (soldier_01 != null)
        {
            // Icon paths come from the profession number padded to three digits; for example,
            // profession 7 loads Soldier_007, Soldier_007_down and Soldier_007_disable.
            Sprite normalSprite             = Resources.Load<Sprite>("Soldier/Icons/Soldier_" + ((int)soldier_01.profession).ToString("000"));
            Sprite downSprite               = Resources.Load<Sprite>("Soldier/Icons/Soldier_" + ((int)soldier_01.profession).ToString("000") + "_down");
            Sprite unUseSprite              = Resources.Load<Sprite>("Soldier/Icons/Soldier_" + ((int)soldier_01.profession).ToString("000") + "_disable");
            soldier_01_btn.setSprite(normalSprite, downSprite, unUseSprite);
            soldierElementIcon_01.sprite    = getElementIconSprite(soldier_01.element); 
            soldier01CharmImageText.gameObject.SetActive(true);
        }
        else
        {
            // A missing soldier gets the empty_warrior placeholder for all three states, enlarged
            // to 1.5 scale, with no element icon and no charm counter.
            soldier_01_btn.setSprite(empty_warrior, empty_warrior, empty_warrior);
            soldier_01_btn.transform.localScale = new Vector3(1.5f, 1.5f, 1f);
            soldierElementIcon_01.sprite = null;
            soldier01CharmImageText.gameObject.SetActive(false);
        }

        // 設定英雄2按鈕
        if (soldier_02 != null)
        {
            Sprite normalSprite             = Resources.Load<Sprite>("Soldier/Icons/Soldier_" + ((int)soldier_02.profession).ToString("000"));
            Sprite downSprite               = Resources.Load<Sprite>("Soldier/Icons/Soldier_" + ((int)soldier_02.profession).ToString("000") + "_down");
            Sprite unUseSprite              = Resources.Load<Sprite>("Soldier/Icons/Soldier_" + ((int)soldier_02.profession).ToString("000") + "_disable");
            soldier_02_btn.setSprite(normalSprite, downSprite, unUseSprite);
            soldierElementIcon_02.sprite    = getElementIconSprite(soldier_02.element);
            soldier02CharmImageText.gameObject.SetActive(true);

        }
        else
        {
            soldier_02_btn.setSprite(empty_warrior, empty_warrior, empty_warrior);
            soldier_02_btn.transform.localScale = new Vector3(1.5f, 1.5f, 1f);
            soldierElementIcon_02.sprite = null;
            soldier02CharmImageText.gameObject.SetActive(false);
        }

        // PvE players below the soldier tutorial stage get no soldier or retreat buttons at all,
        // because those objects are deactivated rather than hidden.
        int stageID = dbManager.missionCenter.getTutorialStage();

        if(  dbManager.pvpSetInfoObject.pvpMode == PvpModeSet.PvE && stageID < MissionCenter.pvpSoldierTutorial)
        {
            soldier_01_btn.gameObject.SetActive(false);
            soldier_02_btn.gameObject.SetActive(false);
            soldier_retreat_btn.gameObject.SetActive(false);
        }else
        {
            soldier_01_btn.GetComponent<UIButton>().show();
            soldier_02_btn.GetComponent<UIButton>().show();
            soldier_retreat_btn.GetComponent<UIButton>().show();
            // Retreat starts unusable; Update enables it once the soldier manager's retreatUse
            // allows.
            soldier_retreat_btn.setButtonUseful(false);
        }

        // The skill button gets its icon from skillID and is shown in every non-replay game, even
        // when the tutorial deactivates the soldier buttons.
        skill_btn.setSkillIcon(skillID);
        skill_btn.show();
        return;
    }

    // 設置戰鬥道具圖示
    public void setBattleIteamBtnPic(List<int> iteamList)
    {
        // Expects at least three entries, one per slot, because a shorter list makes the List
        // indexer throw. The pressed state uses the empty background and the disabled state the
        // lock sprite.
        battleItem_01_btn.setSprite(getBattleIteamNormalSprite(iteamList[0]), battleItemEmptySprite, battleItemLockSprite);
        battleItem_02_btn.setSprite(getBattleIteamNormalSprite(iteamList[1]), battleItemEmptySprite, battleItemLockSprite);
        battleItem_03_btn.setSprite(getBattleIteamNormalSprite(iteamList[2]), battleItemEmptySprite, battleItemLockSprite);

        // The ids double as state codes here: -1 empties the slot, -2 locks it, and any other id
        // shows it as normal.
        setBattleIteamBtnType(battleItem_01_btn, iteamList[0]);
        setBattleIteamBtnType(battleItem_02_btn, iteamList[1]);
        setBattleIteamBtnType(battleItem_03_btn, iteamList[2]);

        battleItem_01_btn.GetComponent<UIButton>().show();
        battleItem_02_btn.GetComponent<UIButton>().show();
        battleItem_03_btn.GetComponent<UIButton>().show();
    }

    private void setBattleIteamBtnType(PVPBattleIteamButton btn, int btnType)
    {
        // Empty and locked slots are also made unusable; the normal branch calls only
        // setButtonNormal and makes no setButtonUseful call.
        if (btnType == -1)              {
            btn.setButtonEmpty();
            btn.setButtonUseful(false);
        } else if (btnType == -2)       {
            btn.setButtonLock();
            btn.setButtonUseful(false);
        } else {
            btn.setButtonNormal();
        }
    }

    private Sprite getBattleIteamNormalSprite(int iteamID)
    {
        Sprite sr       = null;

        // For -1 or -2 the shared empty or lock sprite is used; any other id looks up the sheet by
        // its text, so id 12 fetches "12".
        if (iteamID == -1)              {
            sr          = battleItemEmptySprite;
        } else if (iteamID == -2)       {
            sr          = battleItemLockSprite;
        } else {
            sr          = battleItemSpriteSheet.get(iteamID.ToString());    
        }
        return sr;
    }

    public void gameStepUse(PVPGameManager.PVPGameStep targetGameStep)
    {
        // Without PVP settings there is no mode to check, so the panel is closed at any step.
        if (dbManager.pvpSetInfoObject == null) { closeSkillUI(); return; }

        if (dbManager.pvpSetInfoObject.pvpMode == PvpModeSet.replay)
        {
            // Replays show only the battle item icons, made unusable first, and none of these
            // buttons is wired through setEvent.
            if (targetGameStep == PVPGameManager.PVPGameStep.GamePlay)
            {
                battleItem_01_btn.setButtonUseful(false);
                battleItem_02_btn.setButtonUseful(false);
                battleItem_03_btn.setButtonUseful(false);
                setBattleIteamBtnPic(pvpGameManager.pvpBattleItemManager.battleIteamList);
                inGamePlay                              = true;
            }else if(targetGameStep == PVPGameManager.PVPGameStep.GameOver)
            {
                closeSkillUI();
            }
            return;
        }

        // inGamePlay is set first so the next Update already polls the managers, and sprites are
        // assigned before the touch events are attached.
        if (targetGameStep == PVPGameManager.PVPGameStep.GamePlay)
        {
            inGamePlay                                  = true;
            //建立英雄與技能頭像面板资料
            setSkillBtnPic(pvpGameManager.soldier_01, pvpGameManager.soldier_02, pvpGameManager.skillID);
            soldier_01_btn.setEvent();
            soldier_02_btn.setEvent();
            soldier_retreat_btn.setEvent();
            battleItem_01_btn.setEvent();
            battleItem_02_btn.setEvent();
            battleItem_03_btn.setEvent();
            setBattleIteamBtnPic(pvpGameManager.pvpBattleItemManager.battleIteamList);                          // 設置戰鬥道具圖示
        }
        else if(targetGameStep == PVPGameManager.PVPGameStep.GameOver)
        {
            closeSkillUI();                                                                         // 遊戲戰鬥結束關閉技能面板
        }

    }

    /// <summary>
    /// Hides every button and counter, deactivates both containers, and stops the soldier element
    /// animations so their Cocos actions do not keep running.
    /// </summary>
    private void closeSkillUI()
    {

        battleItem_01_btn.GetComponent<UIButton>().hide();
        battleItem_02_btn.GetComponent<UIButton>().hide();
        battleItem_03_btn.GetComponent<UIButton>().hide();
        soldier_01_btn.GetComponent<UIButton>().hide();
        soldier_01_btn.stopElementStrongAnimation();
        soldier_02_btn.GetComponent<UIButton>().hide();
        soldier_02_btn.stopElementStrongAnimation();
        soldier_retreat_btn.GetComponent<UIButton>().hide();
        skill_btn.hide();
        soldierUIContent.gameObject.SetActive(false);
        buttleIteamUIContent.gameObject.SetActive(false);

        soldier01CharmImageText.gameObject.SetActive(false);
        soldier02CharmImageText.gameObject.SetActive(false);

        soldier01CDImageText.gameObject.SetActive(false);
        soldier02CDImageText.gameObject.SetActive(false);
        retreatCDImageText.gameObject.SetActive(false);
    }

    /// <summary>
    /// Any element other than fire, wood or water, including none, yields null and leaves the icon
    /// blank.
    /// </summary>
    private Sprite getElementIconSprite(Element element)
    {
        Sprite sp                               = null;
        switch (element)
        {
            case Element.fire:
                sp                              = elementSprite_Fire;
                break;
            case Element.wood:
                sp                              = elementSprite_Wood;
                break;
            case Element.water:
                sp                              = elementSprite_Water;
                break;
        }
        return sp;
    }
}
