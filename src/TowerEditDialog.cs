/*
 * Shows and edits one tower: level, HP, DPS or attack, element icon, income per minute, equipped
 * dino souls and a TowerEditPage. Its buttons pass upgrade, move, back, exit, illustration and
 * soul-equip requests to HouseDialogs. initialize wires the listeners and hides the dialog. open
 * stores the tower, clears one-time hints and shows the dialog, and show calls updateInfo to fill
 * every label. Stat values come from static Tower helpers fed with towerEditPage.defenseSequence.
 * updateStatusValue either sets values directly or tweens from the numbers on screen to the new
 * ones, using actions run on the element renderer's object.
 */
using UnityEngine;

public class TowerEditDialog : UIDialog
{
    private DatabaseManager dbManager;
    private SLGHouseManager slgHouseManager;

    [HideInInspector]
    public HouseDialogs houseDialogs;

    // Content UI
    public TextMeshEx title;
    public SpriteRenderer elementRenderer;
    public UILabel lv;
    public UILabel dps;
    public UILabel hp;
    public UILabel income;
    public UIButton upgrade;
    public UIButton moveHouse;
    public UIButton illustration;

    public UIButton backBtn;
    public UIButton cancelBtn;

    public GameObject fullscreenBackgroundObj;
    public DinoSoulDisplay dinoSoulDisplay;
    public TowerEditPage towerEditPage;

    [HideInInspector]
    public Tower tower { get; private set; }
    /// <summary>
    /// Indexed by (int)Element, so it needs an entry for each Element value a tower can have.
    /// </summary>
    public Sprite[] elementSprites;

    [HideInInspector]
    public People equipSelectPeople;
    [HideInInspector]
    public PeopleInTowerDisplay unlockSelectDisplay;

    public override void initialize()
    {
        dbManager = DatabaseManager.getRuntime();
        slgHouseManager = GameObject.Find("Managers").GetComponent<SLGHouseManager>();
        houseDialogs = transform.parent.GetComponent<HouseDialogs>();

        // initialize every pages
        dinoSoulDisplay.initialize();
        towerEditPage.initialize();

        upgrade.transform.Find("Label").GetComponent<TextMeshEx>().setText( dbManager.localeString("dialogs", "levelup") );
        moveHouse.transform.Find("Label").GetComponent<TextMeshEx>().setText( dbManager.localeString("dialogs", "move") );

        // add button callback
        UIEventListener listener = upgrade.GetComponent<UIEventListener>();
        listener.OnTapDelegateList += houseDialogs.upgrade.turnOn;
        listener.OnPressEndDelegateList += houseDialogs.upgrade.turnOn;

        listener = moveHouse.GetComponent<UIEventListener>();
        listener.OnTapDelegateList += houseDialogs.moveTower.turnOn;
        listener.OnPressEndDelegateList += houseDialogs.moveTower.turnOn;

        listener = backBtn.GetComponent<UIEventListener>();
        listener.OnTapDelegateList += backBtnDown;
        listener.OnPressEndDelegateList += backBtnDown;

        listener = cancelBtn.GetComponent<UIEventListener>();
        listener.OnTapDelegateList += houseDialogs.exit.turnOn;
        listener.OnPressEndDelegateList += houseDialogs.exit.turnOn;
        
        listener = illustration.GetComponent<UIEventListener>();
        listener.OnTapDelegateList += houseDialogs.illustrate.turnOn;
        listener.OnPressEndDelegateList += houseDialogs.illustrate.turnOn;

        UIEventListener tmpEvent = dinoSoulDisplay.GetComponent<UIEventListener>();
        // The soul display reacts only to tap, not press-end.
        tmpEvent.OnTapDelegateList += houseDialogs.equipSoul.turnOn;

        hide();
    }

    public void open(bool animated, Tower tower)
    {
        this.tower = tower;

        // The same one-time illustration rule as other dialogs, guarded by houseTutorialShow and
        // saved through updateMemberData.
        if (!dbManager.houseTutorialShow && dbManager.missionCenter.isTutorialFinished () && !dbManager.missionCenter.isAnyMissionTutorialExecuting () ) {
            houseDialogs.illustrate.turnOn();
            dbManager.houseTutorialShow = true;
            dbManager.updateMemberData();
        }

        // The new-space hint for this tower id is cleared and saved the first time the dialog
        // opens while it is flagged.
        if (dbManager.isShowHouseUnlockHint(tower.id)) {
            dbManager.houseNewSpaceUnlockHint[tower.id] = false;
            tower.hideNewSpaceHint();
            dbManager.updateMemberData();
        }

        show();
        if (animated) {
            base.gameObject.AddComponent<BouncyEffect>().begin(0.4f, 1.5f, 1.5f, 0.05f, -0.1f);

            SFXspeaker.play(base.gameObject, "SE_Fuse", 0.5f);
        }
    }

