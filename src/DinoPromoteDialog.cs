/*
 * Shows a dino's evolution line as a swipeable strip, with details for the centred stage. open
 * walks from the origin dino through each evoID into parallel static and dynamic lists and picks
 * the starting stage. show resets the strip to that stage and redraws. The scroll adder calls
 * setCenter as the strip snaps, which redraws the name, level, stars and either the status panel
 * or the story panel. While in story mode, Update scrolls a story text wider than its field and
 * loops it.
 */
using UnityEngine;
using System.Collections.Generic;

public class DinoPromoteDialog : UIDialog
{
    private DatabaseManager dbManager;
    private DinoDialogs dinoDialogs;

    [Header("---- General Components ---------------------------")]
    public TextMeshEx title;
    public UILabel nameLabel;
    public UILabel lvHint;
    public UILabel lvLabel;
    public StarDisplay starDisplay;
    public DinoPromoteScrollAdder scrollAdder;
    public PageHintBarController pageHintBarController;
    public UIButton dinoStoryToggle;
    public UILabel dinoStoryToggleLbl;

    [Header("---- Status Panel ---------------------------------")]
    public UIIcon dinoStatusPanel;
    public DinoAbilityDesc dinoAbilityDesc;
    public UILabel soulLvHint;
    public UILabel soulLvLabel;
    public UILabel hpLabel;
    public UIIcon hpBar;
    public UILabel dpsLabel;
    public UIIcon dpsBar;
    public UIButton showSoulInfoBtn;
    public DinoSoulInfoPage soulInfoPage;

    [Header("---- Story Panel ----------------------------------")]
    public UIIcon dinoStoryPanel;
    public UILabel dinoStoryLbl;

    /// <summary>
    /// These three fields drive the story marquee in Update. A timer below zero stops it.
    /// </summary>
    private float maxTime;
    private float textWidth;
    private float scrollFieldWidth;

    private Vector3 originPos;
    private Vector3 originSize;

    [Header("---- Settings -------------------------------------")]
    public float maxHP;
    public float maxDPS;

    private float timer = -1f;
    private const float stopTime = 1f;

    private Vector3 scrollOrigin = new Vector3(0f, -0.06f, 0f);
    private const float moveSpeed = 0.6f;

    [Header("---- Data -----------------------------------------")]
    public List<DinoDynamicInfoObject> dynamicData = new List<DinoDynamicInfoObject>();
    List<DinoStaticInfoObject> staticData = new List<DinoStaticInfoObject>();
    private int centeredID;
    private bool isShowingStory;

