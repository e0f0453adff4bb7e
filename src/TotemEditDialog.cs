/*
 * Runs a totem dialog with four pages that replace one another (village info, skin change,
 * blessing purchase, gacha), a stone NPC that shows speech bubbles for a set time, and buttons
 * that pass exit, back, illustration and shop requests to HouseDialogs. initialize must run first.
 * It looks up child objects, initializes the pages, sets localized labels, wires the listeners and
 * then hides the dialog. open stores the totem and the starting page, then show calls updateInfo,
 * which refreshes level and HP and sends currentPage to the matching show*Page method. Each
 * show*Page method sets currentPage and the title, greys out the button for the page now shown,
 * and hides the other pages.
 */
using UnityEngine;

public class TotemEditDialog : UIDialog {

    private DatabaseManager dbManager;
    private HouseDialogs houseDialogs;

    private TextMeshEx title;
    private UILabel lv;
    private UILabel hp;

    private UIButton changeSkinBtn;
    private UIButton perchaseBlessingBtn;
    private UIButton summaryBtn;
    private UIButton backBtn;

    public Transform npc;
    public UIIcon npcSpeechBubble;
    private TextMeshEx npcSpeechContext;
    /// <summary>
    /// Index passed to getGossipingGroup to pick the NPC's line; open resets it to 0 and each NPC
    /// tap adds 1 or 2.
    /// </summary>
    private int counter = 0;

    /// <summary>
    /// Seconds left before the speech bubble hides. Update only counts down while this is positive,
    /// so -1 means no countdown is running.
    /// </summary>
    private float timer = -1f;


    public VillageInfoPage villageInfoPage;
    public ChangeTotemSkinPage changeSkinPage;
    public PurchaseBlessingPage purchaseBlessingPage;
    public GachaPage gachaPage;

    public enum TotemPages{
        villageInfo,
        changeSkin,
        perchaseBlessing,
        gacha
    }

    /// <summary>
    /// Page that updateInfo shows. backBtnDown treats gacha as the home page.
    /// </summary>
    public TotemPages currentPage = TotemPages.gacha;
    public Totem totem;

    public override void initialize()
    {
        dbManager = DatabaseManager.getRuntime();
        houseDialogs = transform.parent.GetComponent<HouseDialogs>();

        title = transform.Find("Title").GetComponent<TextMeshEx>();
        lv = transform.Find("Level").GetComponent<UILabel>();
        hp = transform.Find("HP").GetComponent<UILabel>();

        changeSkinBtn = transform.Find("ChangeSkinBtn").GetComponent<UIButton>();
        perchaseBlessingBtn = transform.Find("PerchaseBlessingBtn").GetComponent<UIButton>();
        summaryBtn = transform.Find("SummaryBtn").GetComponent<UIButton>();
        backBtn = transform.Find("ButtonBack").GetComponent<UIButton>();

        npc = transform.Find("Stone");
        GameObject.Find("Database").GetComponent<NPCatlasManager>().applyCutoffSkin("Stone",npc.GetComponent<SkeletonAnimation>() );
        npcSpeechBubble = transform.Find ("CharacterSpeechBubble").GetComponent<UIIcon> ();
        npcSpeechContext = npcSpeechBubble.transform.Find ("Text").GetComponent<TextMeshEx> ();

        // The pages are initialized here, before the hide() at the end of this method hides them.
        villageInfoPage.initialize ();
        changeSkinPage.initialize();
        purchaseBlessingPage.initialize ();
        gachaPage.initialize ();

        transform.Find("Name").GetComponent<TextMeshEx>().setText( dbManager.localeString("dialogs", "mainMenu", "totem") );

        changeSkinBtn.transform.Find("Label").GetComponent<TextMeshEx>().setText( dbManager.localeString("dialogs", "totem", "changeTotem") );
        perchaseBlessingBtn.transform.Find("Label").GetComponent<TextMeshEx>().setText( dbManager.localeString("dialogs", "totem", "totemBlessing") );
        summaryBtn.transform.Find("Label").GetComponent<TextMeshEx>().setText( dbManager.localeString("dialogs","totem", "title", "tribeInfo") );

        transform.Find("VillageInfoPage/LevelLabel").GetComponent<TextMeshEx>().setText( dbManager.localeString("dialogs", "totem", "tribeLevel") );
        transform.Find("VillageInfoPage/ExpLabel").GetComponent<TextMeshEx>().setText( dbManager.localeString("dialogs", "totem", "exp") );
        transform.Find("VillageInfoPage/DinoCountLabel").GetComponent<TextMeshEx>().setText( dbManager.localeString("dialogs", "totem", "dinoCount") );
        transform.Find("VillageInfoPage/ZooCountLabel").GetComponent<TextMeshEx>().setText( dbManager.localeString("dialogs", "totem", "zooCount") );
        transform.Find("VillageInfoPage/HouseCountLabel").GetComponent<TextMeshEx>().setText( dbManager.localeString("dialogs", "totem", "houseCount") );

        transform.Find("Illustration/Label").GetComponent<TextMeshEx>().setText( dbManager.localeString("dialogs", "illustration") );

        UIEventListener listener = npc.GetComponent<UIEventListener> ();
        // Every button here registers the same handler for both tap and press-end.
        listener.OnTapDelegateList += npcTapped;
        listener.OnPressEndDelegateList += npcTapped;

        listener = changeSkinBtn.GetComponent<UIEventListener>();
        listener.OnTapDelegateList += showChangeSkinPage;
        listener.OnPressEndDelegateList += showChangeSkinPage;

        listener = perchaseBlessingBtn.GetComponent<UIEventListener>();
        listener.OnTapDelegateList += showPerchaseBlessingPage;
        listener.OnPressEndDelegateList += showPerchaseBlessingPage;

        listener = summaryBtn.GetComponent<UIEventListener>();
        listener.OnTapDelegateList += showVillageInfoPage;
        listener.OnPressEndDelegateList += showVillageInfoPage;

        listener = backBtn.GetComponent<UIEventListener>();
        listener.OnTapDelegateList += backBtnDown;
        listener.OnPressEndDelegateList += backBtnDown;

        listener = transform.Find("ButtonCancel").GetComponent<UIEventListener>();
        listener.OnTapDelegateList += houseDialogs.exit.turnOn;
        listener.OnPressEndDelegateList += houseDialogs.exit.turnOn;
        
        listener = transform.Find ("Illustration").GetComponent<UIEventListener> ();
        listener.OnTapDelegateList += houseDialogs.illustrate.turnOn;
        listener.OnPressEndDelegateList += houseDialogs.illustrate.turnOn;

        // The dialog starts hidden, and hide also turns off the NPC's renderer and collider.
        hide();
    }

