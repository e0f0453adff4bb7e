/*
 * Runs one exploration slot of the watchtower. initialize caches the child widgets and builds a
 * small state machine in which each state sets which widgets are visible. updateInfo picks the
 * state from the tribe level, the watchtower dialog's dinoLevel and whether a zoo dino is
 * exploring this discovery. While Processing, Update ticks the machine every frame so the
 * countdown refreshes, and the machine moves to Collecting once endTime passes. instantiateDino
 * records the exploring dino data and targetZoo that updateInfo and updateTimeBar read, so until
 * it has run, updateInfo treats the slot as having no exploring dino.
 */
using UnityEngine;
using System.Collections;

public class ExploreDisplay : UIIcon {
    /// <summary>
    /// Id of the dino whose model is currently spawned. -1 means none, and a matching id lets
    /// instantiateDino skip reloading the same model.
    /// </summary>
    private int dinoID = -1;

    private DatabaseManager dbManager;
    private NPCatlasManager dinoAtlasManager;
    private ZooManager zooManager;
    private WatchtowerDialog watchtowerDialog;
    private UIIcon timeHint;
    private TextMeshEx timeLabel;
    private HealthBar timeBar;
    public UIButton exploreBtn;
    private UIButton restriceBtn;
    private UIIcon collect;
    private UIIcon unlockHint;
    private UIIcon mapLV;
    private TextMeshEx unlockText;

    public UIIcon mapBlock;
    private Transform dinoSearchPos;
    public Transform dinoObj;
    public Discovery discovery;
    public DiscoveryStaticInfoObject discoverySetting;
    /// <summary>
    /// Created in initialize and used by Update, updateInfo and isIdling, so initialize must run
    /// before any of them.
    /// </summary>
    FSMSystem exploreFSM;

    /// <summary>
    /// Set only by instantiateDino; null means no zoo dino is exploring this discovery.
    /// </summary>
    DinoDynamicInfoObject exploringDinoData;
    /// <summary>
    /// Millisecond timestamp, compared with DatabaseManager.now, when the current exploration ends;
    /// computed in updateInfo.
    /// </summary>
    long endTime;
    /// <summary>
    /// When true, both buttons only show the observed-mode confirmation instead of acting.
    /// </summary>
    public bool isObserved;
    /// <summary>
    /// Zoo holding the exploring dino. Its TimeDown buff shortens the exploration time used by
    /// updateInfo and updateTimeBar.
    /// </summary>
    Zoo targetZoo;
    public void initialize(
        WatchtowerDialog watchTowerDialog, Discovery discovery, ZooManager zooManager
        )
    {
        dbManager = DatabaseManager.getRuntime();
        dinoAtlasManager = dbManager.GetComponent<NPCatlasManager>();
        this.zooManager = zooManager;
        watchtowerDialog = watchTowerDialog;
        this.discovery = discovery;
        // Static settings are indexed by discovery id, then by level, so this holds the settings
        // for the level at the moment initialize runs.
        discoverySetting = dbManager.discoverStaticInfoObject[discovery.id][discovery.level];
        
        
        // Each child path must exist under this transform, because Find returns null and the
        // chained GetComponent call would then throw.
        timeHint = transform.Find("TimeHint").GetComponent<UIIcon>();
        timeLabel = transform.Find("TimeHint/TimeLabel").GetComponent<TextMeshEx>();
        timeBar = transform.Find("TimeHint/progress_bar").GetComponent<HealthBar>();
        timeBar.initialize();

        exploreBtn = transform.Find("ExploreButton").GetComponent<UIButton>();
        restriceBtn = transform.Find("RestrictButton").GetComponent<UIButton>();
        collect = transform.Find("Collect").GetComponent<UIIcon>();
        mapLV = transform.Find("map_lv").GetComponent<UIIcon>();
        dinoSearchPos = transform.Find("dinoSearch").GetComponent<Transform>();
        unlockHint = transform.Find("UnlockHint").GetComponent<UIIcon>();
        unlockText = transform.Find("UnlockHint/Text").GetComponent<TextMeshEx>();

        exploreFSM = new FSMSystem();
        exploreFSM.addState(
            new UIDisplayState(FSMStateID.Idle, onIdle)
        );

        exploreFSM.addState(
            new UIDisplayState(FSMStateID.Restrict, onRestrict)
        );

        exploreFSM.addState(
            new UIDisplayState(FSMStateID.Locked, onLocked)
        );

        // Processing is the only state given updateTimeBar and a transition check, so it is the
        // only state that can leave itself without another updateInfo call.
        UIDisplayState processingState = new UIDisplayState(FSMStateID.Processing, onProducing, onProducing, updateTimeBar);
        processingState.setTransition(checkIfProducingEnding);
        exploreFSM.addState(processingState);

        exploreFSM.addState(
            new UIDisplayState(FSMStateID.Collecting, onCollecting)
        );

        UIEventListener exploreEventListener = exploreBtn.GetComponent<UIEventListener>();
        exploreEventListener.OnTapDelegateList += selectExplore;
        exploreEventListener.OnPressEndDelegateList += selectExplore;
        
        UIEventListener restrictEventListener = restriceBtn.GetComponent<UIEventListener>();
        restrictEventListener.OnTapDelegateList += onRestrictBtnPressed;
        restrictEventListener.OnPressEndDelegateList += onRestrictBtnPressed;
    }