    /// <summary>
    /// Swaps in a tower and refreshes the labels without showing the dialog or playing the open
    /// animation.
    /// </summary>
    public void updateHouse(Tower tower)
    {
        this.tower = tower;
        updateInfo();
    }

    public void updateInfo()
    {
        // Runs before updateStatusValue, so the values below are computed after the defense
        // sequence is refreshed from tribeInfo.
        tower.updateDefenseSequence (dbManager.tribeInfo);

        updateStatusValue(false);

        lv.text = "LV:" + tower.level;
        // At max level "(MAX)" is appended, for example "LV:10(MAX)", and upgrade is disabled and
        // greyed. Otherwise it is re-enabled.
        bool isMaxLevel = slgHouseManager.isMaxLevel(tower.type, tower.level);
        if (isMaxLevel) {
            lv.text += "(MAX)";
            upgrade.enabled = false;
            upgrade.transform.Find("Label").GetComponent<TextMesh>().color = new Color(0.5f, 0.5f, 0.5f, 1);
        }
        else {
            upgrade.enabled = true;
            upgrade.transform.Find("Label").GetComponent<TextMesh>().color = new Color(1, 1, 1, 1);
        }

        title.setText(tower.name);
        
        dinoSoulDisplay.show (tower.equipDinoIds, SoulEquipDialog.FilterType.house);

        towerEditPage.updateInfo ();
    }

    public void updateStatusValue(bool withAnime){
        string hpPrefix = "HP:";
        string dpsPrefix = "DPS:";

        if (withAnime) {
            // Actions still running from an earlier call are stopped. Remembering this forces the
            // element fade to replay, so a fade cut off midway cannot leave the icon partly
            // transparent.
            bool notEmptyElement = CocosAction.NumberOfRunningActions (elementRenderer.gameObject) > 0;
            if (notEmptyElement) {
                CocosAction.StopAllActions (elementRenderer.gameObject);
            }

            float h = 0.4f;
            CCActionInterval elementAnime = null;

            Element element = getElement ();
            if (notEmptyElement || elementRenderer.sprite != elementSprites [(int)element]) {
                // With an existing sprite, the icon fades out over h*0.5 (0.2s), alpha is set to
                // 0, the sprite is swapped and it fades in over 0.2s. With no sprite, it fades in
                // over the full 0.4s.
                if (elementRenderer.sprite != null) {
                    elementAnime = CCSpriteRendererAlphaTo.Create (h * 0.5f, elementRenderer, 0, true);
                }

                CCActionInterval elementAnime2 = CCSequence.Create (CCSetSpriteRendererAlpha.Create (elementRenderer, 0, true)
                , CCCallFunc.Create (delegate() {
                        elementRenderer.sprite = elementSprites [(int)element];
                    })
                , CCSpriteRendererAlphaTo.Create ((elementAnime != null) ? h * 0.5f : h, elementRenderer, 0, 1, true));

                if (elementAnime == null) {
                    elementAnime = elementAnime2;
                }
                else {
                    elementAnime = CCSequence.Create (elementAnime, elementAnime2);
                }
            }

            // The tween starts from the number parsed from the current label, so the label must
            // read "HP:" followed by an integer, as both branches write it. Other text makes
            // int.Parse throw.
            CCActionInterval hpAnime = CCActionTween.Create (h, delegate(double value) {
                hp.text = hpPrefix + value.ToString ("0");
            }, int.Parse (hp.text.Replace (hpPrefix, string.Empty)), getMaxHp ());

            float targetValue;

            // Types 1 and 4 show attack instead of DPS, under the same "DPS:" prefix.
            if (tower.type == 1 || tower.type == 4) {
                targetValue = getAtk ();
            } else {
                targetValue = getDps ();
            }

            CCActionInterval dpsAnime = CCActionTween.Create (h, delegate(double value) {
                dps.text = dpsPrefix + Mathf.RoundToInt ((float)value).ToString ("0");
            }, int.Parse (dps.text.Replace (dpsPrefix, string.Empty)), targetValue);

            // CCSpawn runs the HP and DPS tweens in parallel, with the element fade added
            // alongside. All of it runs on the element renderer's object, the same object checked
            // for running actions above.
            CCActionInterval showAction = CCSpawn.Create (hpAnime, dpsAnime);

            if (elementAnime != null) {
                showAction = CCSpawn.Create (showAction, elementAnime);
            }

            CocosAction.RunAction (elementRenderer.gameObject, showAction);
        }else{
            // The direct path uses tower.element, while the animated path uses getElement from the
            // page's sequence.
            elementRenderer.sprite = elementSprites[(int)tower.element];

            hp.text = hpPrefix + getMaxHp().ToString("0");

            float value;
            if (tower.type == 1 || tower.type == 4) {
                value = getAtk ();
            } else {
                value = getDps ();
            }
            dps.text = dpsPrefix + Mathf.RoundToInt(value).ToString("0");
        }

        int defendAreaPeopleCount = 0;
        // Positive ids count as occupied defense slots.
        foreach (int id in tower.defendedAreaPeopleSequence) {
            if (id > 0)
                defendAreaPeopleCount++;
        }
        // Income is (occupied+1) * profitBasis * (1+blessing). For example, 1 occupied, basis 5
        // and blessing 0.25 give 2*5*1.25 = 12.5, shown as "$:12.5/MIN".
        float profit = (defendAreaPeopleCount + 1) * tower.profitBasis * (1+TribalInfoObject.getBlessingParameter(tower.tribalManager.tribe, dbManager, DatabaseManager.BlessingEffect.houseProfit, 0, 0));
        // Rich-text tags colour the amount yellow and "/MIN" grey.
        income.text = "<color=#fff900ff>$:" + (profit).ToString("0.#") + "</color><color=#808080ff>/MIN</color>";
    }