    void Update()
    {
        // The countdown pauses while the dialog is hidden. A positive timer left over from before
        // resumes on the next show.
        if (!isHiding () && timer > 0) {
            timer -= Time.deltaTime;
            // Once the timer crosses zero the bubble hides a single time; after that the timer
            // stays at or below zero and no further hide runs.
            if (timer <= 0) {
                npcSpeechBubble.hide ();
            }
        }
    }
    
    /// <summary>
    /// Null or empty text hides the bubble at once and leaves the timer unchanged. Any other text
    /// is shown for `timer` seconds, 2.5 by default.
    /// </summary>
    public void npcSpeaks(string text, float timer = 2.5f){
        if (string.IsNullOrEmpty (text)) {
            npcSpeechBubble.hide ();
        } else {
            npcSpeechContext.setText (text);
            npcSpeechBubble.show ();
            this.timer = timer;
        }
    }

    /// <summary>
    /// The totem and page are set before show(), because show calls updateInfo, which reads both.
    /// </summary>
    public void open(bool animated, Totem totem, TotemPages defaultPage = TotemPages.gacha){
        this.totem = totem;
        currentPage = defaultPage;
        counter = 0;

        // The illustration opens on its own only when its flag is unset, the main tutorial is
        // finished and no mission tutorial is running. The flag is then set and saved through
        // updateMemberData.
        if (!dbManager.totemTutorialShow && dbManager.missionCenter.isTutorialFinished () && !dbManager.missionCenter.isAnyMissionTutorialExecuting ()) {
            houseDialogs.illustrate.turnOn();
            dbManager.totemTutorialShow = true;
            dbManager.updateMemberData();
        }

        show();
        if (animated) {
            // A new BouncyEffect component is added on every animated open.
            base.gameObject.AddComponent<BouncyEffect>().begin(0.4f, 1.5f, 1.5f, 0.05f, -0.1f);

            SFXspeaker.play(base.gameObject, "SE_Fuse", 0.5f);
        }
    }

    public void updateInfo()
    {
        lv.text = "LV:"+totem.level;
        // The "0" format rounds maxHP to a whole number, so 120.6 shows as "HP:121".
        hp.text = "HP:"+totem.maxHP.ToString ("0");

        // The handlers ignore their argument, so null is passed. villageInfo is handled by the
        // default branch.
        switch (currentPage) {
            case TotemPages.changeSkin: showChangeSkinPage(null); break;
            case TotemPages.perchaseBlessing: showPerchaseBlessingPage(null); break;
            case TotemPages.gacha: showGachaPage(null); break;
            default: showVillageInfoPage(null); break;
        }
    }