    //---------Main---------        
    private void Update() {
        // Nothing updates while the slot is hidden, so the countdown and the dino animation pause
        // until it is shown again.
        if (isHiding()) {
            return;
        }
        exploreFSM.update();
        if (dinoObj != null)
        {
            // The dino's skeleton animation is advanced by hand with the frame delta.
            dinoObj.GetComponent<Dino>().sAnim.Update(Time.deltaTime);
        }
    }
    
    public void updateInfo() {
        mapLV.GetComponent<SpriteRenderer>().sprite = 
            Resources.Load<Sprite>("UI/HouseDialog/Textures/map_search_LV_" + discovery.level);
        // Checks run in order: Locked overrides everything. With no exploring dino, Restrict or
        // Idle depends on watchtowerDialog.dinoLevel; otherwise the end time chooses Collecting or
        // Processing.
        if(discoverySetting.requireTribalLV > dbManager.tribeInfo.tribalLevel) {
            exploreFSM.switchState(FSMStateID.Locked);
            return;
        }

        if (exploringDinoData == null) {
            if ( discoverySetting.requireTribalLV > watchtowerDialog.dinoLevel ){
                exploreFSM.switchState(FSMStateID.Restrict);
            }
            else {
                exploreFSM.switchState(FSMStateID.Idle);
            }
        }
        else {
            // The duration is reduced by the zoo TimeDown buff plus the guild Exploring skill
            // effect, then floored. Example: productTime 1000, buff 0.1 and skill 0.05 give
            // floor(1000 * 0.85) = 850, which is added to startDiscoverTime.
            endTime = exploringDinoData.startDiscoverTime + 
                Mathf.FloorToInt(discoverySetting.productTime * (1f - targetZoo.getBuffedEffect( DiscoverBuffSet.TimeDown ) - 
                    GuildStaticSkillInfoObject.getGuildStaticSkillInfo( GuildSkillList.Exploring, dbManager, dbManager.guildSummary).effect ) );
            // Only a time strictly before now counts as finished; an exact match stays in
            // Processing until checkIfProducingEnding sees it on a later frame.
            if (endTime < DatabaseManager.now)
            {
                exploreFSM.switchState(FSMStateID.Collecting);
            }
            else {
                exploreFSM.switchState(FSMStateID.Processing);
            }
        }
    }