    /// <summary>
    /// Expects the parent to hold DinoDialogs. It caches the strip's resting position and the HP
    /// bar's base scale, which sizes both bars, then sets the locale text and wires the buttons. It
    /// ends hidden.
    /// </summary>
    public override void initialize()
    {
        dbManager = DatabaseManager.getRuntime();
        dinoDialogs = transform.parent.GetComponent<DinoDialogs>();

        scrollAdder.initializingAdder(this);
        originPos = scrollAdder.transform.localPosition;
        dinoAbilityDesc.initialize(false);
        originSize = hpBar.transform.localScale;
        soulInfoPage.initialize();
        scrollFieldWidth = dinoStoryPanel.transform.Find("ScrollField").GetComponent<UIComponent>().width;


        title.setText(dbManager.localeString("dialogs", "dinoPromote", "title"));
        lvHint.textEx = dbManager.localeString("dialogs", "dinoPromote", "maxLevel");
        soulLvHint.textEx = dbManager.localeString("dialogs", "dinoPromote", "maxSoulLevel");
        showSoulInfoBtn.transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "dinoInfo", "soulEffect"));
        

        UIEventListener uiListener = transform.Find("ButtonCancel").GetComponent<UIEventListener>();
        uiListener.OnTapDelegateList += dinoDialogs.exit.turnOn;
        uiListener.OnPressEndDelegateList += dinoDialogs.exit.turnOn;

        uiListener = transform.Find("ButtonBack").GetComponent<UIEventListener>();
        uiListener.OnTapDelegateList += dinoDialogs.back.turnOn;
        uiListener.OnPressEndDelegateList += dinoDialogs.back.turnOn;

        uiListener = showSoulInfoBtn.GetComponent<UIEventListener>();
        uiListener.OnTapDelegateList += showSoulInfo;
        uiListener.OnPressEndDelegateList += showSoulInfo;

        uiListener = dinoStoryToggle.GetComponent<UIEventListener>();
        uiListener.OnTapDelegateList += toggleStory;
        uiListener.OnPressEndDelegateList += toggleStory;

        hide();
    }

    /// <summary>
    /// Each stage gets a dynamic record built from its static entry (id, default skin and star
    /// level), not a tribe-owned dino. If no stage has the given id, the first stage stays centred.
    /// E.g. asking for the second form of a three-stage line fills three entries and centres index
    /// 1.
    /// </summary>
    public void open(bool animated, int dinoStaticID, bool defaultShowingStory = false)
    {
        dynamicData.Clear();
        staticData.Clear();

        int originId = Dino.getOriginDino(dinoStaticID, dbManager);

        centeredID = 0;
        while (true)
        {
            var staticDino = dbManager.dinoSettings[originId];
            var dynamicDino = new DinoDynamicInfoObject(
                0,
                "default",
                staticDino.id,
                staticDino.defaultSkinId,
                -1,
                false,
                0,
                -1,
                -1L,
                staticDino.starLevel * 10,
                10,
                staticDino.starLevel,
                0,
                100,
                -1L,
                new int[] { -1, -1, -1, -1, -1 },
                new int[] { -1, -2, -2 },
                false,
                -1L,
                new int[] { -1, -2, -2 },
                false,
                1,
                1f,
                1f,
                Element.none,
                null
            );

            staticData.Add(staticDino);
            dynamicData.Add(dynamicDino);
            if (staticDino.id == dinoStaticID) centeredID = staticData.Count - 1;
            // A negative evoID ends the line.
            if (staticDino.evoID < 0) break;
            else originId = staticDino.evoID;
        }
        isShowingStory = defaultShowingStory;

        // The page hint gets the stage count before show, which moves it to the centred page.
        pageHintBarController.updateInfo(dynamicData.Count);

        show();

        if (animated)
        {
            gameObject.AddComponent<BouncyEffect>().begin(0.4f, 1.5f, 1.5f, 0.05f, -0.1f);
            SFXspeaker.play(gameObject, "SE_Fuse", 0.5f);
        }
    }

    /// <summary>
    /// Called by the scroll adder after snapping. The index must lie within dynamicData.
    /// </summary>
    public void setCenter(int c)
    {
        centeredID = c;
        updateInfo();
    }

    private void updateInfo()
    {
        DinoDynamicInfoObject v = dynamicData[centeredID];
        DinoStaticInfoObject s = staticData[centeredID];

        pageHintBarController.changePage(centeredID);
        nameLabel.textEx = dbManager.localeString("dinos", s.id, "name");
        lvLabel.text = v.level.ToString();
        starDisplay.show(s.starLevel, Dino.getMaxStarLevel(s.id, dbManager) - s.starLevel);
        // Story mode decides whether the text must scroll. Text wider than the field starts the
        // timer, and maxTime covers its travel plus three seconds. E.g. text 2.2 wide in a 1.0
        // field needs 1.2 / 0.6 = 2 s of travel, so maxTime is 5 s.
        if (isShowingStory)
        {
            dinoStoryLbl.textEx = dbManager.localeString("dinos", s.id.ToString(), "desc");
            textWidth = dinoStoryLbl.renderer.bounds.size.x;
            if (textWidth <= scrollFieldWidth)
            {
                timer = -1f;
            }
            else
            {
                timer = 0f;
                maxTime = (textWidth - scrollFieldWidth) / moveSpeed + 3.0f;
            }
            // The label restarts from scrollOrigin whenever the stage or the mode changes.
            dinoStoryLbl.transform.localPosition = scrollOrigin;

            dinoStatusPanel.hide();
            dinoStoryPanel.show();
            dinoStoryToggleLbl.textEx = dbManager.localeString("dialogs", "dinoPromote", "dinoStatus");
        }
        else
        {
            dinoAbilityDesc.setDino(v);
            float x = Dino.getMaxHP(v, s, dbManager, dbManager.tribeInfo, dbManager.guildSummary);
            float dps = Dino.getAtk(v, s, dbManager, dbManager.tribeInfo, dbManager.guildSummary);
            soulLvLabel.text = v.soulLevel.ToString();
            hpLabel.text = "HP:" + Mathf.FloorToInt(x);
            dpsLabel.text = "DPS:" + Mathf.FloorToInt(dps);
            // Bar width is 5 plus the stat's share of its maximum times the base width. E.g. HP
            // 500 of maxHP 1000 with base width 20 gives 15.
            hpBar.transform.localScale = new Vector3(5f + x / maxHP * originSize.x, originSize.y, originSize.z);
            dpsBar.transform.localScale = new Vector3(5f + dps / maxDPS * originSize.x, originSize.y, originSize.z);

            dinoStatusPanel.show();
            dinoStoryPanel.hide();
            dinoStoryToggleLbl.textEx = dbManager.localeString("dialogs", "dinoPromote", "dinoStory");
        }
    }

    /// <summary>
    /// Returns early when hidden outside story mode, or when the timer is below zero. After
    /// stopTime the label moves left at moveSpeed per second until its x reaches scrollFieldWidth
    /// minus textWidth. It snaps back once the timer passes maxTime, and the cycle repeats. In the
    /// 2.2/1.0 example it moves from 1 s to 3 s, then holds until 5 s.
    /// </summary>
    private void Update()
    {
        if (isHiding() && !isShowingStory) return; 
        if(timer < 0f) return;
        timer += Time.deltaTime;
        if (timer > stopTime)
        {
            if (dinoStoryLbl.transform.localPosition.x > scrollFieldWidth - textWidth)
            {
                dinoStoryLbl.transform.localPosition += Vector3.left * moveSpeed *Time.deltaTime;
            }
        }
        if (timer > maxTime) 
        {
            timer = 0f;
            dinoStoryLbl.transform.localPosition = scrollOrigin;
        }
    }

    public void close()
    {
        hide();
    }

    /// <summary>
    /// resetScroll runs before updateInfo, and its snap already calls setCenter with the same
    /// index. It also returns the strip to originPos from the z offset that hide gave it.
    /// </summary>
    public override void show()
    {
        scrollAdder.resetScroll(centeredID);
        scrollAdder.transform.localPosition = originPos;

        updateInfo();
        base.show();
    }

    public override void hide()
    {
        scrollAdder.transform.localPosition = originPos + Vector3.forward * 50f;
        pageHintBarController.hide();
        starDisplay.hide();
        soulInfoPage.hide();
        dinoStatusPanel.hide();
        dinoStoryPanel.hide();

        base.hide();
    }

    /// <summary>
    /// Shows soul effects for a new record built from the centred stage with soulLevel set to 1, so
    /// the list entry itself keeps its soulLevel.
    /// </summary>
    public void showSoulInfo(GameObject go)
    {
        var tempDinoInfo = new DinoDynamicInfoObject(dynamicData[centeredID]);
        tempDinoInfo.soulLevel = 1;
        soulInfoPage.show(tempDinoInfo);
    }

    /// <summary>
    /// Flipping the mode redraws, which also restarts or stops the marquee.
    /// </summary>
    public void toggleStory(GameObject go)
    {
        isShowingStory = !isShowingStory;
        updateInfo();
    }
}