    public void backBtnDown(GameObject go){
        // Back on the gacha page leaves the dialog through houseDialogs.back. On any other page it
        // returns to gacha.
        if(currentPage == TotemPages.gacha){
            houseDialogs.back.turnOn();            
        }
        else{
            showGachaPage(go);
        }
    }

    public void npcTapped(GameObject go){
        // The int overload of Random.Range excludes its upper bound, so the counter grows by 1 or
        // 2, for example from 0 to 1 or 2.
        counter += UnityEngine.Random.Range (1, 3);

        // Only the first string of the returned group is spoken.
        string[] text = dbManager.getGossipingGroup ("AIhint(TotemEditDialog)", counter);
        npcSpeaks (text [0]);
    }

    void showVillageInfoPage(GameObject go)
    {
        // The summary button leads to this page, so that is the button disabled here.
        currentPage = TotemPages.villageInfo;

        title.setText(dbManager.localeString("dialogs", "totem", "title", "tribeInfo"));

        // set button enabled & color
        enableLabeledButton(changeSkinBtn);
        enableLabeledButton(perchaseBlessingBtn);
        disableLabeledButton(summaryBtn);

        // update status panel
        villageInfoPage.show();
        changeSkinPage.hide();
        purchaseBlessingPage.hide();
        gachaPage.hide ();
    }

    void showChangeSkinPage(GameObject go)
    {
        // Here changeSkinBtn is the disabled button.
        currentPage = TotemPages.changeSkin;

        title.setText(dbManager.localeString("dialogs", "totem", "title", "selectTotem"));

        // set button enabled & color
        disableLabeledButton(changeSkinBtn);
        enableLabeledButton(perchaseBlessingBtn);
        enableLabeledButton(summaryBtn);

        // update status panel
        villageInfoPage.hide();
        changeSkinPage.show();
        purchaseBlessingPage.hide();
        gachaPage.hide();
    }

    void showPerchaseBlessingPage(GameObject go)
    {
        // Here perchaseBlessingBtn is the disabled button.
        currentPage = TotemPages.perchaseBlessing;

        title.setText(dbManager.localeString("dialogs", "totem", "totemBlessing"));

        // set button enabled & color
        enableLabeledButton(changeSkinBtn);
        disableLabeledButton(perchaseBlessingBtn);
        enableLabeledButton(summaryBtn);

        // update status panel
		villageInfoPage.hide();
        changeSkinPage.hide();
        purchaseBlessingPage.show();
        gachaPage.hide ();
    }

    void showGachaPage(GameObject go)
    {
        // No navigation button leads to gacha (only back does), so all three stay enabled on this
        // page.
        currentPage = TotemPages.gacha;

        title.setText(dbManager.localeString("dialogs", "totem", "gacha"));

        // set button enabled & color
        enableLabeledButton(changeSkinBtn);
        enableLabeledButton(perchaseBlessingBtn);
        enableLabeledButton(summaryBtn);

        // update status panel
        villageInfoPage.hide();
        changeSkinPage.hide();
        purchaseBlessingPage.hide();
        gachaPage.show();
    }

    void disableLabeledButton(UIButton btn)
    {
        // Disabling the UIButton component stops its behaviour, and the label is tinted mid-grey
        // to show it.
        btn.enabled = false;
        btn.transform.Find("Label").GetComponent<TextMesh>().color = new Color(0.5f, 0.5f, 0.5f);
    }

    void enableLabeledButton(UIButton btn)
    {
        btn.enabled = true;
        btn.transform.Find("Label").GetComponent<TextMesh>().color = new Color(1, 1, 1);
    }

    public void close(){
        hide();
    }
    
    public override void show()
    {
        // The NPC becomes visible and tappable again. updateInfo runs before base.show so the
        // right page is chosen first.
        npc.GetComponent<Renderer>().enabled = true;
        npc.GetComponent<BoxCollider2D>().enabled = true;
        updateInfo();
        base.show ();
    }
    
    public override void hide()
    {
        npc.GetComponent<Renderer>().enabled = false;
        npc.GetComponent<BoxCollider2D>().enabled = false;
        // All four pages and the bubble are hidden whatever currentPage is, so the next show
        // starts clean.
        npcSpeechBubble.hide ();
        villageInfoPage.hide();
        changeSkinPage.hide();
        purchaseBlessingPage.hide();
        gachaPage.hide();
        base.hide ();
    }

    public void gotoShop(){
        // Public entry that passes the shop request to HouseDialogs.
        houseDialogs.gotoShop.turnOn();
    }
}