    /// <summary>
    /// Loads and places the exploring dino's model. It stops early when no dino explores this
    /// discovery or when the same dino is already spawned.
    /// </summary>
    public IEnumerator instantiateDino() {
        exploringDinoData = getExploreDinoData();
        if (exploringDinoData == null) {
            yield break;
        }
        
        DinoDynamicInfoObject dinoData = exploringDinoData;
        if (dinoData.id == dinoID) {
            yield break;
        }
        deleteDinoObj();
        
        GameObject dinoGameObj = null;
        // Yielding on the asset-bundle coroutine waits for the load, and the callback hands back
        // the created object that the following lines use.
        yield return StartCoroutine(
            AssetBundleResources.createDinoObject(
                dinoData.curSkin.ToString("00000"),
                new Vector3(20, -120, -9.5f),
                Quaternion.identity,
                delegate (GameObject obj){
                    dinoGameObj = obj;
                }
            )
        );
        dinoObj =  dinoGameObj.transform;
        dinoObj.localScale = Vector3.one * 0.005f;
        Dino dino = dinoObj.GetComponent<Dino>();
        dinoID = dinoData.id;
        
        dino.transform.Find("HPBar").GetComponent<HealthBar>().hide();
        
        dino.sAnim = dino.GetComponent<SkeletonAnimation>();
        // The walk animation loops; Update advances it every frame.
        dino.sAnim.state.SetAnimation(0, "walk", true);

        dinoAtlasManager.applyCutoffSkin("Dino_" + dinoData.curSkin.ToString("00000"), dino.sAnim);
        
        MaterialPropertyBlock mpb = new MaterialPropertyBlock();
        // A property block sets the clipping area on this one renderer without changing the shared
        // material.
        mpb.SetVector("_ClippingArea", new Vector4(-200, -200, 200, 200));
        dino.GetComponent<MeshRenderer>().SetPropertyBlock(mpb);
        
        Vector3 center = DinoUIDisplay.getDinoCenter(dino);
        // The dino is parented to the search anchor, then shifted by its centre's x so its visual
        // centre lines up horizontally with the anchor.
        dino.transform.parent = dinoSearchPos;
        dino.transform.position = dinoSearchPos.position - new Vector3(center.x, 0, 0);
        // The dino starts hidden; onProducing reveals it through showTransform.
        hideTransform(dinoObj);
    }
    
    public void updateTimeBar() {
        // endTime - now is in milliseconds and is turned into ticks for TimeSpan. Whole days are
        // folded into hours, so 1 day 2 h 5 min 7 s shows as 26:05:07.
        System.TimeSpan timeRemaining = new System.TimeSpan( 
            (endTime - DatabaseManager.now) * System.TimeSpan.TicksPerMillisecond );
        int hours = timeRemaining.Hours + timeRemaining.Days * 24;
        int minutes = timeRemaining.Minutes;
        int seconds = timeRemaining.Seconds;
        timeLabel.setText( string.Format("{0:0}", hours) + ":" + 
                            string.Format("{0:00}", minutes) + ":" +
                            string.Format("{0:00}", seconds) );
        // The bar fills as 1 - remaining / total, using the same buffed duration as updateInfo.
        // Example: 340 remaining of 850 gives 0.6.
        timeBar.setHPimmed( 1f - (float)(timeRemaining.TotalMilliseconds / 
                    (Mathf.FloorToInt(discoverySetting.productTime * (1f - targetZoo.getBuffedEffect(DiscoverBuffSet.TimeDown) -
                        GuildStaticSkillInfoObject.getGuildStaticSkillInfo(GuildSkillList.Exploring, dbManager, dbManager.guildSummary).effect)))));
    }

    /// <summary>
    /// Transition check for Processing, using the same strict comparison as updateInfo.
    /// </summary>
    public void checkIfProducingEnding() {
        if (endTime < DatabaseManager.now) {
            exploreFSM.switchState(FSMStateID.Collecting);
        }
    }

    //---------Display---------
    public void onIdle() {
        timeHint.hide();
        timeBar.hide();
        // Idle re-enables the button because onLocked disables it.
        exploreBtn.enabled = true;
        exploreBtn.show();
        restriceBtn.hide();
        
        hideTransform(dinoObj);
        collect.hide();
        mapLV.show();
        unlockHint.hide();
        mapBlock.show();
    }
    public void onProducing() {
        timeHint.show();
        timeBar.show();

        showTransform(dinoObj);
        collect.hide();
        exploreBtn.hide();
        restriceBtn.hide();
        mapLV.hide();
        unlockHint.hide();
        mapBlock.show();
    }
    public void onCollecting() {
        timeBar.setHPimmed(0);
        timeHint.hide();
        timeBar.hide();

        exploreBtn.hide();
        restriceBtn.hide();
        hideTransform(dinoObj);
        collect.show();
        mapLV.show();
        unlockHint.hide();
        mapBlock.show();
    } 
    /// <summary>
    /// Only the buttons and map widgets are touched here, so the timer, collect icon and dino keep
    /// whatever visibility the previous state left them.
    /// </summary>
    public void onRestrict() {
        exploreBtn.hide();        
        restriceBtn.show();        
        unlockHint.hide();
        mapBlock.show();
        mapLV.show();
    }