    /// <summary>
    /// These helpers pass towerEditPage.defenseSequence rather than a sequence read from the tower,
    /// so the numbers follow the page's current arrangement.
    /// </summary>
    Element getElement(){
        return Tower.getElement (towerEditPage.defenseSequence, tower.tribalManager.tribe);
    }

    float getMaxHp(){
        return Tower.getMaxHP (towerEditPage.defenseSequence, tower.staticData, tower.tribalManager.tribe, dbManager, tower.tribalManager.guildsummaryInfo);
    }

    float getAtk(){
        return Tower.getATK (towerEditPage.defenseSequence, tower.staticData, tower.tribalManager.tribe, dbManager, tower.tribalManager.guildsummaryInfo);
    }

    float getDps(){
        return Tower.getDPS (towerEditPage.defenseSequence, tower.staticData, tower.tribalManager.tribe, dbManager, tower.tribalManager.guildsummaryInfo);
    }

    public void backBtnDown(GameObject go)
    {
        // Back always leaves through houseDialogs.back. This dialog has no inner pages to step
        // back through.
        houseDialogs.back.turnOn();
    }

    public void close(){
        hide();
    }

    void disableLabeledButton(UIButton btn)
    {
        // Disables the button and tints its label mid-grey, the same look updateInfo gives the
        // upgrade button at max level.
        btn.enabled = false;
        btn.transform.Find("Label").GetComponent<TextMesh>().color = new Color(0.5f, 0.5f, 0.5f);
    }

    void enableLabeledButton(UIButton btn)
    {
        btn.enabled = true;
        btn.transform.Find("Label").GetComponent<TextMesh>().color = new Color(1, 1, 1);
    }

    public override void show()
    {
        // The base dialog, background and page are shown before updateInfo fills in their values.
        base.show();
        fullscreenBackgroundObj.SetActive (true);
        dinoSoulDisplay.GetComponent<BoxCollider2D>().enabled = true;
        towerEditPage.show ();
        updateInfo();
    }

    public override void hide()
    {
        // Turning off the soul display's collider stops it from taking taps while the dialog is
        // hidden.
        fullscreenBackgroundObj.SetActive (false);
        dinoSoulDisplay.hide();
        dinoSoulDisplay.GetComponent<BoxCollider2D>().enabled = false;
        towerEditPage.hide ();

        base.hide();
    }
}