    public void onLocked() {
        timeHint.hide();
        timeBar.hide();
        // Locked shows the explore button disabled, and it is the only state that hides mapBlock.
        exploreBtn.enabled = false;
        exploreBtn.show();
        restriceBtn.hide();
        hideTransform(dinoObj);
        collect.hide();
        mapLV.hide();
        // The locale string is used as a format string, with the required tribal level as {0}.
        unlockText.setText( string.Format( dbManager.localeString("dialogs", "watchTower", "unlockHint"), discoverySetting.requireTribalLV.ToString() ) );
        unlockHint.show();
        mapBlock.hide();
    }

    public void onRestrictBtnPressed(GameObject go) {
        StartCoroutine(btnRestrict());
    }
    /// <summary>
    /// In observed mode this shows that notice without waiting for it. Otherwise it waits on a
    /// confirm dialog that shows the required level.
    /// </summary>
    public IEnumerator btnRestrict() {
        if(isObserved) {
            StartCoroutine(btnObserved());
        }
        else {
            yield return StartCoroutine(SystemDialog.confirmDialog(string.Format( dbManager.localeString("dialogs", "zoo", "confirmDinoLVWhenExploring"), discoverySetting.requireTribalLV), string.Empty));
        } 
    }
    
    void selectExplore( GameObject go )
    {
        if (isObserved) {
            StartCoroutine(btnObserved());
        }
        else {
            // The slot is handed to the watchtower dialog, which runs the explore flow.
            StartCoroutine( watchtowerDialog.exploreBtnPressed( this ) );
        }
    }

    IEnumerator btnObserved (){
        yield return StartCoroutine(SystemDialog.confirmDialog(dbManager.localeString("dialogs", "zoo", "confirmObservedMode"), string.Empty));
    }

    /// <summary>
    /// Among zoos that hold a dino, takes the first whose dino's discoverId matches this discovery
    /// and stores it in targetZoo as a side effect. Returns null when there is no match.
    /// </summary>
    DinoDynamicInfoObject getExploreDinoData()
    {
        var zoo = zooManager.zoos.FindAll(x => x.dino != null);
        targetZoo = zoo.Find( x => x.dino.discoverId == discovery.id );
        if (targetZoo == null) {
            return null;
        }
        return targetZoo.dino.dynamicData;
    }

    public bool isIdling() {
        return exploreFSM.currentState.ID == FSMStateID.Idle;
    }

    /// <summary>
    /// Hides every child widget, with the dino moved out through z, before the base hide.
    /// </summary>
    public override void hide() {
        timeHint.hide();
        timeBar.hide();
        exploreBtn.hide();
        restriceBtn.hide();
        hideTransform(dinoObj);
        collect.hide();
        unlockHint.hide();
        mapBlock.hide();
        mapLV.hide();
        base.hide();
    }

    /// <summary>
    /// The model is hidden by moving it to local z = 50 instead of deactivating it; showTransform
    /// puts z back to 0. Null is ignored because the model may not be loaded yet.
    /// </summary>
    private void hideTransform(Transform target) {
        if (target == null) {
            return;
        }

        Vector3 temp = target.localPosition;
        temp.z = 50;
        target.localPosition = temp;
    }

    private void showTransform(Transform target) {
        if (target == null) {
            return;
        }

        Vector3 temp = target.localPosition;
        temp.z = 0;
        target.localPosition = temp;
    }

    private void deleteDinoObj() {
        if (dinoObj != null) {
            // instantiateDino reassigns dinoObj once the new model has loaded.
            Destroy(dinoObj.gameObject);
        }
    }
}
