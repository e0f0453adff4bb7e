/*
 * Runs the flows for building interactions on the village screen. open() looks at the building or
 * status bubble it is given and starts one coroutine for it. That coroutine pans the camera, opens
 * a dialog that is created the first time it is needed, and then checks shared Trigger fields once
 * per frame until a choice ends the loop. Most flows share startControlFlow and endControlFlow,
 * which switch the full-screen exit collider, the camera filter and the navigation bars. On the
 * way out, endControlFlow reads the next and back triggers to decide whether WindowManager opens
 * the entry the flow added, steps back, or clears its stack. Purchases ask for confirmation
 * through SystemDialog, call a DatabaseManager coroutine, and then subtract the cost from the
 * local tribe record.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Inherits from DialogEntries. speedupBuildingDialogFlowControl uses its DEFAULT constant without
/// declaring a local one, and placeDinoFlowControl names DialogEntries.DEFAULT directly.
/// </summary>
public class HouseDialogs : DialogEntries{
    /// <summary>
    /// Triggers are on/off flags polled by the flow coroutines. They are public so other components
    /// can turn them on; this class turns exit on from its own collider. Each flow resets the
    /// triggers it reads before polling, so a press left over from an earlier flow is not acted on.
    /// upgrade, next, back, exit and illustrate are shared by several flows, and startControlFlow
    /// resets the last four.
    /// </summary>
    public CoroutineUtility.Trigger upgrade=new CoroutineUtility.Trigger(),
                                    next=new CoroutineUtility.Trigger(),
                                    back=new CoroutineUtility.Trigger(),
                                    exit=new CoroutineUtility.Trigger(),
                                    illustrate=new CoroutineUtility.Trigger();
    /// <summary>
    /// Used by the totem gacha flow. gachaForceItem is not turned on or off here; its current state
    /// is passed as the last argument of drawGifts. gotoShop is also read by the zoo, watchtower,
    /// speed-up and produce-house flows.
    /// </summary>
    public CoroutineUtility.Trigger purchaseGacha=new CoroutineUtility.Trigger(),
                                    gotoShop = new CoroutineUtility.Trigger(),
                                    gachaForceItem = new CoroutineUtility.Trigger();
    /// <summary>
    /// towerEditDialogFlowControl opens TowerMoveDialog and then waits on moveTowerDone before it
    /// reopens the tower editor.
    /// </summary>
    public CoroutineUtility.Trigger moveTower=new CoroutineUtility.Trigger(),
                                    moveTowerDone=new CoroutineUtility.Trigger();
    /// <summary>
    /// movePeopleDone ends the wait while a villager walks to another house, and movePeopleError is
    /// checked after that wait. changeDefenseSequenceError is reset before each defence write-back
    /// and tested right after it; when it is on, the tower flow ends without its final write-back.
    /// </summary>
    public CoroutineUtility.Trigger movePeople=new CoroutineUtility.Trigger(),
                                    movePeopleDone=new CoroutineUtility.Trigger(),
                                    movePeopleError=new CoroutineUtility.Trigger(),
                                    changeDefenseSequenceError=new CoroutineUtility.Trigger();
    public CoroutineUtility.Trigger changePeopleDisplayType=new CoroutineUtility.Trigger();
    public CoroutineUtility.Trigger repairTowerDone=new CoroutineUtility.Trigger();
    /// <summary>
    /// Raised from the tower edit page. They cover running out of honey, jumping to the healing
    /// shrine, opening a villager's equipment, unlocking a living slot, and the repair flow's jump
    /// to the gathering camp.
    /// </summary>
    public CoroutineUtility.Trigger towerPeopleRefillNotEnough = new CoroutineUtility.Trigger(),
                                    towerToHealingShrine = new CoroutineUtility.Trigger(),
                                    towerShowEquipment = new CoroutineUtility.Trigger(),
                                    towerUnlockPeopleSlot = new CoroutineUtility.Trigger(),
                                    towerMoveToGatheringCamp = new CoroutineUtility.Trigger();
    /// <summary>
    /// Actions raised by the zoo edit dialog. In the zoo flow each one either adds a window entry
    /// and turns next on, or prompts and stays in the loop. equipSoul is also read by the tower
    /// flow, which passes the tower instead of the dino data.
    /// </summary>
    public CoroutineUtility.Trigger refillStamina=new CoroutineUtility.Trigger(),
                                    buy=new CoroutineUtility.Trigger(),
                                    skin=new CoroutineUtility.Trigger(),
                                    equipSoul=new CoroutineUtility.Trigger(),
                                    zoomIn=new CoroutineUtility.Trigger(),
                                    lockDino=new CoroutineUtility.Trigger(),
                                    leveling=new CoroutineUtility.Trigger(),
                                    growing=new CoroutineUtility.Trigger(),
                                    evolute=new CoroutineUtility.Trigger(),
                                    salvage=new CoroutineUtility.Trigger(),
                                    warriorEdit=new CoroutineUtility.Trigger(),
                                    runeEdit=new CoroutineUtility.Trigger(),
                                    itemEdit=new CoroutineUtility.Trigger();             
    /// <summary>
    /// sameStatusBar is turned on when the zoo flow hands off to the watchtower explore flow. The
    /// zoo flow then leaves the status bar fields as they are, because the next flow sets them
    /// again.
    /// </summary>
    public CoroutineUtility.Trigger explore=new CoroutineUtility.Trigger(),
                                    guidingClover = new CoroutineUtility.Trigger(),
                                    guidingResource = new CoroutineUtility.Trigger(),
                                    sameStatusBar = new CoroutineUtility.Trigger();
    public CoroutineUtility.Trigger produceEvoItem=new CoroutineUtility.Trigger();
    public CoroutineUtility.Trigger upgradeRune=new CoroutineUtility.Trigger(),
                                    manufacture=new CoroutineUtility.Trigger();
    public CoroutineUtility.Trigger readMail = new CoroutineUtility.Trigger(),
                                    goToFriend = new CoroutineUtility.Trigger();
    public CoroutineUtility.Trigger info=new CoroutineUtility.Trigger();
    public CoroutineUtility.Trigger startExplore=new CoroutineUtility.Trigger();
    /// <summary>
    /// Private because only exploreSpeedUpFlowControl uses it. That flow turns it on itself so its
    /// first loop pass goes straight to the soulgem prompt.
    /// </summary>
    private CoroutineUtility.Trigger speedUpExplore = new CoroutineUtility.Trigger();
    public CoroutineUtility.Trigger speedupHealing=new CoroutineUtility.Trigger(); 
    /// <summary>
    /// Villager actions shared by the villager comparison, tower, produce-house, healing shrine and
    /// barrack flows. kickOut and banish both end in movePeople with a null destination.
    /// </summary>
    public CoroutineUtility.Trigger banish=new CoroutineUtility.Trigger(),
                                    showDetail=new CoroutineUtility.Trigger(),
                                    kickOut = new CoroutineUtility.Trigger(),
                                    moveToApiary = new CoroutineUtility.Trigger(),
                                    moveToHealingShrine = new CoroutineUtility.Trigger(),
                                    moveToZoo= new CoroutineUtility.Trigger(),
                                    unlockPeopleSlot = new CoroutineUtility.Trigger(),
                                    recall = new CoroutineUtility.Trigger();

    /// <summary>
    /// Unlike the other dialogs it is not created on demand. initialize() calls its initialize, so
    /// it must be assigned before that.
    /// </summary>
    public TotemEditDialog totemEditDlg;
    private TowerEditDialog _towerEditDlg;
    /// <summary>
    /// Each dialog property follows one pattern. The dialog is created from a Resources path
    /// through UIDialog.create the first time it is read, parented to this object at the given
    /// local offset, and returned unchanged afterwards. The z offsets set depth: building dialogs
    /// sit at -0.1, while confirmation, mail-reading, reward and illustration dialogs use -1 to -2
    /// so they stack apart from them.
    /// </summary>
    public TowerEditDialog towerEditDlg {
        get {
            if (_towerEditDlg == null) {
                _towerEditDlg = (TowerEditDialog)UIDialog.create("UI/HouseDialog/TowerEditDialog", this, new Vector3(0, 0, -0.1f));
            }
            return _towerEditDlg;
        }
    }
    private ChooseBuildingDialog _chooseBuildingDlg;
    public ChooseBuildingDialog chooseBuildingDlg {
        get {
            if (_chooseBuildingDlg == null) {
                _chooseBuildingDlg = (ChooseBuildingDialog)UIDialog.create("UI/HouseDialog/ChooseBuildingDialog", this, new Vector3(0, -0.2f, -0.1f));
            }
            return _chooseBuildingDlg;
        }
    }
    private ZooEditDialog _zooEditDlg;
    public ZooEditDialog zooEditDlg {
        get {
            if (_zooEditDlg == null) {
                _zooEditDlg = (ZooEditDialog)UIDialog.create("UI/HouseDialog/ZooEditDialog", this, new Vector3(0, -0.2f, -0.1f));
            }
            return _zooEditDlg;
        }
    }
    private EvoWorkshopDialog _evoWorkshopDlg;
    public EvoWorkshopDialog evoWorkshopDlg {
        get {
            if (_evoWorkshopDlg == null) {
                _evoWorkshopDlg = (EvoWorkshopDialog)UIDialog.create("UI/HouseDialog/EvoWorkshopDialog", this, new Vector3(0, -0.2f, -0.1f));
            }
            return _evoWorkshopDlg;
        }
    }
    private MailboxDialog _mailboxDlg;
    public MailboxDialog mailboxDlg {
        get {
            if (_mailboxDlg == null) {
                _mailboxDlg = (MailboxDialog)UIDialog.create("UI/HouseDialog/MailboxDialog", this, new Vector3(0, -0.2f, -0.1f));
                // Reading readMailDialog here runs its getter, so the read-mail dialog is created
                // and booted together with the mailbox instead of on the first mail read.
                UIDialog.alsoBootsUp(new UIDialog[]{readMailDialog});
            }
            return _mailboxDlg;
        } 
    }
    private DinoLabDialog _dinoLabDialog;
    public DinoLabDialog dinoLabDialog {
        get {
            if (_dinoLabDialog == null) {
                _dinoLabDialog = (DinoLabDialog)UIDialog.create("UI/HouseDialog/DinoLabDialog", this, new Vector3(0, -0.2f, -0.1f));
            }
            return _dinoLabDialog;
        }
    }
    private WatchtowerDialog _watchtowerDialog;
    public WatchtowerDialog watchtowerDialog {
        get {
            if (_watchtowerDialog == null) {
                _watchtowerDialog = (WatchtowerDialog)UIDialog.create("UI/HouseDialog/WatchtowerDialog", this, new Vector3(0, -0.2f, -0.1f));
            }
            return _watchtowerDialog;
        }
    }
    private HealingShrineDialog _healingShrineDialog;
    public HealingShrineDialog healingShrineDialog {
        get {
            if (_healingShrineDialog == null) {
                _healingShrineDialog = (HealingShrineDialog)UIDialog.create("UI/HouseDialog/HealingShrineDialog", this, new Vector3(0, -0.2f, -0.1f));
            }
            return _healingShrineDialog;
        }
    }
    private ProduceHouseDialog _produceHouseDialog;
    public ProduceHouseDialog produceHouseDialog {
        get {
            if (_produceHouseDialog == null) {
                _produceHouseDialog = (ProduceHouseDialog)UIDialog.create("UI/HouseDialog/ProduceHouseDialog", this, new Vector3(0, -0.2f, -0.1f));
            }
            return _produceHouseDialog;
        }
    }
    private BarrackDialog _barrackDialog;
    public BarrackDialog barrackDialog {
        get {
            if (_barrackDialog == null) {
                _barrackDialog = (BarrackDialog)UIDialog.create("UI/HouseDialog/BarrackDialog", this, new Vector3(0, -0.2f, -0.1f));
            }
            return _barrackDialog;
        }
    }
    private TowerMoveDialog _towerMoveDialog;
    public TowerMoveDialog towerMoveDialog {
        get {
            if (_towerMoveDialog == null) {
                // This prefab is instantiated directly rather than through UIDialog.create, so
                // parenting, local position and initialize() are done by hand here in that order.
                _towerMoveDialog = ((Transform)GameObject.Instantiate(Resources.Load<Transform>("UI/HouseDialog/TowerMoveDialog"))).GetComponent<TowerMoveDialog>();
                _towerMoveDialog.transform.parent = transform;
                _towerMoveDialog.transform.localPosition = new Vector3(0, 0, -0.1f);
                _towerMoveDialog.initialize();
            }
            return _towerMoveDialog;
        }
    }  
    private TowerRepairDialog _towerRepairDialog;
    public TowerRepairDialog towerRepairDialog {
        get {
            if (_towerRepairDialog == null) {
                // Built the same manual way as TowerMoveDialog: instantiate, parent to this
                // object, place at -0.1 depth, then initialize.
                _towerRepairDialog = ((Transform)GameObject.Instantiate(Resources.Load<Transform>("UI/HouseDialog/TowerRepairDialog"))).GetComponent<TowerRepairDialog>();
                _towerRepairDialog.transform.parent = transform;
                _towerRepairDialog.transform.localPosition = new Vector3(0, 0, -0.1f);
                _towerRepairDialog.initialize();
			}
			return _towerRepairDialog;
        }
    }
    private SelectExploreModeDialog _selectExploreModeDialog;
    public SelectExploreModeDialog selectExploreModeDialog {
        get {
            if (_selectExploreModeDialog == null) {
                _selectExploreModeDialog = (SelectExploreModeDialog)UIDialog.create("UI/HouseDialog/SelectExploreModeDialog", this, new Vector3(0, 0, -1));
            }
            return _selectExploreModeDialog;
        }
    }
    private UpgradeComfirmDialog _upgradeComfirmDlg;
    public UpgradeComfirmDialog upgradeComfirmDlg {
        get {
            if (_upgradeComfirmDlg == null) {
                _upgradeComfirmDlg = (UpgradeComfirmDialog)UIDialog.create("UI/HouseDialog/UpgradeComfirmDialog", this, new Vector3(0, -0.2f, -1.4f));
            }
            return _upgradeComfirmDlg;
        }
    }
    private ReadMailDialog _readMailDialog;
    public ReadMailDialog readMailDialog {
        get {
            if (_readMailDialog == null) {
                _readMailDialog = (ReadMailDialog)UIDialog.create("UI/HouseDialog/ReadMailDialog", this, new Vector3(0, -0.2f, -1.1f));
            }
            return _readMailDialog;
        }
    }
    private ExploreRewardsDialog _exploreRewardsDialog;
    public ExploreRewardsDialog exploreRewardsDialog {
        get {
            if (_exploreRewardsDialog == null) {
                _exploreRewardsDialog = (ExploreRewardsDialog)UIDialog.create("UI/HouseDialog/ExploreRewardsDialog", this, new Vector3(0, 0.1f, -1.4f));
            }
            return _exploreRewardsDialog;
        }
    }
    private GameIllustrationDialog _gameIllustrationDialog;
    public GameIllustrationDialog gameIllustrationDialog {
        get {
            if (_gameIllustrationDialog == null) {
                _gameIllustrationDialog = (GameIllustrationDialog)UIDialog.create("UI/HouseDialog/GameIllustrationDialog", this, new Vector3(0, -0.2f, -2f));
            }
            return _gameIllustrationDialog;
        }
    }
    private VillagerComparisonDialog _villagerComparisonDialog;
    public VillagerComparisonDialog villagerComparisonDialog {
        get {
            if (_villagerComparisonDialog == null) {
                _villagerComparisonDialog = (VillagerComparisonDialog)UIDialog.create("UI/HouseDialog/VillagerComparisonDialog", this, new Vector3(0, -0.2f, -2f));
            }
            return _villagerComparisonDialog;
        }
    }

    /// <summary>
    /// Full-screen collider taken in initialize(). It is enabled only while a flow runs, so a tap
    /// outside the open dialog turns exit on. Flows that need taps to reach world objects disable
    /// it for a while.
    /// </summary>
    public Collider2D collider2D { get; private set; }

    //managers
    private DatabaseManager dbManager;
    /// <summary>
    /// The manager references are looked up once in initialize(); no flow works before that call.
    /// </summary>
    private Mailbox mailbox;
    private TribalManager tribalManager;
    private HouseManager houseManager;
    private SLGHouseManager slgHouseManager;
    private SLGpeopleManager slgPeopleManager;
    private WindowManager windowManager;
    private CameraControl cameraCtrl;
    private AnimationManager animManager;

    /// <summary>
    /// Guard against running two flows at once. open() ignores every request while this is true. It
    /// is set when a flow begins, before its camera pan, and in startControlFlow, and cleared only in
    /// endControlFlow, so a flow that exits without calling endControlFlow locks every building dialog.
    /// </summary>
    private bool flowControlInAction;

    /// <summary>
    /// Set by the tower flow's movePeople branch to the house that currently holds the chosen
    /// villager. That house is inserted into the window stack once the walk finishes.
    /// </summary>
    public House moveHouseTarget;

    public HouseNaviBar houseNaviBar;

    /// <summary>
    /// Must run before the first open(). It caches the manager components, stretches the
    /// BoxCollider2D over the screen, and routes tap and press-end events to exit. It leaves the
    /// collider disabled so the village stays tappable until a flow starts.
    /// </summary>
    public void initialize(){
        GameObject managers=GameObject.Find("Managers");
        tribalManager=managers.GetComponent<TribalManager>();
        houseManager=tribalManager.houseManager;
        slgHouseManager = tribalManager.GetComponent<SLGHouseManager>();
        slgPeopleManager=tribalManager.GetComponent<SLGpeopleManager>();
		dbManager=DatabaseManager.getRuntime();
        mailbox=dbManager.GetComponent<Mailbox>();
		windowManager=WindowManager.getRuntime();
        cameraCtrl=CameraControl.getRuntime();
		animManager=GameObject.Find("AnimationLayer").GetComponent<AnimationManager>();
        UIEventListener.setToFullScreen(GetComponent<BoxCollider2D>());
        collider2D=GetComponent<Collider2D>();
        collider2D.enabled=false;
        UIEventListener eventListener=GetComponent<UIEventListener>();
        // Both a tap and the end of a press on the full-screen collider end the current flow
        // through exit. This only matters while startControlFlow has the collider enabled.
        eventListener.OnTapDelegateList+=exit.turnOn;
        eventListener.OnPressEndDelegateList+=exit.turnOn;
        totemEditDlg.initialize();
        houseNaviBar.initialize(tribalManager,windowManager);
    }

    /// <summary>
    /// Chooses the flow from the runtime type of param[0], testing Totem, PostOffice, EvoWorkshop,
    /// Zoo, DinoLab, the produce houses, Barrack, HealingShrine and Tower in that order. Most
    /// branches also move the house navigation bar to the matching section before starting the
    /// coroutine. A param[0] matching none of these starts nothing.
    /// </summary>
    public override void open(params object[]param){
        if(flowControlInAction){
            return;
        }
        // A status bubble carries the villager to compare in param[1].
        if(param[0] is StatusBubble){
            StartCoroutine(villagerCompareFlowControl(param[1] as Villager));
        }else if(param[0] is Totem){
            houseNaviBar.setCurNaviSection(HouseNaviBar.NaviBuildingSectionID.Totem, param[0]);
            // An optional second parameter is the totem page, passed as an int and cast to the
            // TotemPages enum. Without it the flow opens on the gacha page by default.
            if(param.Length>1){
                StartCoroutine(totemEditDialogFlowControl(param[0] as Totem,(TotemEditDialog.TotemPages)(int)param[1]));
            }else{
                StartCoroutine(totemEditDialogFlowControl(param[0] as Totem));
            }
        }else if(param[0] is PostOffice){
            houseNaviBar.setCurNaviSection(HouseNaviBar.NaviBuildingSectionID.Postoffice, param[0]);
            StartCoroutine(mailboxDialogFlowControl(param[0] as PostOffice));
        }else if(param[0] is EvoWorkshop){
            houseNaviBar.setCurNaviSection(HouseNaviBar.NaviBuildingSectionID.EvoWorkshop, param[0]);
            // The workshop flow gets only the page, not the building; it pans to
            // houseManager.evoWorkshop itself. A missing page opens productEvoItem.
            StartCoroutine(evoWorkshopDialogFlowControl(param.Length>1?(EvoWorkshopDialog.WorkshopPages)(int)param[1]:EvoWorkshopDialog.WorkshopPages.productEvoItem));
        }else if(param[0] is Zoo){
            // A zoo's state decides the flow. With no dino it asks for one to be placed. An idling
            // dino opens the editor, a processing one the observer, and a collecting one the
            // reward collection. A second parameter switches an idling zoo to the explore setup
            // and a processing one to the soulgem speed-up; the zoo flow's explore action adds
            // exactly such a two-item entry.
            Zoo zoo=param[0] as Zoo; 
            if(zoo.dino != null){
                if(zoo.isIdling()){
                    if(param.Length>1){
                        StartCoroutine(exploreDialogFlowControl(zoo));
                    }else{
                        houseNaviBar.setCurNaviSection(HouseNaviBar.NaviBuildingSectionID.Zoo, param[0]);
                        StartCoroutine(zooEditDialogFlowControl(zoo));
                    }
                }else if(zoo.isProcessing()){
                    if(param.Length>1){
                        StartCoroutine(exploreSpeedUpFlowControl(zoo));
                    }else{
                        houseNaviBar.setCurNaviSection(HouseNaviBar.NaviBuildingSectionID.Zoo, param[0]);
                        StartCoroutine(exploreObserveFlowControl(zoo));
                    }
                }else if(zoo.isCollecting()){
                    StartCoroutine(exploreCollectFlowControl(zoo));
                }
            }else{
                StartCoroutine(placeDinoFlowControl(zoo));   
            }
        }else if(param[0] is DinoLab){
            houseNaviBar.setCurNaviSection(HouseNaviBar.NaviBuildingSectionID.DinoLab, param[0]);
            StartCoroutine(dinoLabDialogFlowControl(param[0] as DinoLab));
        }else if(param[0] is Farmhouse || param[0] is GatheringCamp || param[0] is Apiary){
            if(param[0] is Farmhouse){
                houseNaviBar.setCurNaviSection(HouseNaviBar.NaviBuildingSectionID.Farmhouse, param[0]);
            }else if(param[0] is GatheringCamp){
                houseNaviBar.setCurNaviSection(HouseNaviBar.NaviBuildingSectionID.GatheringCamp, param[0]);
            }else if(param[0] is Apiary){
                houseNaviBar.setCurNaviSection(HouseNaviBar.NaviBuildingSectionID.Apiary, param[0]);
            }
            StartCoroutine(produceHouseDialogFlowControl(param[0] as House));
        }else if(param[0] is Barrack){
            houseNaviBar.setCurNaviSection(HouseNaviBar.NaviBuildingSectionID.Barrack, param[0]);
            StartCoroutine(barrackDialogFlowControl(param[0] as House));
        }else if(param[0] is HealingShrine){
            houseNaviBar.setCurNaviSection(HouseNaviBar.NaviBuildingSectionID.HealingShrine, param[0]);
            StartCoroutine(healingShrineDialogFlowControl(param[0] as HealingShrine));
        }else if(param[0] is Tower){
            houseNaviBar.setCurNaviSection(HouseNaviBar.NaviBuildingSectionID.Tower, param[0]);
            Tower tower=param[0] as Tower;
            // A tower still under construction only offers the soulgem speed-up, whatever its
            // type.
            if(tower.profitType==(int)DatabaseManager.ProfitType.constructing){
                StartCoroutine(speedupBuildingDialogFlowControl(tower));
            }else{
                // Voodoo, arrow and egg towers and walls go to repair when damaged and to the
                // editor otherwise. An empty space opens the building chooser. Any other tower
                // type starts no flow.
                switch((HouseType)tower.type){
                    case HouseType.voodooTower:
                    case HouseType.arrowTower:
                    case HouseType.eggTower:
                    case HouseType.wall:
                        if(tower.dynamicData.damaged){
                            StartCoroutine(towerRepairFlowControl(tower));
                        }else{
                            StartCoroutine(towerEditDialogFlowControl(tower));
                        }
                        break;
                    case HouseType.space:
                        StartCoroutine(chooseBuildingDialogFlowControl(tower));
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Shared setup called after the camera pan. It clears the navigation triggers so an exit or
    /// back press from before the flow cannot end it at once. It marks a flow as running, enables
    /// the full-screen exit collider, hides the main navigation bars, shows the dimming filter and
    /// brings up the house navigation bar.
    /// </summary>
    private void startControlFlow(){
        next.reset();
        back.reset();
        exit.reset();
        illustrate.reset();
        flowControlInAction=true;
        collider2D.enabled=true; 
        windowManager.hideNaviBars();
        // Depth -5 is the base filter for building dialogs. Flows raise it to -6 behind
        // illustration or confirmation dialogs and to -8 behind the villager status dialog, then
        // lower it back to -5.
        cameraCtrl.showFilter(-5);
        houseNaviBar.show();
    }

    /// <summary>
    /// Undoes startControlFlow and then acts on the window stack. If next is on, the flow has
    /// already added an entry, which is opened. If back is on, the current entry is popped and the
    /// previous one opened. Otherwise the stack is cleared and the village is left with no dialog.
    /// </summary>
    private void endControlFlow(){
        flowControlInAction=false;
        collider2D.enabled=false;
        cameraCtrl.hideFilter();
        windowManager.showNaviBars();
        houseNaviBar.hide();
        if(next.isOn()){
            windowManager.openLastDialog();
        }else if(back.isOn()){
            windowManager.popLastDialog();
            windowManager.openLastDialog();
        }else{
            windowManager.clearStack();
        }
    }

    /// <summary>
    /// Totem gacha flow. Each draw request checks funds, then dino space, then asks for
    /// confirmation. It calls drawGifts, subtracts the cost locally, plays the gachapon animation
    /// and hands out the gifts. The loop keeps the totem dialog open across draws until back, exit,
    /// the shop or illustration ends or interrupts it.
    /// </summary>
    private IEnumerator totemEditDialogFlowControl(Totem target, TotemEditDialog.TotemPages defaultPage = TotemEditDialog.TotemPages.gacha){
        flowControlInAction=true;
        purchaseGacha.reset();
        gotoShop.reset();
        // moveTo returns the pan duration. The flow waits only when it is positive, so a camera
        // already in place starts the dialog in the same frame.
        float eta=cameraCtrl.moveTo(target.transform.position);
        if(eta > 0){
            yield return new WaitForSeconds(eta);
        }
        startControlFlow();
        totemEditDlg.open(windowManager.animationTrigger.isOn(),target,defaultPage);

        // -1 marks an answer that no dialog has delivered yet. Checks against YES then fail
        // instead of reading a stale answer from an earlier prompt.
        const int DEFAULT=-1;
        int ok;

        while(true){
            if(purchaseGacha.isOn()){
                DrawData data=dbManager.drawSettings[totemEditDlg.gachaPage.drawID];
                TribalInfoObject tribe=tribalManager.tribe;
                int resourceType=data.resourceType;
                int drawCount=totemEditDlg.gachaPage.drawCount;
                // A draw whose count equals the batch size pays batchCost; any other count pays
                // the single cost. For example, with batchAmount 10, batchCost 2700 and cost 300,
                // drawing 10 charges 2700 and drawing 1 charges 300.
                int resourceAmount=drawCount==data.batchAmount?data.batchCost:data.cost;

                //檢查資源足否.
                ok=DEFAULT;
                // When coins fall short, the coin price is converted with getSoulgemCost. Without
                // enough soulgems either, the player can go to the cash store or return to the
                // page. Otherwise, after confirming, the draw is repriced in soulgems, and the
                // soulgem check below passes because the balance was already compared.
                if(resourceType==(int)DatabaseManager.ItemType.coin && tribe.coin<resourceAmount){
                    int soulgemCost=dbManager.getSoulgemCost(resourceAmount);
                    if(tribe.soulGem<soulgemCost){
                        yield return StartCoroutine(SystemDialog.yesNoDialog(
                                string.Format(
                                    dbManager.localeString("dialogs","notEnoughCoinNorSoulgem"),
                                    soulgemCost,
                                    dbManager.tribeInfo.soulGem
                                ),
                                delegate(int x){
                                    ok=x;
                                }
                            ));

                        if(ok==SystemDialog.SystemDialogButtonID.YES){ //去商店
                            windowManager.Add("storeDialogs",StoreDialogs.StoreDialogEntry.cashStore);
                            next.turnOn();
                            break; //flow 結束, 離開.
                        }else{ //不要錢也不要鑚石就回到同一頁
                            continue;
                        }
                    }else{
                        yield return StartCoroutine(SystemDialog.confirmSpendSoulgemDialog(
                            dbManager.localeString("dialogs","gacha","confirmGachaWithSoulgem"),
                            soulgemCost,
                            delegate(int x){
                                ok=x;
                            }   
                        ));
                        if(ok==SystemDialog.SystemDialogButtonID.YES){
                            resourceType=(int)DatabaseManager.ItemType.soulGem;
                            resourceAmount=soulgemCost;
                        }else{
                            continue;
                        }
                    }
                }
                // Reached for draws priced in soulgems from the start. A YES turns gotoShop on, so
                // the next loop pass leaves for the store; NO just returns to the page.
                if(resourceType==(int)DatabaseManager.ItemType.soulGem && tribe.soulGem<resourceAmount){
                    yield return StartCoroutine(SystemDialog.yesNoDialog(
                            string.Format(
                                dbManager.localeString("dialogs","notEnoughSoulGem"),
                                resourceAmount,
                                tribe.soulGem
                            ),
                            delegate(int x){
                                ok=x;
                            }
                        ));
                    if(ok==SystemDialog.SystemDialogButtonID.YES){
                        gotoShop.turnOn();
                        AnalyticsManager.gachaEvent("notEnoughSoulGem","OK");
                    }else{
                        AnalyticsManager.gachaEvent("notEnoughSoulGem","NO");
                    }
                    continue; //回到同一頁
                }
                // Summon points and friendly points cannot be converted, so a shortfall only shows
                // a notice and returns to the page.
                if(resourceType==(int)DatabaseManager.ItemType.summonPoint && tribe.summonPoint<resourceAmount){
                    yield return StartCoroutine(SystemDialog.confirmDialog(
                            dbManager.localeString("dialogs","notEnoughSP"),""
                        ));
                    continue; //回到同一頁
                }
                if(resourceType==(int)DatabaseManager.ItemType.friendlyPoint && tribe.friendlyPoint<resourceAmount){
                    yield return StartCoroutine(SystemDialog.confirmDialog(
                            dbManager.localeString("dialogs","notEnoughFP"),""
                        ));
                    continue; //回到同一頁
                }

                //檢查空間夠不夠.
                if(tribe.dinos.Count >= tribe.dinoLimit && tribe.dinoLimit>=dbManager.dinoSpaceUpperLimit){
                    // The space checks run only when the dino count has reached the limit. If the
                    // limit itself is at the upper bound no more space can be bought, so the draw
                    // is refused with a notice.
                    yield return StartCoroutine(SystemDialog.confirmDialog(
                            dbManager.localeString("dialogs","dinoSpaceFullWhenPurchaseGacha"),
                            ""
                        ));
                    continue;
                }else if(tribe.dinos.Count >= tribe.dinoLimit && tribe.soulGem>=dbManager.dinoSpaceCost){ 
                    yield return StartCoroutine(SystemDialog.confirmSpendSoulgemDialog(
                            string.Format(
                                dbManager.localeString("dialogs","confirmPurchaseDinoSpaceWhenPurchaseGacha"),
                                "{0}",
                                dbManager.dinoSpaceGrowthAmount
                            ),
                            dbManager.dinoSpaceCost,
                            delegate(int x){
                                ok=x;
                            }
                        ));
                    if(ok==SystemDialog.SystemDialogButtonID.YES){
                        SystemDialog.showConnectingSplash(0);
                        AnalyticsManager.gachaEvent("buyDinoSpace","OK");
                        // addDinoLimit is awaited first. The local soulgem and limit values are
                        // adjusted only afterwards to mirror it, and then the store event is
                        // updated with the amount spent.
                        yield return StartCoroutine(dbManager.addDinoLimit());
                        SystemDialog.hideConnectingSplash();
                        dbManager.tribeInfo.soulGem-=dbManager.dinoSpaceCost;
                        dbManager.tribeInfo.dinoLimit+=dbManager.dinoSpaceGrowthAmount;
                        yield return StartCoroutine(SystemDialog.confirmDialog(
                                dbManager.localeString("dialogs","shop","buyDinoPackageSucceeded"),
                                ""
                            ));
                        yield return StartCoroutine(dbManager.shop.updateStoreEventWithUI(false, dbManager.dinoSpaceCost));
                    }else{
                        AnalyticsManager.gachaEvent("buyDinoSpace","NO");
                    }
                    continue;
                }else if(tribe.dinos.Count >= tribe.dinoLimit && tribe.soulGem<dbManager.dinoSpaceCost){
                    yield return StartCoroutine(SystemDialog.yesNoDialog(
                            dbManager.localeString("dialogs","confirmGotoStoreWhenDinoSpaceFullWhilePurchaseGacha"),
                            delegate(int x){
                                ok=x;
                            }
                        ));
                    if(ok==SystemDialog.SystemDialogButtonID.YES){
                        AnalyticsManager.gachaEvent("goShopWhenSpaceFull","OK");
                        gotoShop.turnOn();
                    }else{
                        AnalyticsManager.gachaEvent("goShopWhenSpaceFull","NO");
                    }
                    continue;
                }

                
                // Every soulgem draw gets a final spending confirmation here. That includes a coin
                // draw switched to soulgems above, so such a draw is confirmed twice.
                if(resourceType==(int)DatabaseManager.ItemType.soulGem){
                    ok=DEFAULT;
                    yield return StartCoroutine(SystemDialog.confirmSpendSoulgemDialog(
                            dbManager.localeString("dialogs","gacha","confirm"),
                            resourceAmount,
                            delegate(int x){
                                ok=x;
                            }
                        ));
                    if(ok!=SystemDialog.SystemDialogButtonID.YES){ //中途決定不買, 回到同一flow
                        continue;
                    }
                }
                SystemDialog.showConnectingSplash(0);
                // Waiting one frame lets the connecting splash appear before the draw request
                // starts.
                yield return null;

                //抽禮物.
                ItemInfoObject[] giftArray=null;
                // The callback fills giftArray only when drawGifts completes, and the resource
                // type sent is the one finally chosen, which may be soulGem after a coin
                // shortfall.
                yield return StartCoroutine(dbManager.drawGifts(data.id, drawCount, resourceType,delegate(ItemInfoObject[] x){ giftArray=x; }, gachaForceItem.isOn()));

                List<ItemInfoObject> giftList=new List<ItemInfoObject>();
                List<int> dinoStaticIDs=new List<int>();
                // Item types from 2000 to 2999 stand for dinos: the static dino id is the type
                // minus 2000, so type 2015 becomes dino 15. Those are turned into dino records by
                // createDinoByItem. Every other gift is kept to be added to the tribe after the
                // animation.
                for(int i=0;i<giftArray.Length;i++){
                    int itemType=giftArray[i].type;
                    if(2000<=itemType && itemType<3000){
                        dinoStaticIDs.Add(itemType-2000);
                    }else{
                        giftList.Add(giftArray[i]);
                    }
                }

                List<DinoDynamicInfoObject> dinoList=new List<DinoDynamicInfoObject>();
                if(dinoStaticIDs.Count>0){
                    yield return StartCoroutine(dbManager.createDinoByItem(dinoStaticIDs.ToArray(), delegate (DinoDynamicInfoObject[] x)
                    {
                        dinoList.AddRange(x);
                    }));
                }

                // Local balances are reduced only after the draw request returns. Each currency
                // also advances its own mission groups: ten-draw coin, one or ten-draw soulgem,
                // and one-draw friendly newbie missions.
                if(resourceType==(int)DatabaseManager.ItemType.coin){
                    dbManager.tribeInfo.coin-=resourceAmount;
                    dbManager.missionCenter.updateMissionProgress(MissionCenter.MissionGroup.coinGacha,drawCount);
                    if(drawCount==10)
                        dbManager.missionCenter.updateMissionProgress(MissionCenter.MissionGroup.newbieTenCoinGacha, 1);

                }else if(resourceType==(int)DatabaseManager.ItemType.soulGem){
                    dbManager.tribeInfo.soulGem-=resourceAmount;
                    dbManager.tribeInfo.gachaCounter+=drawCount;
                    // The counter wraps at 30 by a single subtraction. For example, 25 plus a
                    // 10-draw gives 35, which is stored as 5.
                    if(dbManager.tribeInfo.gachaCounter>=30){
                        dbManager.tribeInfo.gachaCounter-=30;
                    }
                    dbManager.missionCenter.updateMissionProgress(MissionCenter.MissionGroup.purchaseGacha,drawCount);
                    if (drawCount == 1)
                        dbManager.missionCenter.updateMissionProgress(MissionCenter.MissionGroup.newbieOneSoulgemGacha, 1);
                    else if(drawCount==10)
                        dbManager.missionCenter.updateMissionProgress(MissionCenter.MissionGroup.newbieTenSoulgemGacha,1);

                }else if(resourceType==(int)DatabaseManager.ItemType.summonPoint){
                    dbManager.tribeInfo.summonPoint-=resourceAmount;
                } else if (resourceType == (int)DatabaseManager.ItemType.friendlyPoint) {
                    dbManager.tribeInfo.friendlyPoint-=resourceAmount;
                    dbManager.missionCenter.updateMissionProgress(MissionCenter.MissionGroup.friendlyPointGacha,drawCount);
                    if (drawCount == 1)
                        dbManager.missionCenter.updateMissionProgress(MissionCenter.MissionGroup.newbieOneFriendlyGacha, 1);
                }
                //enter gacha animation .
                {
                    // The filter, navigation bar and totem dialog are hidden while gachaponAnim
                    // plays over the totem, then restored to the base -5 filter state.
                    cameraCtrl.hideFilter();
                    houseNaviBar.hide();
                    totemEditDlg.hide();
                    yield return StartCoroutine(animManager.gachaponAnim.play(target.transform, resourceType, giftArray));
                    cameraCtrl.showFilter(-5);
                    houseNaviBar.show();
                    totemEditDlg.show();
                }

                // New dinos join the tribe list only after the animation, once giftArray has been
                // shown.
                dbManager.tribeInfo.dinos.AddRange(dinoList);

                int peopleCreated=0;
                for(int i=0;i<giftList.Count;i++){
					giftList[i].addToTribe(tribe);
                    // Item types 5001 to 5999 add villagers, and their amounts are summed to
                    // report how many people the draw produced.
                    if(giftList[i].type>=5001 && giftList[i].type<=5999){
                        peopleCreated+=giftList[i].amount;
                    }
                }
                dbManager.missionCenter.updateMissionProgress(MissionCenter.MissionGroup.dailyOrderExecutedGacha, 1);
                if(peopleCreated>0){
                    yield return StartCoroutine(SystemDialog.confirmDialog(
                        string.Format(dbManager.localeString("dialogs","mail","convertPeople"),peopleCreated),""
                    ));
                }

                // Only soulgem spending is reported to the store event tracker.
                if(resourceType==(int)DatabaseManager.ItemType.soulGem){
                    yield return StartCoroutine(dbManager.shop.updateStoreEventWithUI(false, resourceAmount));
                }

                // Each drawn dino whose static setting has starLevel 5 or more posts an IgotAdino
                // chat message carrying its static id, with the fixed channel array shown.
                for(int i=0;i < dinoStaticIDs.Count;i++){
                    if(dbManager.dinoSettings[dinoStaticIDs[i]].starLevel>=5){
                        dbManager.chatRoom.sendMessage(new int[]{
                            0,1,2
                        },ChatTemplate.Type.IgotAdino,new string[]{
                            dinoStaticIDs[i].ToString()
                        });
                    }
                }
            }else if(gotoShop.isOn()){
                // Leaving for the store: the entry is added before next is turned on, so
                // endControlFlow opens it.
                windowManager.Add("storeDialogs",StoreDialogs.StoreDialogEntry.cashStore);
                next.turnOn();
                break;
            }else if(illustrate.isOn()){
                cameraCtrl.showFilter(-6);
                houseNaviBar.hide();
                yield return StartCoroutine(gameIllustrationDialog.open("totem"));
                houseNaviBar.show();
                cameraCtrl.showFilter(-5);
            }else if(back.isOn()){
                // Turning back on again keeps it set when endControlFlow runs, which then pops
                // this entry and reopens the previous dialog.
                back.turnOn();
                break;
            }else if(exit.isOn()){
                break;
            }
            yield return null;
        }

        // Every way out of the loop comes here, so the totem dialog is always closed before the
        // shared teardown.
        totemEditDlg.close();
        endControlFlow();
    }

    /// <summary>
    /// Soulgem speed-up for a tower under construction. The pan goes one unit right of the tower.
    /// The flow never calls startControlFlow or endControlFlow; it settles the window stack itself
    /// with open or clearStack.
    /// </summary>
    private IEnumerator speedupBuildingDialogFlowControl(Tower target){
        float eta=cameraCtrl.moveTo(target.transform.position+Vector3.right);
        if(eta > 0){
            yield return new WaitForSeconds(eta);
        }
        int requiredSoulGem=slgHouseManager.getSpeedupBuildingCost(target);
        // DEFAULT here is the inherited DialogEntries constant, since this coroutine declares no
        // local one.
        int result = DEFAULT;
        if(requiredSoulGem>dbManager.tribeInfo.soulGem){
            yield return StartCoroutine(SystemDialog.yesNoDialog(
                string.Format(dbManager.localeString("dialogs","notEnoughSoulGem"),requiredSoulGem,dbManager.tribeInfo.soulGem),
                delegate(int x) {
                    result = x;
                }));
            if(result == SystemDialog.SystemDialogButtonID.YES){
                // windowManager.open goes to the store at once, unlike other flows that add an
                // entry and let endControlFlow open it.
                windowManager.open("storeDialogs", StoreDialogs.StoreDialogEntry.cashStore);
            }else{
                windowManager.clearStack();
            }
        }else{
            yield return StartCoroutine(SystemDialog.confirmSpendSoulgemDialog(
                dbManager.localeString("dialogs","confirmSpeedupBuilding"),
                requiredSoulGem,
                delegate(int x) {
                    result = x;
                }));
            if(result == SystemDialog.SystemDialogButtonID.YES){
                // The overlay is the child "SLGTower(Clone)" that SLGHouseManager creates.
                yield return StartCoroutine(slgHouseManager.speedUpBuilding(target.transform.Find("SLGTower(Clone)").GetComponent<SLGTower>()));
                yield return StartCoroutine(dbManager.shop.updateStoreEventWithUI(false, requiredSoulGem));
            }
            // The stack is cleared whether the speed-up was bought or declined.
            windowManager.clearStack();
        }
    }

    /// <summary>
    /// Tower editor flow. Each action that changes the tower or its villagers first writes the
    /// edited defence sequence back through dataWriteback. Upgrading replaces target with the Tower
    /// returned by upgradeHouse. When the loop ends, a final write-back runs unless one already
    /// failed, then the harvest UI and the friendly-point status field are restored.
    /// </summary>
    private IEnumerator towerEditDialogFlowControl(Tower target){
        flowControlInAction=true;
        const int DEFAULT=-1;
        int ok;
        float eta=cameraCtrl.moveTo(target.transform.position+Vector3.right);
        if(eta > 0){
            yield return new WaitForSeconds(eta);
        }
        startControlFlow();
        // The tower-specific triggers are reset after startControlFlow, so presses made during the
        // camera pan are dropped as well.
        upgrade.reset();
        moveTower.reset();
        moveTowerDone.reset();
        movePeople.reset();
        movePeopleDone.reset();
        movePeopleError.reset();
        changePeopleDisplayType.reset();
        towerPeopleRefillNotEnough.reset();
        towerToHealingShrine.reset();
        towerShowEquipment.reset();
        towerUnlockPeopleSlot.reset();
        towerEditDlg.open(windowManager.animationTrigger.isOn(), target);
        // Harvest indicators are hidden and the status bar shows honey for as long as the editor
        // is open; both are undone after the loop.
        slgHouseManager.hideHarvestUI();
        windowManager.statusBar.setField(DatabaseManager.ItemType.honey);
        // Set by any failed write-back, failed upgrade or villager-move error. It skips the final
        // write-back so a sequence already known to fail is not sent again.
        bool changeDefenseSequenceFailed=false;

        while (true) {
            if(upgrade.isOn()){
                // The filter moves to -6 behind the upgrade confirmation and the navigation bar is
                // hidden. Both return to -5 after the branch, except on the path that jumps to the
                // gathering camp.
                cameraCtrl.showFilter(-6f);
                houseNaviBar.hide();
                ok=DEFAULT;
                yield return StartCoroutine(upgradeComfirmDlg.open(target,delegate(int x){ ok=x;}));
                cameraCtrl.hideFilter();
                if(ok==SystemDialog.SystemDialogButtonID.YES){
                    // Wood and stone for the next level are scaled by the guild upgrade discount
                    // and rounded down. For example, 1005 wood with an effect of 0.1 gives
                    // floor(904.5) = 904.
                    int requiredWood=Mathf.FloorToInt(dbManager.houseSettings[target.type][target.level+1].requiredWood
                        * (1-GuildStaticSkillInfoObject.getGuildStaticSkillInfo(GuildSkillList.UpgradeHouseDiscount,dbManager,dbManager.guildSummary).effect));
                    int requiredStone=Mathf.FloorToInt(dbManager.houseSettings[target.type][target.level+1].requiredStone
                        * (1-GuildStaticSkillInfoObject.getGuildStaticSkillInfo(GuildSkillList.UpgradeHouseDiscount,dbManager,dbManager.guildSummary).effect));
                    if(
                        dbManager.tribeInfo.wood < requiredWood || 
                        dbManager.tribeInfo.stone < requiredStone
                    ){
                        yield return StartCoroutine(SystemDialog.yesNoDialog(
                            dbManager.localeString("dialogs","tower","repair","notEnough"),
                            delegate(int x){ ok=x;}
                        ));
                        // Short on wood or stone: YES queues the gathering camp and leaves through
                        // next; NO restores the filter and navigation bar and stays.
                        if(ok==SystemDialog.SystemDialogButtonID.YES){ //jump to gatheringCamp
                            windowManager.Add("houseDialogs", houseManager.gatheringCamp);
                            next.turnOn();
                            break;
                        }else{
                            cameraCtrl.showFilter(-5);
                            houseNaviBar.show();
                            continue;
                        }
                    }else{
                        // The defence sequence must be saved before the upgrade, because the
                        // upgrade replaces the Tower object the sequence belongs to.
                        changeDefenseSequenceError.reset();
                        yield return StartCoroutine(towerEditDlg.towerEditPage.dataWriteback());
                        if(changeDefenseSequenceError.isOn()){
                            changeDefenseSequenceFailed=true;
                            break;
                        }
                        Tower newHouse=null;
                        yield return StartCoroutine(slgHouseManager.upgradeHouse(
                            target.transform.Find("SLGTower(Clone)").GetComponent<SLGTower>(), 
                            delegate (Tower x) {
                                newHouse=x;
                            }
                        ));
                        // A null result from upgradeHouse is treated like a failed write-back and
                        // ends the flow. Otherwise target points at the new Tower for the rest of
                        // the flow.
                        if(newHouse==null){
                            changeDefenseSequenceFailed=true;
                            break;
                        }else{
                            target=newHouse;
                        }
                        // Camera input is locked while the upgrade animation plays on the new
                        // tower's SLGTower child, and the editor stays closed meanwhile.
                        cameraCtrl.mouseLock=true;

                        towerEditDlg.close();
                        yield return StartCoroutine(target.transform.Find("SLGTower(Clone)").GetComponent<SLGTower>().upgradeAnimation());
                        cameraCtrl.mouseLock=false;

                        // The window stack's top entry still refers to the old Tower, so it is
                        // popped and replaced with the new one before the editor reopens on it.
                        windowManager.popLastDialog();
                        windowManager.Add("houseDialogs", target);
                        towerEditDlg.open(true, target);

                        tribalManager.gainExp(DatabaseManager.EventType.upgradeHouse);
                    }
                }
                cameraCtrl.showFilter(-5);
                houseNaviBar.show();
            }else if(moveTower.isOn()){
                // Moving the tower needs the defence sequence saved first. During the move, the
                // full-screen collider is disabled so taps reach the move dialog instead of
                // turning exit on, and villagers and people-count bars are hidden.
                changeDefenseSequenceError.reset();
                yield return StartCoroutine(towerEditDlg.towerEditPage.dataWriteback());
                if(changeDefenseSequenceError.isOn()){
                    changeDefenseSequenceFailed=true;
                    break;
                }

                cameraCtrl.hideFilter();
                collider2D.enabled=false;
                towerEditDlg.close();
                houseNaviBar.hide();
                towerMoveDialog.open(target);
                slgHouseManager.hidePeopleNumberBar();
                slgPeopleManager.hidePeopleInTribe();
                // Blocks until moveTowerDone is turned on. The camera then pans back without
                // waiting for the pan, and the editor reopens without its opening animation.
                yield return StartCoroutine(moveTowerDone.wait());
                slgPeopleManager.showPeopleInTribe();
                slgHouseManager.showPeopleNumberBar();
                cameraCtrl.showFilter(-5);
                cameraCtrl.moveTo(target.transform.position+Vector3.right);
                collider2D.enabled=true;
                towerEditDlg.open(false,target);    //确定后回到该建筑塔防设阵型
	            houseNaviBar.setCurNaviSection(HouseNaviBar.NaviBuildingSectionID.Tower, target);
                houseNaviBar.show();
            }else if(movePeople.isOn()){
                // Moves one villager out of this tower. A villager is spawned at the tower door,
                // given a fade-in then a move-house AI, and the flow waits for movePeopleDone
                // while other villagers are hidden.
                changeDefenseSequenceError.reset();
                yield return StartCoroutine(towerEditDlg.towerEditPage.dataWriteback());
                if(changeDefenseSequenceError.isOn()){
                    changeDefenseSequenceFailed=true;
                    break;
                }

                float x=target.getDoorPosition().x;
                People people=towerEditDlg.towerEditPage.movePeople;
                Villager villager=slgPeopleManager.instantiateSLGPeople(people.id,x);
                SLGpeople slgPeople=villager.slgPeople;
                slgPeople.aiCtrl.setAI("AIfadein",-1);
                slgPeople.aiCtrl.addAI("AImoveHouse",-1);
                // Records the house that currently holds the villager, so the flow can open that
                // house's dialog after the move.
                moveHouseTarget=houseManager.getHouseByPeople(people.id);

                cameraCtrl.hideFilter();
                collider2D.enabled=false;
                towerEditDlg.close();
                houseNaviBar.hide(); 
                slgPeopleManager.hidePeopleInTribe();
                yield return StartCoroutine(movePeopleDone.wait());

                // On movePeopleError a sync notice is shown and the flow ends as failed. Villagers
                // hidden for the walk are not shown again on this path.
                if(movePeopleError.isOn()){
                    yield return StartCoroutine(SystemDialog.confirmDialog(
                        dbManager.localeString("dialogs","tower","sync"),""
                    ));
                    changeDefenseSequenceFailed=true;
                    break;
                }else{
                    towerEditDlg.towerEditPage.updateDefenseSequence();
                    slgPeopleManager.showPeopleInTribe();

                    // The destination house's dialog is inserted into the window stack and back is
                    // turned on, so endControlFlow pops the current entry and opens what is left
                    // last.
                    windowManager.insert("houseDialogs", moveHouseTarget);
                    back.turnOn();
                    break;
                }
            }else if(kickOut.isOn()){
                // Kicking a villager out also saves the defence sequence first. The villager is
                // removed only if movePeople with a null destination reports success, and only
                // then are the page, the info and the toast updated.
                changeDefenseSequenceError.reset();
                yield return StartCoroutine(towerEditDlg.towerEditPage.dataWriteback());
                if(changeDefenseSequenceError.isOn()){
                    changeDefenseSequenceFailed=true;
                    break;
                }

                ok=0;
                yield return StartCoroutine(SystemDialog.yesNoDialog(
                    string.Format(dbManager.localeString("dialogs","AI","comfirmBanish"),towerEditDlg.towerEditPage.kickoutPeople.nickname),
                    delegate(int x){ ok=x;}
                ));
                if(ok==SystemDialog.SystemDialogButtonID.YES){
                    if(slgHouseManager.movePeople(towerEditDlg.towerEditPage.kickoutPeople,null,false)){
                        windowManager.naviBars.toastNaviBar.addPeopleLeaveMessage(towerEditDlg.towerEditPage.kickoutPeople);

                        towerEditDlg.towerEditPage.updateDefenseSequence();
                        towerEditDlg.updateInfo();

                        yield return StartCoroutine(SystemDialog.confirmDialog(
                            dbManager.localeString("dialogs","AI","banishSuccess"),""
                        ));
                    }
                }
            }else if(changePeopleDisplayType.isOn()){
                // The display-type switch is a page animation; the flow waits for it before
                // polling again.
                yield return StartCoroutine(towerEditDlg.towerEditPage.changePeopleDisplayType());
            }else if(towerPeopleRefillNotEnough.isOn()){
                // Out of honey to refill the tower's people: YES queues the apiary and leaves
                // through next.
                ok=0;
                yield return StartCoroutine(SystemDialog.yesNoDialog(dbManager.localeString("dialogs","honeyCan","notEnough"),
                    delegate(int x){ ok=x;}
                ));
                if(ok==SystemDialog.SystemDialogButtonID.YES){
                    windowManager.Add("houseDialogs", houseManager.apiary);
                    next.turnOn();
                    break;
                }
            }else if(towerToHealingShrine.isOn()){
                windowManager.Add("houseDialogs", houseManager.healingShrine);
                next.turnOn();
                break;
            }else if(towerShowEquipment.isOn()){
                // The villager status flow returns through its callback whether the player asked
                // for the people list. If so, that menu is queued; otherwise the editor's info is
                // refreshed after the status dialog closes.
                People people = towerEditDlg.equipSelectPeople;
                cameraCtrl.showFilter(-8);
                bool toPeopleList=false;
                yield return StartCoroutine(windowManager.menuDialogs.villagerStatusDialogFlowControl(people,true, delegate(bool x){ toPeopleList=x;}));
                cameraCtrl.showFilter(-5);
                if(toPeopleList){
                    windowManager.Add("menuDialogs",MenuDialogs.MenuDialogEntry.people);
                    next.turnOn();
                    break;
                }else{
                    towerEditDlg.updateInfo();
                }
            }else if(towerUnlockPeopleSlot.isOn()){
                // Unlocking a living slot applies only to displays in the CostUnlock or
                // DirectUnlock state. A positive soulgem price is paid in soulgems; otherwise the
                // slot costs wood and stone.
                PeopleInfoDisplay display=towerEditDlg.unlockSelectDisplay.infoDisplay;
                if(display.getDataType()==PeopleInfoDisplay.DataType.CostUnlock || display.getDataType()==PeopleInfoDisplay.DataType.DirectUnlock){
                    ok=DEFAULT;
                    int soulgemCost=display.getUnlockInfo().needSoulgem;
                    if(soulgemCost>0){
                        if(dbManager.tribeInfo.soulGem >= soulgemCost){
                            yield return StartCoroutine(SystemDialog.confirmSpendSoulgemDialog(
                                dbManager.localeString("dialogs","peopleInfo","soulgemUnlock"),
                                soulgemCost,
                                delegate(int x){ ok=x;}
                            ));
                            if(ok==SystemDialog.SystemDialogButtonID.YES){
                                // addHouseLiveArea is started but not awaited. The local soulgem
                                // balance and livingAreaSize are changed in the same frame, and
                                // the scroll adder is refreshed to show the new slot.
                                StartCoroutine(dbManager.addHouseLiveArea(target.id));
                                SFXspeaker.play(gameObject,"build_start",0.5f);
                                dbManager.tribeInfo.soulGem-=soulgemCost;
                                target.dynamicData.livingAreaSize++;
                                towerEditDlg.towerEditPage.peopleInTowerScrollAdder.updateInfo();
                            }
                        }else{
                            string message = string.Format(dbManager.localeString("dialogs","notEnoughSoulGem"),soulgemCost,dbManager.tribeInfo.soulGem);
                            yield return StartCoroutine(SystemDialog.yesNoDialog(
                                message,
                                delegate(int x){ ok=x;}
                            ));
                            if(ok==SystemDialog.SystemDialogButtonID.YES){
                                windowManager.Add("storeDialogs",StoreDialogs.StoreDialogEntry.cashStore);
                                next.turnOn();
                                break;
                            }
                        }
                    }else if(
                        dbManager.tribeInfo.wood>=display.getUnlockInfo().needWood &&
                        dbManager.tribeInfo.stone>=display.getUnlockInfo().needStone
                    ){
                        // The wood and stone path needs no confirmation. The cost is taken at
                        // once, and the floating consume animation is placed just right of the
                        // unlocked display.
                        StartCoroutine(dbManager.addHouseLiveArea(target.id));
                        SFXspeaker.play(gameObject,"build_start",0.5f);
                        dbManager.tribeInfo.wood-=display.getUnlockInfo().needWood;
                        dbManager.tribeInfo.stone-=display.getUnlockInfo().needStone;
                        target.dynamicData.livingAreaSize++;
                        towerEditDlg.towerEditPage.peopleInTowerScrollAdder.updateInfo();
                        playWoodAndStoneConsumeAnime(display.getUnlockInfo().needWood,display.getUnlockInfo().needStone,display.transform.position+new Vector3(0.5f,0,-1));
                    }else{
                        // Neither soulgems were asked for nor enough wood and stone were held: YES
                        // queues the gathering camp.
                        yield return StartCoroutine(SystemDialog.yesNoDialog(
                            dbManager.localeString("dialogs","peopleInfo","resNotEnough"),
                            delegate(int x){ ok=x;}
                        ));
                        if(ok==SystemDialog.SystemDialogButtonID.YES){
                            windowManager.Add("houseDialogs", houseManager.gatheringCamp);
                            next.turnOn();
                            break;
                        }
                    }
                }
            }else if(equipSoul.isOn()){
                // Soul equipping is opened for this tower through the dino dialogs, passing the
                // Tower itself as the target.
                windowManager.Add("dinoDialogs", DinoDialogs.DinoDialogEntry.soulEquip, target);
                next.turnOn();
                break;
            }else if(illustrate.isOn()){
                cameraCtrl.showFilter(-6f);
                houseNaviBar.hide();
                yield return StartCoroutine(gameIllustrationDialog.open("house"));
                houseNaviBar.show();
                cameraCtrl.showFilter(-5f);
            }else if(back.isOn()){
                back.turnOn();
                break;
            }else if(exit.isOn()){
                break;
            }
            yield return null;
        }

        // The last write-back saves any edits made since the last action. If it reports an error
        // the window stack is cleared, so endControlFlow has no queued entry to open.
        if(!changeDefenseSequenceFailed){
            changeDefenseSequenceError.reset();
            yield return StartCoroutine(towerEditDlg.towerEditPage.dataWriteback());
            if(changeDefenseSequenceError.isOn()){
                windowManager.clearStack();
            }
        }
        windowManager.statusBar.setField(DatabaseManager.ItemType.friendlyPoint);
        slgHouseManager.showHarvestUI();
        towerEditDlg.close();
        endControlFlow();
    }

    /// <summary>
    /// Shows two floating numbers, wood then stone, each with its resource icon. They fade over two
    /// seconds starting at the given position. The costs are shown negated.
    /// </summary>
    public void playWoodAndStoneConsumeAnime(int woodCost,int stoneCost,Vector3 position){
        float duration=2;
        // Pass 0 is wood at the given position and pass 1 is stone 0.4 units lower.
        for(int i=0;i<2;i++){
            Vector3 pos=position+new Vector3(0,-0.4f*i,0);
            Transform resourceLess=GameObject.Instantiate(Resources.Load<Transform>("UI/PVPItem/FloatText/NumberReduceAnimation"),pos,Quaternion.identity) as Transform;
            ImageFloatText imageText=resourceLess.GetComponent<ImageFloatText>();
            imageText.anchor=ImageText.AnchorType.Left;
            PVPFloatTextController textController=resourceLess.GetComponent<PVPFloatTextController>();
            textController.init(i==0?-woodCost:-stoneCost,true,false,duration);
            GameObject icon=new GameObject("Icon");
            SpriteRenderer iconRenderer=icon.AddComponent<SpriteRenderer>();
            iconRenderer.sprite=Resources.Load<Sprite>("UI/SLG/Textures/"+(i==0?"icon_resource_wood":"icon_resource_mine"));
            icon.transform.SetParent(resourceLess);
            icon.transform.localPosition=new Vector3(-0.3f,0,0);
            // The tween runs a value from 1 to 0 over the two seconds with an ease-in rate of 5.
            // Each step sets the text alpha and copies the text colour onto the icon, so the icon
            // fades with its number.
            CocosAction.RunAction(resourceLess.gameObject,
                CCEaseIn.Create(
                    CCActionTween.Create(duration,delegate(double value) {
                        textController.alpha=(float)value;
                        iconRenderer.color=imageText.color;
                    },1,0),
                    5f
                )
            );
        }
    }

    /// <summary>
    /// Repair flow for a damaged tower. It goes through startControlFlow to mark the flow and reset
    /// the triggers, then removes the filter, the exit collider and the navigation bar so the
    /// world-space repair UI can be used. It waits for repairTowerDone, restores everything, and
    /// leaves for the gathering camp if towerMoveToGatheringCamp is on.
    /// </summary>
    private IEnumerator towerRepairFlowControl(Tower target){
        flowControlInAction=true;
        float eta=cameraCtrl.moveTo(target.transform.position+Vector3.right);
        if(eta > 0){
            yield return new WaitForSeconds(eta);
        }
        startControlFlow();
        // The full-screen collider is disabled so taps on the repair UI and damaged towers do not
        // turn exit on.
        cameraCtrl.hideFilter();
        collider2D.enabled=false;
        houseNaviBar.hide();

        repairTowerDone.reset();
        slgHouseManager.hideHarvestUI();
        slgHouseManager.hidePeopleNumberBar();
        slgHouseManager.showDamagedInfoUI();
        slgPeopleManager.hidePeopleInTribe();
        windowManager.statusBar.setField(DatabaseManager.ItemType.soulGem,DatabaseManager.ItemType.wood,DatabaseManager.ItemType.stone);
        // The expansion sign's collider is turned off for the repair and back on afterwards. A
        // null sign is skipped both times.
        if(houseManager.expandSign!=null){
            houseManager.expandSign.GetComponent<BoxCollider2D>().enabled=false;
        }
        towerRepairDialog.open();
        SFXspeaker.play(gameObject,"SE_Fuse",0.5f);
        yield return StartCoroutine(repairTowerDone.wait());

        slgPeopleManager.showPeopleInTribe();
        slgHouseManager.showPeopleNumberBar();
        slgHouseManager.showHarvestUI();
        slgHouseManager.hideDamagedInfoUI();
        cameraCtrl.showFilter(-5);
        collider2D.enabled=true;
        houseNaviBar.show();
        windowManager.statusBar.setField(DatabaseManager.ItemType.friendlyPoint);
        if(houseManager.expandSign!=null){
            houseManager.expandSign.GetComponent<BoxCollider2D>().enabled=true;
        }
        if(towerMoveToGatheringCamp.isOn()){
            windowManager.Add("houseDialogs",houseManager.gatheringCamp);
            next.turnOn();
        }
        endControlFlow();
    }

    
    /// <summary>
    /// Compares a newcomer villager through a comparison dialog anchored beside it. Staying on the
    /// screen, it refills stamina, recalls an equipped dino, banishes or shows details. Unlike the
    /// other flows it calls endControlFlow inside its exit branch.
    /// </summary>
    private IEnumerator villagerCompareFlowControl(Villager newComer){
        flowControlInAction=true;
        const int DEFAULT=-1;
        int ok;
        refillStamina.reset();
        recall.reset();
        banish.reset();
        showDetail.reset();

        // The camera targets a point left of the villager by the dialog's anchor offset, at height
        // 2, so the dialog and the villager both fit on screen.
        float eta=cameraCtrl.moveTo(new Vector2(newComer.transform.position.x - villagerComparisonDialog.anchorOffset, 2f));
        if(eta > 0){
            yield return new WaitForSeconds(eta);
        }
        startControlFlow();
        windowManager.statusBar.setField(DatabaseManager.ItemType.honey);
        houseNaviBar.hide();
        // The villager's z is moved to the bubble anchor's depth while the dialog is open, and its
        // original position is restored on exit.
        Vector3 villagerOrigPosition = newComer.transform.position;
        newComer.transform.position = new Vector3(newComer.transform.position.x, newComer.transform.position.y, villagerComparisonDialog.villagerStatusBubbleAnchor.position.z);
        villagerComparisonDialog.open(windowManager.animationTrigger.isOn(),newComer);

        while(true){
            // A full refill costs peopleFullStaminaHoneyCost honey. The villager and the local
            // honey are updated at once, and peopleFillStamina is started without waiting for it.
            if(refillStamina.isOn()){ //for fill stamina.
                if(dbManager.tribeInfo.honey < dbManager.peopleFullStaminaHoneyCost){
                    yield return StartCoroutine(SystemDialog.confirmDialog(
                        dbManager.localeString("dialogs","honeyCan","notEnoughDontAsk"),""
                    ));
                    continue;
                }else{
                    People people=villagerComparisonDialog.activatedPeople;
                    people.refillStamina();
                    dbManager.tribeInfo.honey-=dbManager.peopleFullStaminaHoneyCost;
                    StartCoroutine(dbManager.peopleFillStamina(new List<int>(){people.id}));
                }
            }else if(recall.isOn()){
                // The confirmation text depends on where the dino goes back to. A positive
                // dinoZooID means a zoo, anything else the backpack.
                People people = villagerComparisonDialog.activatedPeople;
                DinoDynamicInfoObject dino = people.getDino();
                string dinoName = dbManager.localeString("dinos",dino.staticDataID,"name");
                string elementDes = dbManager.localeString("dialogs","element",dino.element.ToString());
                ok=DEFAULT;
                if(dino.dinoZooID>0){
                    yield return StartCoroutine(SystemDialog.yesNoDialog(
                        string.Format(dbManager.localeString("dialogs","barrack","recallFromZoo"), dino.level, elementDes, dinoName),
                        delegate(int x){
                            ok=x;
                        }
                    ));
                }else{
                    yield return StartCoroutine(SystemDialog.yesNoDialog(
                        string.Format(dbManager.localeString("dialogs","barrack","recallFromBackpack"), dino.level, elementDes, dinoName),
                        delegate(int x){
                            ok=x;
                        }
                    ));
                }
                if(ok==SystemDialog.SystemDialogButtonID.YES){
                    // The villager's entry in the dino's equipPeopleIds is replaced by -1 rather
                    // than removed, keeping the list length. The whole list is then sent with
                    // changeEquipPeopleIds.
                    int index=dino.equipPeopleIds.FindIndex(delegate(int x){ return x==people.id;});
                    people.updateDino(null);
                    dino.equipPeopleIds[index]=-1;
                    StartCoroutine(dbManager.changeEquipPeopleIds(dino.id,dino.equipPeopleIds));
                    villagerComparisonDialog.updateInfo();
                }
            }else if(banish.isOn()){
                ok=DEFAULT;
                People people=villagerComparisonDialog.activatedPeople;
                yield return StartCoroutine(SystemDialog.yesNoDialog(
                    string.Format(dbManager.localeString("dialogs","AI","comfirmBanish"),people.nickname),
                    delegate(int x){ ok=x;}
                ));
                if(ok==SystemDialog.SystemDialogButtonID.YES){
                    // Banishing moves the villager to no house; the toast, the refresh and the
                    // success notice follow only when movePeople reports success.
                    if(slgHouseManager.movePeople(people,null,false)){
                        windowManager.naviBars.toastNaviBar.addPeopleLeaveMessage(people);

                        villagerComparisonDialog.updateInfo();
                        yield return StartCoroutine(SystemDialog.confirmDialog(
                            dbManager.localeString("dialogs","AI","banishSuccess"),""
                        ));
                    }
                }
            }
            else if(showDetail.isOn()){
                // The villager status dialog sits above a -8 filter, which returns to -6 for the
                // comparison view afterwards.
                cameraCtrl.showFilter(-8);
                yield return StartCoroutine(windowManager.menuDialogs.villagerStatusDialogFlowControl(villagerComparisonDialog.activatedPeople));
                cameraCtrl.showFilter(-6);
                villagerComparisonDialog.updateInfo();
            }
            else if(exit.isOn()){
                // The dialog closes, the villager's depth is restored and the status bar goes back
                // to friendly points before the shared teardown.
                villagerComparisonDialog.close();
                newComer.transform.position = villagerOrigPosition;
                windowManager.statusBar.setField(DatabaseManager.ItemType.friendlyPoint);
                endControlFlow();
                break;
            }
            yield return null;
        }

    }

    /// <summary>
    /// Lets the player pick a building for an empty space. availableType 0 means the chosen
    /// building can be started; any other value offers the gathering camp. The status bar is hidden
    /// while the chooser is open.
    /// </summary>
    private IEnumerator chooseBuildingDialogFlowControl(Tower target){
        flowControlInAction=true;
        buy.reset();
        float eta=cameraCtrl.moveTo(target.transform.position+Vector3.right);
        if(eta>0){
            yield return new WaitForSeconds(eta);
        }
        startControlFlow();
        windowManager.statusBar.hide();
        chooseBuildingDlg.open(windowManager.animationTrigger.isOn());
        int ok;
        while(true){
            if(buy.isOn()){
                if(chooseBuildingDlg.availableType==0){
                    // startBuilding runs on the space's SLGTower child and returns the Tower that
                    // replaces the space.
                    Tower newHouse=slgHouseManager.startBuilding(target.transform.Find("SLGTower(Clone)").GetComponent<SLGTower>(),chooseBuildingDlg.result);
                    target=newHouse;
                    break;
                }else{
                    const int DEFAULT=-1;
                    ok=DEFAULT;
                    yield return StartCoroutine(SystemDialog.yesNoDialog(
                        dbManager.localeString("dialogs","tower","repair","notEnough"),
                        delegate(int x){ ok=x;}
                    ));
                    if(ok==SystemDialog.SystemDialogButtonID.YES){
                        windowManager.Add("houseDialogs", houseManager.gatheringCamp);
                        next.turnOn();
                        break;
                    }
                }
            }else if(back.isOn()){
                back.turnOn();
                break;
            }else if(exit.isOn()){
                break;
            }
            yield return null;
        }
        chooseBuildingDlg.close();
        windowManager.statusBar.show();
        endControlFlow();
    }

    /// <summary>
    /// Zoo editor flow. Most actions hand off to a dino, store, friend or explore dialog by adding
    /// a window entry and turning next on. Locking, the level warning, salvage, illustration and
    /// the clover or food guidance stay in or end this flow directly.
    /// </summary>
    private IEnumerator zooEditDialogFlowControl(Zoo target){
        flowControlInAction=true;
        const int DEFAULT=-1;
        int ok;
        {
            skin.reset();
            equipSoul.reset();
            zoomIn.reset();
            lockDino.reset();
            leveling.reset();
            growing.reset();
            evolute.reset();
            salvage.reset();
            warriorEdit.reset();
            runeEdit.reset();
            itemEdit.reset();
            gotoShop.reset();
            explore.reset();
            guidingClover.reset();
            guidingResource.reset();
            goToFriend.reset();
        }
        float eta=cameraCtrl.moveTo(target.transform.position);
        if(eta > 0){
            yield return new WaitForSeconds(eta);
        }
	    startControlFlow();
        zooEditDlg.open(windowManager.animationTrigger.isOn(), target);

	    // The status bar shows soulgems, clover and the food type the feed panel needs.
	    windowManager.statusBar.setField(DatabaseManager.ItemType.soulGem,DatabaseManager.ItemType.clover,zooEditDlg.feedPanel.getFoodType());

        while(true){
            if(skin.isOn()){
                windowManager.Add("dinoDialogs", DinoDialogs.DinoDialogEntry.skinEquip,target);
                next.turnOn();
                break;
            }else if(equipSoul.isOn()){
                windowManager.Add("dinoDialogs", DinoDialogs.DinoDialogEntry.soulEquip, target.dino.dynamicData);
                next.turnOn();
                break;
            }else if(explore.isOn()){
                // Adding the zoo with FSMStateID.Processing gives open() a second parameter, so an
                // idling zoo reopens in exploreDialogFlowControl.
                windowManager.Add("houseDialogs", target, FSMStateID.Processing);
                next.turnOn();
                // Tells this flow's exit not to reset the status bar, since the explore flow shows
                // the same fields.
                sameStatusBar.turnOn();
                break;
            }else if(zoomIn.isOn()){
		        // The promote dialog gets the dino's static id and true.
		        windowManager.Add("dinoDialogs", DinoDialogs.DinoDialogEntry.promote, zooEditDlg.dino.staticDataID, true);
		        next.turnOn();
		        break;
            }else if(lockDino.isOn()){
                // Toggles the lock locally and starts lockDino with the new value without waiting
                // for it, then refreshes the dialog.
                if(zooEditDlg.dino.isLock){
                    zooEditDlg.dino.isLock=false;
                    StartCoroutine(dbManager.lockDino(zooEditDlg.dino.id,false));
                } else {
                    zooEditDlg.dino.isLock=true;
                    StartCoroutine(dbManager.lockDino(zooEditDlg.dino.id,true));
                }
                zooEditDlg.updateInfo();
            }else{
                if(leveling.isOn()){
                    // Leveling is refused with a warning only when the dino's level is locked and
                    // it cannot gain soul experience either.
                    if(target.dino.dynamicData.isLevelLocked() && !Dino.isSoulExpCouldObtain(target.dino.dynamicData)){
                        yield return StartCoroutine(SystemDialog.confirmDialog(
                            dbManager.localeString("dialogs","leveling","unnecessaryWarning"),
                            ""
                        ));
                        continue;
                    }else{
                        windowManager.Add("dinoDialogs", DinoDialogs.DinoDialogEntry.leveling,target.dino.dynamicData,new int[]{});
                        next.turnOn();
                        break;
                    }
                }  
                else if(growing.isOn()){
                    windowManager.Add("dinoDialogs", DinoDialogs.DinoDialogEntry.growing,target);
                    next.turnOn();
                    break;
                }
                else if(evolute.isOn()){
                    windowManager.Add("dinoDialogs", DinoDialogs.DinoDialogEntry.evolute,target);
                    next.turnOn();
                    break;
                }else if(salvage.isOn()){
                    ok=DEFAULT;
                    yield return StartCoroutine(SystemDialog.yesNoDialog(
                        dbManager.localeString("dialogs","zoo","confirmSalvage"),new System.Action<int>(delegate(int r){ok=r;})
                    ));
                    if(ok==SystemDialog.SystemDialogButtonID.YES){
                        // Salvage moves the dino out of the zoo and ends without next or back, so
                        // endControlFlow clears the window stack.
                        target.moveOutDino();
                        break;
                    }
                }else if(warriorEdit.isOn()){
                    windowManager.Add("dinoDialogs", DinoDialogs.DinoDialogEntry.warriorEdit,target.dino.dynamicData);
                    next.turnOn();
                    break;
                }else if(runeEdit.isOn()){
                    windowManager.Add("dinoDialogs", DinoDialogs.DinoDialogEntry.runeEdit,target.dino.dynamicData);
                    next.turnOn();
                    break;
                }else if(itemEdit.isOn()){
                    windowManager.Add("dinoDialogs", DinoDialogs.DinoDialogEntry.itemEdit,target.dino.dynamicData);
                    next.turnOn();
                    break;
                }else if(gotoShop.isOn()){
                    windowManager.Add("storeDialogs",StoreDialogs.StoreDialogEntry.cashStore);
                    next.turnOn();
                    break;
                }else if(illustrate.isOn()){
                    cameraCtrl.showFilter(-6);
                    houseNaviBar.hide();
                    yield return StartCoroutine(gameIllustrationDialog.open("zoo"));
                    houseNaviBar.show();
                    cameraCtrl.showFilter(-5);
                }else if(guidingClover.isOn()){
                    ok=DEFAULT;
                    yield return StartCoroutine(SystemDialog.yesNoDialog(
                        dbManager.localeString("dialogs","feedPanel","notEnoughClover"),
                        delegate(int x){ ok=x;}
                    ));
                    if(ok==SystemDialog.SystemDialogButtonID.YES){
                        houseNaviBar.setCurNaviSection(HouseNaviBar.NaviBuildingSectionID.Postoffice, houseManager.postoffice);
                        // Short on clover: the mailbox flow is started directly on the post office
                        // instead of through the window stack. This flow then closes and runs its
                        // teardown while the mailbox flow is already running.
                        StartCoroutine(mailboxDialogFlowControl(houseManager.postoffice));
                        break;
                    }
                }else if(guidingResource.isOn()){
                    ok=DEFAULT;
                    string foodName=dbManager.localeString("dialogs",zooEditDlg.feedPanel.getFoodType().ToString());
                    // The house named in the hint is the profession that produces the feed panel's
                    // food type.
                    string houseName=dbManager.localeString("profession",dbManager.getProfesstionByFoodType(zooEditDlg.feedPanel.getFoodType()).ToString(),"name");
                    yield return StartCoroutine(SystemDialog.yesNoDialog(
                        string.Format(dbManager.localeString("dialogs","feedPanel","notEnoughResource"),foodName, houseName, foodName),
                        delegate(int x){ ok=x;}
                    ));
                    if(ok==SystemDialog.SystemDialogButtonID.YES){
                        houseNaviBar.setCurNaviSection(HouseNaviBar.NaviBuildingSectionID.Farmhouse, houseManager.farmhouse);
                        StartCoroutine(produceHouseDialogFlowControl(houseManager.farmhouse));
                        break;
                    }
                }else if(goToFriend.isOn()){
                    ok=DEFAULT;
                    yield return StartCoroutine(SystemDialog.yesNoDialog(
                        dbManager.localeString("dialogs","feedPanel","notEnoughFriends"),
                        delegate(int x){ok=x;}
                    ));
                    if(ok==SystemDialog.SystemDialogButtonID.YES){
                        windowManager.Add("menuDialogs",MenuDialogs.MenuDialogEntry.friend,FriendDialog.FriendPages.recommand);
                        next.turnOn();
                        break;
                    }
                }else if(back.isOn()){
                    back.turnOn();
                    break;
                }else if(exit.isOn()){
                    break;
                }
            }
            yield return null;
        }

        // The zoo dialog's close is awaited before teardown.
        yield return StartCoroutine(zooEditDlg.close());
        if(!sameStatusBar.isOn()){
            windowManager.statusBar.setField(DatabaseManager.ItemType.friendlyPoint);
        }
        endControlFlow();
    }

    /// <summary>
    /// Asks for a dino to place in an empty zoo. It opens the dino list in single-select mode,
    /// filtered to dinos not in a zoo, not discovering, not equipped and not in HOC, and clears the
    /// window stack. It waits until the list reports a result. On YES it moves the first selected
    /// dino in and reopens this zoo, whose dino makes open() choose the zoo editor.
    /// </summary>
    private IEnumerator placeDinoFlowControl(Zoo target){
        float eta=cameraCtrl.moveTo(target.transform.position);
        if(eta > 0){
            yield return new WaitForSeconds(eta);
        }
        windowManager.open("dinoDialogs",DinoDialogs.DinoDialogEntry.dinoList, DinoListDialog.DinoListDialogAction.select1, new DinoFilter(new DinoFilterType[]{
            DinoFilterType.notInZoo, DinoFilterType.undiscoverying, DinoFilterType.unequipped,DinoFilterType.notInHOC}
            ),dbManager.localeString("dialogs","zoo","selectDinoToZoo"),new int[]{
        });
        windowManager.clearStack();

        DinoListDialog dinoListDialog=windowManager.dinoDialogs.dinoListDialog;
        while(true){
            // Polls once per frame until the list dialog's result differs from
            // DialogEntries.DEFAULT.
            if(dinoListDialog.result!=DialogEntries.DEFAULT){
                break;
            }
            yield return null;
        }
        if(dinoListDialog.result==SystemDialog.SystemDialogButtonID.YES){
            yield return StartCoroutine(target.moveInDino(dinoListDialog.selectedDino[0]));
            windowManager.Add("houseDialogs",target);
            windowManager.openLastDialog();
        }
    }

    /// <summary>
    /// Evo workshop flow covering three pages. The item page starts production, buys a speed-up or
    /// harvests evo items. The rune page upgrades runes. The manufacture page crafts battle items.
    /// Each path updates the backpack and mission progress locally after its DatabaseManager
    /// request.
    /// </summary>
    private IEnumerator evoWorkshopDialogFlowControl(EvoWorkshopDialog.WorkshopPages defaultPage){
        flowControlInAction=true;
        const int DEFAULT=-1;
        upgrade.reset();
        produceEvoItem.reset();
        upgradeRune.reset();
        // The pan targets houseManager.evoWorkshop, one unit to its right, since the flow is not
        // given the building.
        float eta=cameraCtrl.moveTo(houseManager.evoWorkshop.transform.position+Vector3.right*1);
        if(eta > 0){
            yield return new WaitForSeconds(eta);
        }
        startControlFlow();
        evoWorkshopDlg.open(windowManager.animationTrigger.isOn(),defaultPage);

        while(true){
            if(produceEvoItem.isOn()){
                //產生進化牌.
                TribalInfoObject tribeInfo=dbManager.tribeInfo;
                int activatedEvoItemType=evoWorkshopDlg.evoItemProductPage.activatedEvoItemType;
                EvoItemProductionInfo productionInfo=tribeInfo.evoItemProductionInfos[activatedEvoItemType];
                EvoItemStaticInfoObject staticInfoObject=dbManager.evoItemSettings[activatedEvoItemType];
                int goToStore=DEFAULT;
                int cost;
                int ok=DEFAULT;
                switch(evoWorkshopDlg.evoItemProductPage.activatedEvoItemStatus){
                    // Status 0 means the item can be started. The price may be in coins or
                    // soulgems; coin prices also get a soulgem equivalent for when coins run
                    // short.
                    case 0://進化單元待產商品
                        cost=staticInfoObject.cost;
                        // Only item ids 11 to 15 get the guild evo-item discount, rounded down.
                        // For example, a cost of 1000 with an effect of 0.2 becomes 800.
                        if (11 <= staticInfoObject.id && staticInfoObject.id <= 15)
                        {
                            cost = Mathf.FloorToInt(cost * (1 - GuildStaticSkillInfoObject.getGuildStaticSkillInfo(GuildSkillList.EvoItemDiscount, dbManager, dbManager.guildSummary).effect));
                        }
                        int soulgemCost=staticInfoObject.resourceType==(int)DatabaseManager.PayType.Coin?dbManager.getSoulgemCost(cost):cost;
                        int resourceType=staticInfoObject.resourceType;
                        ok=DEFAULT;
                        if(resourceType==(int)DatabaseManager.PayType.Coin){
                            // A coin price can be paid if either coins or the soulgem equivalent
                            // are enough. Enough coins means no prompt at all. Short coins ask to
                            // pay soulgemCost instead. Neither opens the store prompt through
                            // goToStore.
                            if(tribeInfo.coin>=cost || tribeInfo.soulGem>=soulgemCost){
                                if(tribeInfo.coin<cost){
                                    yield return StartCoroutine(SystemDialog.confirmSpendSoulgemDialog(
                                        dbManager.localeString("dialogs","confirmProductEvoItemWithSoulgem"),
                                        soulgemCost,
                                        delegate(int x){ ok=x;}
                                    ));
                                    if(ok==SystemDialog.SystemDialogButtonID.YES){
                                        cost=soulgemCost;
                                        resourceType=(int)DatabaseManager.PayType.Soulgem;
                                    }
                                }else{
                                    ok=SystemDialog.SystemDialogButtonID.YES;
                                }
                            }else{
                                yield return StartCoroutine(SystemDialog.yesNoDialog(
                                    string.Format(dbManager.localeString("dialogs","notEnoughCoinNorSoulgem"),soulgemCost,dbManager.tribeInfo.soulGem),
                                    delegate(int x){ goToStore=x;}
                                ));
                            }
                        }else if(tribeInfo.soulGem<cost){
                            yield return StartCoroutine(SystemDialog.yesNoDialog(
                                string.Format(dbManager.localeString("dialogs","notEnoughSoulGem"),cost,tribeInfo.soulGem),
                                delegate(int x){goToStore=x;}
                                ));
                        }else{
                            yield return StartCoroutine(SystemDialog.yesNoDialog(
                                string.Format(dbManager.localeString("dialogs","confirmProductEvoItem"),cost,dbManager.localeString("items",((DatabaseManager.ItemType)activatedEvoItemType).ToString(),"name")),
                                delegate(int x){ ok=x;}
                            ));
                        }
                        //開始進化神器.
                        if(ok==SystemDialog.SystemDialogButtonID.YES){
                            // The resource type sent is the final one. Soulgem payments also
                            // subtract soulgemCost, which equals cost for soulgem-priced items,
                            // and update the store event. Production is then marked as started at
                            // DatabaseManager.now.
                            SystemDialog.showConnectingSplash(0.1f);
                            yield return StartCoroutine(dbManager.produceEvoItem(activatedEvoItemType,resourceType));
                            SystemDialog.hideConnectingSplash();
                            if(resourceType==(int)DatabaseManager.PayType.Coin){
                                dbManager.tribeInfo.coin-=cost;
                            }else{
                                dbManager.tribeInfo.soulGem-=soulgemCost;
                                yield return StartCoroutine(dbManager.shop.updateStoreEventWithUI(false, soulgemCost));
                            }
                            tribeInfo.evoItemProductionInfos[activatedEvoItemType].isInProduction=true;
                            tribeInfo.evoItemProductionInfos[activatedEvoItemType].startProductionTime=DatabaseManager.now;
                        }
                        break;
                    // Status 1 means production is running. The remaining milliseconds are start
                    // time plus productTime minus now, turned into TimeSpan ticks with 10,000 per
                    // millisecond. For example, 90,000 ms left gives a 90-second span, which
                    // speedUpSoulGemRate prices.
                    case 1://进化单元等待收集
                        productionInfo=tribeInfo.evoItemProductionInfos[activatedEvoItemType];
                        System.TimeSpan leftTime=new System.TimeSpan((productionInfo.startProductionTime+staticInfoObject.productTime-DatabaseManager.now)*System.TimeSpan.TicksPerMillisecond);
                        cost=DatabaseManager.speedUpSoulGemRate(leftTime);
                        if(tribeInfo.soulGem<cost){
                            yield return StartCoroutine(SystemDialog.yesNoDialog(
                                string.Format(dbManager.localeString("dialogs","notEnoughSoulGem"),cost,tribeInfo.soulGem),
                                delegate(int x){ goToStore=x;}
                            ));
                        }else{
                            int r=-1;
                            yield return StartCoroutine(SystemDialog.confirmSpendSoulgemDialog(
                                dbManager.localeString("dialogs","confirmSpeedupProduction"),
                                cost,
                                delegate(int x){r=x;}
                            ));
                            if(r==SystemDialog.SystemDialogButtonID.YES){
                                SystemDialog.showConnectingSplash(0.1f);
                                yield return StartCoroutine(dbManager.speedUpHarvestEvoItem(activatedEvoItemType,cost));
                                dbManager.missionCenter.updateMissionProgress(MissionCenter.MissionGroup.newbieCraftEvoItem, 1);
                                SystemDialog.hideConnectingSplash();
                                tribeInfo.evoItemProductionInfos[activatedEvoItemType].isInProduction=false;
                                // The finished amount is added to the matching backpack entry, or
                                // a new entry is created for it.
                                ItemInfoObject backpackItem=tribeInfo.backpack.Find(delegate(ItemInfoObject x) { return x.type==activatedEvoItemType;});
                                if(backpackItem !=null){
                                    backpackItem.amount+=staticInfoObject.amountPerProduction;
                                }else{
                                    tribeInfo.backpack.Add(new ItemInfoObject(activatedEvoItemType,staticInfoObject.amountPerProduction,1));
                                }
                                // Task-based mission progress uses 80 plus the item type as the
                                // task id.
                                dbManager.missionCenter.upgradeMissionProgressByTask(80+activatedEvoItemType,1);
                                dbManager.missionCenter.updateMissionProgress(MissionCenter.MissionGroup.dailyOrderProducedEvoItem, 1);
                                dbManager.tribeInfo.soulGem-=cost;
                                yield return StartCoroutine(dbManager.shop.updateStoreEventWithUI(false, cost));
                            }
                        }
                        break;
                    // Status 2 means the item is ready. Harvesting costs nothing and updates the
                    // backpack and missions the same way as a bought speed-up.
                    case 2://進化單元產出
                        SystemDialog.showConnectingSplash(0.1f);
                        yield return StartCoroutine(dbManager.harvestEvoItem(activatedEvoItemType));
                        dbManager.missionCenter.updateMissionProgress(MissionCenter.MissionGroup.newbieCraftEvoItem, 1);
                        SystemDialog.hideConnectingSplash();
                        tribeInfo.evoItemProductionInfos[activatedEvoItemType].isInProduction=false;
                        ItemInfoObject backpackItem2=tribeInfo.backpack.Find(delegate(ItemInfoObject x) { return x.type==activatedEvoItemType;});
                        if(backpackItem2 !=null){
                            backpackItem2.amount+=staticInfoObject.amountPerProduction;
                        }else{
                            tribeInfo.backpack.Add(new ItemInfoObject(activatedEvoItemType,staticInfoObject.amountPerProduction,1));
                        }
                        dbManager.missionCenter.upgradeMissionProgressByTask(80+activatedEvoItemType,1);
                        dbManager.missionCenter.updateMissionProgress(MissionCenter.MissionGroup.dailyOrderProducedEvoItem, 1);
                        break;
                }
                // goToStore is set only by the shortfall prompts, and a YES there leaves for the
                // cash store.
                if(goToStore==SystemDialog.SystemDialogButtonID.YES){ //resource不足時, 導到商店.
                    windowManager.Add("storeDialogs",StoreDialogs.StoreDialogEntry.cashStore);
                    next.turnOn();
                    break;
                }
            }else if(upgradeRune.isOn()){
                //進化符文.
                TribalInfoObject tribe=dbManager.tribeInfo;
                ItemStaticInfoObject runeStaticInfo=evoWorkshopDlg.craftRunePage.currentRecipe;
                int resourceType=(int)DatabaseManager.PayType.Coin;    //預設使用資源強化.
                // The rune upgrade price comes from the recipe's level, reduced by the guild rune
                // discount and rounded down. soulGemCost is its soulgem equivalent, used when
                // coins run short.
                int resourceCost=Mathf.FloorToInt(dbManager.runeCraftingCosts[runeStaticInfo.level]
                    * (1-GuildStaticSkillInfoObject.getGuildStaticSkillInfo(GuildSkillList.RuneCraftingDiscount,dbManager,dbManager.guildSummary).effect));  //強化花費. 由符文等階跟強化類型決定
                int soulGemCost=dbManager.getSoulgemCost(resourceCost); //若改成用鑚石升階. 那么鑚石花費.
                int requestResource=-1; //是否鑚石升級或資源升級.
                int goToStore=-1; //是否導向商店.若確定用鑚石升級, 且鑚石不足且點擊導向商店, 則規關至商店.
                bool levelUpSuccess=false; //符文升級是否成功.
                // With neither enough coins nor enough soulgems, the only choices are the store or
                // back to the page.
                if(tribe.coin < resourceCost && tribe.soulGem <soulGemCost){ //連資源和鑚石都不足時. 導至商店.
                    yield return StartCoroutine(SystemDialog.yesNoDialog(
                        string.Format(dbManager.localeString("dialogs","notEnoughCoinNorSoulgem"),soulGemCost,dbManager.tribeInfo.soulGem),
                        delegate(int x){goToStore=x;}
                    ));
                    if(goToStore==SystemDialog.SystemDialogButtonID.YES){ //resource不足時, 導到商店.
                        windowManager.Add("storeDialogs",StoreDialogs.StoreDialogEntry.cashStore);
                        next.turnOn();
                        break;
                    }else{
                        continue;
                    }
                }
                //不是兩個都不足
                if(tribe.coin < resourceCost){  //資源不足, 優先確定鑚石是否夠.
                    yield return StartCoroutine(SystemDialog.confirmSpendSoulgemDialog(
                        dbManager.localeString("dialogs","confirmUpgradeRuneWithSoulgem"),
                        soulGemCost,
                        delegate(int x){requestResource=x;}
                    ));
                    if(requestResource==SystemDialog.SystemDialogButtonID.YES){ //鑚石確認要支付.
                        resourceType=(int)DatabaseManager.PayType.Soulgem;
                    }else{
                        continue; //主flow尚未結束, 所以應該回到強化符文畫面, 而不應該交由這個點讓強化符文的flow結束,拋回強化符文創造畫面
                    }
                }
                // The cost is subtracted whether the upgrade succeeded or not. The page animation
                // shows the outcome before the backpack changes.
                SystemDialog.showConnectingSplash(0.1f);
                levelUpSuccess=false;
                yield return StartCoroutine(dbManager.levelingRune(runeStaticInfo.id,resourceType,delegate(bool x){ levelUpSuccess=x;}));
                SystemDialog.hideConnectingSplash();
                if(resourceType==(int)DatabaseManager.PayType.Coin){
                    tribe.coin-=resourceCost;
                }else{
                    tribe.soulGem-=soulGemCost;
                }
                yield return StartCoroutine(evoWorkshopDlg.craftRunePage.upgradeRuneAnim(levelUpSuccess));
                upgradeRune.reset();
                // A success adds one rune of the recipe id and removes two of the rune one id
                // lower. An entry that drops to zero or below is removed.
                if(levelUpSuccess){
                    //levelup success.
                    ItemInfoObject item=tribe.backpack.Find(delegate(ItemInfoObject x) { return x.type==runeStaticInfo.id; });  //下階符文.
                    if(item == null){
                        tribe.backpack.Add(new ItemInfoObject(runeStaticInfo.id,1,1));
                    }else{
                        item.amount++;
                    }
                    item=tribe.backpack.Find(delegate(ItemInfoObject x) { return x.type==runeStaticInfo.id-1; }); //上階符文.
                    item.amount-=2;
                    if(item.amount <=0){
                        tribe.backpack.Remove(item);
                    }
                    // For rune types from 100 to 500, a resulting id ending in 9 counts toward the
                    // level-ten rune mission. For example, id 29 gives 29 % 10 = 9.
                    if(100<=runeStaticInfo.type && runeStaticInfo.type <501){
                        if(runeStaticInfo.id%10==9){
                            dbManager.missionCenter.updateMissionProgress(MissionCenter.MissionGroup.upgradeLevelTenRune,1);
                        }
                    }
                }
                dbManager.missionCenter.updateMissionProgress(MissionCenter.MissionGroup.craftRune, 1);
                dbManager.missionCenter.updateMissionProgress(MissionCenter.MissionGroup.newbieCraftRune, 1);
                if(resourceType==(int)DatabaseManager.PayType.Soulgem){    //若使用鑚石才進行雲端的同步
                    yield return StartCoroutine(dbManager.shop.updateStoreEventWithUI(false, soulGemCost));
                }
                tribalManager.gainExp(DatabaseManager.EventType.upgradeRune);
            }else if(manufacture.isOn()){
                // Crafts one battle item from the current formula. The returned item is merged
                // into the backpack. Each ingredient id then takes one unit away, removing any
                // entry left below one, and the crafting animation plays last.
                TribalInfoObject tribe=dbManager.tribeInfo;
                SystemDialog.showConnectingSplash(0.1f);
                ItemInfoObject item=new ItemInfoObject();
                yield return StartCoroutine(dbManager.produceBattleItem(evoWorkshopDlg.manufacturePage.currentRecipe.formulaId,delegate (ItemInfoObject r){
                    item=r;
                }));
                ItemInfoObject backpackItem=tribe.backpack.Find(delegate(ItemInfoObject x) { return x.type==item.type;});
                dbManager.missionCenter.updateMissionProgress(MissionCenter.MissionGroup.newbieCraftBattleItem, 1);
                SystemDialog.hideConnectingSplash();
                if(backpackItem == null){
                    tribe.backpack.Add(item);
                }else{
                    backpackItem.amount+=item.amount;
                }
                // An ingredient id listed twice is consumed twice, once per pass.
                for(int i=0;i<evoWorkshopDlg.manufacturePage.currentRecipe.ingredientsId.Length;i++){ //reduce items
                    backpackItem=tribe.backpack.Find(delegate(ItemInfoObject x) { return x.type==evoWorkshopDlg.manufacturePage.currentRecipe.ingredientsId[i];});
                    backpackItem.amount-=1;
                    if(backpackItem.amount<1){
                        tribe.backpack.Remove(backpackItem);
                    }
                }
                yield return StartCoroutine(evoWorkshopDlg.manufacturePage.productFomulaAnim(item));
            }else if(illustrate.isOn()){
                cameraCtrl.showFilter(-6f);
                houseNaviBar.hide();
                yield return StartCoroutine(gameIllustrationDialog.open("evoWorkshop"));
                houseNaviBar.show();
                cameraCtrl.showFilter(-5f);
            }else if(back.isOn()){
                back.turnOn();
                break;
            }else if(exit.isOn()){
                break;
            }
            yield return null;
        }

        evoWorkshopDlg.close();
        endControlFlow();
    }

    /// <summary>
    /// Mailbox flow. Reading a mail may claim its gift: dino items become dinos, newly seen dinos
    /// play a highlight reel, and people items are reported. A help-event mail instead pays a fixed
    /// number of friendly points and is deleted. The inbox page refreshes after each claim or
    /// deletion.
    /// </summary>
    private IEnumerator mailboxDialogFlowControl(PostOffice target){
        flowControlInAction=true;
        const int DEFAULT=-1;
        readMail.reset();
        goToFriend.reset();
        float eta=cameraCtrl.moveTo(target.transform.position+Vector3.right*1);
        if(eta > 0){
            yield return new WaitForSeconds(eta);
        }
        startControlFlow();
        mailboxDlg.open(windowManager.animationTrigger.isOn());
        while(true){
            if(readMail.isOn()){
                cameraCtrl.showFilter(-6f);
                int ok=DEFAULT;
                // The read dialog returns YES to claim or DELETE to remove; any other answer just
                // returns to the inbox.
                yield return StartCoroutine(readMailDialog.open(mailboxDlg.mailID,delegate(int x){ ok=x; }));
                if(ok==SystemDialog.SystemDialogButtonID.YES){  //receive mail gift.
                    if(mailbox.mails[mailboxDlg.mailID].type == (int)Mailbox.MailType.helpEvent) {
                        mailbox.deleteMail(mailboxDlg.mailID);
                        dbManager.tribeInfo.addFriendlyPoint(dbManager.friendFinishYourEventFriendPoint);
                    } else {
                        Gift gift = mailbox.gifts.Find(delegate (Gift x) {
                            return x.messageID == mailboxDlg.mailID;
                        });
                        // Starts at 1 so a gift with no item at its cap is received without a
                        // prompt. The first capped item asks once, and receiving goes ahead only
                        // if that answer is 1.
                        int goToViewClick=1;
                        ItemInfoObject[] giftArray=gift.item;
                        for(int i=0;i<giftArray.Length;i++){
                            ItemInfoObject item = giftArray[i];
                            if(dbManager.isItemAmountReachMax(item)){
                                yield return StartCoroutine(SystemDialog.yesNoDialog(
                                    dbManager.localeString("dialogs","mission","reachMaximun"),
                                    delegate(int y) {
                                        goToViewClick=y;
                                    }
                                ));
                                break;
                            }
                        }
                        if(goToViewClick==1){
                            yield return StartCoroutine(mailbox.receiveGift(mailboxDlg.mailID));
                            List<int> dinoStaticIDs=new List<int>();
                            // After receiving, each backpack entry with a type from 2000 to 2999
                            // is counted down to zero, queuing one static dino id per unit, type
                            // minus 2000.
                            foreach(ItemInfoObject backpackItem in dbManager.tribeInfo.backpack){
                                int amount=backpackItem.amount;
                                if(2000<=backpackItem.type && backpackItem.type<3000){
                                    for(int j=0;j<amount;j++){
                                        backpackItem.amount--;
                                        dinoStaticIDs.Add(backpackItem.type-2000);
                                    }
                                }
                            }
                            if(dinoStaticIDs.Count>0){
                                DinoDynamicInfoObject[] dinoArray=new DinoDynamicInfoObject[0];
                                yield return StartCoroutine(dbManager.createDinoByItem(dinoStaticIDs.ToArray(), delegate (DinoDynamicInfoObject[] x) {
                                    dinoArray = x;
                                }));
                                dbManager.tribeInfo.dinos.AddRange(dinoArray);
                                foreach(DinoDynamicInfoObject dino in dinoArray) {
                                    // A dino whose static id is not yet in the dino book is marked
                                    // seen and shown with a highlight reel at the camera's
                                    // position before mission progress is refreshed.
                                    if(dbManager.dinoBookList[dino.staticDataID] == false){
                                        dbManager.dinoBookList[dino.staticDataID] = true;
                                        yield return StartCoroutine(animManager.gachaponAnim.dinoHighlightReel(dino.staticDataID, cameraCtrl.transform.position, true));
                                        yield return null;
                                        dbManager.missionCenter.updateMissionProgress();
                                    }
                                }
                            }
                            // The people count is taken from the gift's own items, types 5001 to
                            // 5999, not from the backpack.
                            int peopleCreateCount=0;
                            ItemInfoObject[] tmpGiftArray = gift.item;
                            for(int i = 0; i < tmpGiftArray.Length; i ++) {
                                ItemInfoObject item = tmpGiftArray[i];
                                if(item.type >= 5001 && item.type <= 5999) {
                                    peopleCreateCount += item.amount;
                                }
                            }
                            if(peopleCreateCount > 0){
                                yield return StartCoroutine(SystemDialog.confirmDialog(string.Format(
                                    dbManager.localeString("dialogs","mail","convertPeople"), peopleCreateCount), ""));
                            }
                        }
                    }
                    mailboxDlg.inboxPage.updateInfo();
                }else if(ok==SystemDialog.SystemDialogButtonID.DELETE){ //如果是刪除郵件時, 不會直接領取郵件.
                    mailbox.deleteMail(mailboxDlg.mailID);
                    mailboxDlg.inboxPage.updateInfo();
                }
                cameraCtrl.showFilter(-5f);
            }else if(goToFriend.isOn()){
                // With no friends the friend dialog opens on the recommendation page, otherwise on
                // the friend list.
                if(dbManager.socialHub.myFriendList.Count <= 0) { //goto add friend
                    windowManager.Add("menuDialogs", MenuDialogs.MenuDialogEntry.friend, FriendDialog.FriendPages.recommand);
                } else {
                    windowManager.Add("menuDialogs", MenuDialogs.MenuDialogEntry.friend, FriendDialog.FriendPages.list);
                }
                next.turnOn();
                break;
            }else if(illustrate.isOn()){
                cameraCtrl.showFilter(-6f);
                houseNaviBar.hide();
                yield return StartCoroutine(gameIllustrationDialog.open("mailBox"));
                houseNaviBar.show();
                cameraCtrl.showFilter(-5f);
            }else if(back.isOn()){
                back.turnOn();
                break;
            }else if(exit.isOn()){
                break;
            }
            yield return null;
        }
        mailboxDlg.close();
        endControlFlow();

    }

    /// <summary>
    /// Dino lab flow. The info action opens the skin browser in the dino dialogs with the lab's
    /// selected skin and series; back and exit close the lab.
    /// </summary>
    private IEnumerator dinoLabDialogFlowControl(DinoLab target){
        flowControlInAction=true;
        info.reset();
        float eta=cameraCtrl.moveTo(target.transform.position);
        if(eta > 0){
            yield return new WaitForSeconds(eta);
        }
        startControlFlow();
        dinoLabDialog.open(windowManager.animationTrigger.isOn());
        while(true){
            if(info.isOn()){
                windowManager.Add("dinoDialogs", DinoDialogs.DinoDialogEntry.skinBrowser, dinoLabDialog.selectedSkinID, dinoLabDialog.selectedSeries);
                next.turnOn();
                break;
            }else if(back.isOn()){
                back.turnOn();
                break;
            }else if(exit.isOn()){
                break;
            }
            yield return null;
        }
        dinoLabDialog.close();
        endControlFlow();
    }

    /// <summary>
    /// Watchtower setup for sending an idling zoo dino to explore. It does not pan the camera. It
    /// instantiates the explore dino behind a connecting splash before opening the watchtower, and
    /// offers explore mode selection plus clover, food, friend and store guidance.
    /// </summary>
    private IEnumerator exploreDialogFlowControl(Zoo zoo){
        const int DEFAULT=-1;
        int ok;
        startExplore.reset();
        gotoShop.reset();
        goToFriend.reset();
        guidingClover.reset();
        guidingResource.reset();

        startControlFlow();
        // The target level comes from the zoo's dino level and must be set before
        // instantiateExploreDino.
        watchtowerDialog.setTargetDino(zoo.dino.level);
        SystemDialog.showConnectingSplash(0.1f);
        yield return StartCoroutine(watchtowerDialog.instantiateExploreDino());
        SystemDialog.hideConnectingSplash();
        watchtowerDialog.open(windowManager.animationTrigger.isOn(),false);
        // The food field comes from the zoo edit dialog's feed panel, and the status bar is shown
        // at -6.5.
        windowManager.statusBar.setField(DatabaseManager.ItemType.soulGem,DatabaseManager.ItemType.clover,zooEditDlg.feedPanel.getFoodType());
        windowManager.statusBar.show(-6.5f);

        while(true){
            // Selecting a mode opens selectExploreModeDialog for the watchtower's current explore
            // display and waits for it.
            if (startExplore.isOn()){
                houseNaviBar.hide();
                yield return StartCoroutine(selectExploreModeDialog.open(watchtowerDialog.curExploreDisplay,zoo));
            }else if(illustrate.isOn()){
                cameraCtrl.showFilter(-6);
                houseNaviBar.hide();
                yield return StartCoroutine(gameIllustrationDialog.open("watchtower"));
                houseNaviBar.show();
                cameraCtrl.showFilter(-5);
            }else if(guidingClover.isOn()){
                ok=DEFAULT;
                yield return StartCoroutine(SystemDialog.yesNoDialog(
                    dbManager.localeString("dialogs","feedPanel","notEnoughClover"),
                    delegate(int x){ ok=x;}
                ));
                if(ok==SystemDialog.SystemDialogButtonID.YES){
                    houseNaviBar.setCurNaviSection(HouseNaviBar.NaviBuildingSectionID.Postoffice, houseManager.postoffice);
                    StartCoroutine(mailboxDialogFlowControl(houseManager.postoffice));
                    break;
                }
            }else if(guidingResource.isOn()){
                ok=DEFAULT;
                // Looks up the profession whose resource matches the explore dialog's food type.
                // valueHolder remains when no profession matches.
                People.Profession profession=People.Profession.valueHolder;
                foreach(KeyValuePair<People.Profession,DatabaseManager.ItemType> item in dbManager.professionResourceChart){
                    if(item.Value==selectExploreModeDialog.feedPanel.getFoodType()){
                        profession=item.Key;
                        break;
                    }
                }
                string amountString=dbManager.localeString("dialogs",selectExploreModeDialog.feedPanel.getFoodType().ToString());
                string houseName=dbManager.localeString("profession",profession.ToString(),"name");
                yield return StartCoroutine(SystemDialog.yesNoDialog(
                    string.Format(dbManager.localeString("dialogs","feedPanel","notEnoughResource"),amountString, houseName, amountString),
                    delegate(int x){ ok=x;}
                ));
                if(ok==SystemDialog.SystemDialogButtonID.YES){
                    houseNaviBar.setCurNaviSection(HouseNaviBar.NaviBuildingSectionID.Farmhouse, houseManager.farmhouse);
                    StartCoroutine(produceHouseDialogFlowControl(houseManager.farmhouse));
                    break;
                }
            }else if(goToFriend.isOn()){
                ok=DEFAULT;
                yield return StartCoroutine(SystemDialog.yesNoDialog(
                    dbManager.localeString("dialogs","feedPanel","notEnoughFriends"),
                    delegate(int x){ok=x;}

                ));
                if(ok==SystemDialog.SystemDialogButtonID.YES){
                    windowManager.Add("menuDialogs",MenuDialogs.MenuDialogEntry.friend,FriendDialog.FriendPages.recommand);
                    next.turnOn();
                    break;
                }
            }else if(gotoShop.isOn()){
                windowManager.Add("storeDialogs",StoreDialogs.StoreDialogEntry.cashStore);
                next.turnOn();
                break;
            }else if(back.isOn()){
                back.turnOn();
                break;
            }else if(exit.isOn()){
                break;
            }
            yield return null;
        }

        // The explore mode dialog is only hidden, not closed, and the status bar is shown again
        // with friendly points before teardown.
        watchtowerDialog.close();
        selectExploreModeDialog.hide();
        cameraCtrl.showFilter(-5);
        windowManager.statusBar.show();
        windowManager.statusBar.setField(DatabaseManager.ItemType.friendlyPoint);
        endControlFlow();
    }

    /// <summary>
    /// Soulgem speed-up for a zoo dino that is exploring. The price is computed once before the
    /// prompt loop. After a purchase the zoo goes idle, the rewards dialog shows the returned
    /// items, and explore missions advance.
    /// </summary>
    private IEnumerator exploreSpeedUpFlowControl(Zoo zoo){
        flowControlInAction=true;
        gotoShop.reset();
        float eta=cameraCtrl.moveTo(zoo.transform.position);
        if(eta > 0){
            yield return new WaitForSeconds(eta);
        }

        Dino dino=zoo.dino;
        Discovery discovery=dbManager.tribeInfo.discovery.Find(delegate(Discovery discoveryInfo) {
            return zoo.dino.discoverId==discoveryInfo.id;
        });
        DiscoveryStaticInfoObject data=dbManager.discoverStaticInfoObject[discovery.id][discovery.level];
        // The end time is the start time plus the discovery's productTime cut by the guild
        // exploring skill, rounded down. For example, 3,600,000 ms with an effect of 0.1 ends
        // 3,240,000 ms after the start.
        long endTime=dino.startDiscoverTime + Mathf.FloorToInt(data.productTime * (1 - GuildStaticSkillInfoObject.getGuildStaticSkillInfo(GuildSkillList.Exploring,dbManager,dbManager.guildSummary).effect));
        System.TimeSpan timeSpan = new System.TimeSpan((endTime-DatabaseManager.now)*System.TimeSpan.TicksPerMillisecond);
        int cost=DatabaseManager.speedUpSoulGemRate(timeSpan);
        int result=DEFAULT;

        startControlFlow();
        // Turned on by the flow itself so the first loop pass shows the price prompt at once.
        speedUpExplore.turnOn();
        houseNaviBar.hide();
        while(true){
            if(speedUpExplore.isOn()){
                if(dbManager.tribeInfo.soulGem>=cost){
                    yield return StartCoroutine(SystemDialog.confirmSpendSoulgemDialog(dbManager.localeString("dialogs","confirmSpeedupExplore"), cost, delegate (int r) {
                        result=r;
                    }));
                    if(result==SystemDialog.SystemDialogButtonID.YES){
                        SystemDialog.showConnectingSplash(0.1f);
                        ItemInfoObject[] resultItem = new ItemInfoObject[0];
                        yield return StartCoroutine(dbManager.speedupExplore(dino.discoverId, dino.id, cost, delegate (ItemInfoObject[] x) {
                            resultItem = x;
                        }));
                        SystemDialog.hideConnectingSplash();
                        dbManager.tribeInfo.soulGem-=cost;
                        // exploreDisplays is indexed from 0 while discoverId starts at 1, hence
                        // the minus one.
                        zoo.setExploreDisplay(watchtowerDialog.exploreDisplays[zoo.dino.discoverId-1]);
                        zoo.switchToIdle();
                        yield return StartCoroutine(exploreRewardsDialog.open(resultItem, Discovery.getExploreExp(dino.level, discovery), discovery));
                        yield return StartCoroutine(dbManager.shop.updateStoreEventWithUI(false, cost));
                        dbManager.missionCenter.updateMissionProgress(MissionCenter.MissionGroup.dailyOrderExplore, 1);
                        dbManager.missionCenter.updateMissionProgress(MissionCenter.MissionGroup.dinoExplore,1);
                        dbManager.missionCenter.updateMissionProgress(MissionCenter.MissionGroup.newbieDinoExplore, 1);
                        break;
                    }else if(result==SystemDialog.SystemDialogButtonID.NO){
                        break;
                    }
                }else{
                    yield return StartCoroutine(SystemDialog.yesNoDialog(
                        string.Format(dbManager.localeString("dialogs","notEnoughSoulGem"),cost,dbManager.tribeInfo.soulGem),
                        delegate(int x){ result=x; }
                    ));
                    // Short on soulgems: YES turns gotoShop on for the store branch, and NO ends
                    // the flow.
                    if(result==SystemDialog.SystemDialogButtonID.YES){
                        gotoShop.turnOn();
                    }else{
                        break;
                    }
                }
            }else if(gotoShop.isOn()){
                windowManager.Add("storeDialogs",StoreDialogs.StoreDialogEntry.cashStore);
                next.turnOn();
                break;
                
            }
            yield return null;
        }
        endControlFlow();
    }
    /// <summary>
    /// Read-only view of a dino already exploring. The watchtower opens with true, where the setup
    /// flow passes false, and only back or exit leave.
    /// </summary>
    private IEnumerator exploreObserveFlowControl(Zoo zoo){
        flowControlInAction=true;
        float eta=cameraCtrl.moveTo(zoo.transform.position);
        if(eta > 0){
            yield return new WaitForSeconds(eta);
        }
        startControlFlow();
        watchtowerDialog.setTargetDino(zoo.dino.level);
        SystemDialog.showConnectingSplash(0.1f);
        yield return StartCoroutine(watchtowerDialog.instantiateExploreDino());
        SystemDialog.hideConnectingSplash();   
        watchtowerDialog.open(windowManager.animationTrigger.isOn(),true);
        while(true){
            if(back.isOn()){
                back.turnOn();
                break;
            }else if(exit.isOn()){
                break;
            }
            yield return null;
        }
        watchtowerDialog.close();
        endControlFlow();
    }

    /// <summary>
    /// Collects a finished exploration. endExplore runs behind a splash before startControlFlow.
    /// The zoo switches to idle, the rewards dialog shows the items and experience, and explore
    /// missions advance.
    /// </summary>
    private IEnumerator exploreCollectFlowControl(Zoo zoo){
        flowControlInAction=true;
        float eta=cameraCtrl.moveTo(zoo.transform.position);
        if(eta > 0){
            yield return new WaitForSeconds(eta);
        }
        Dino dino=zoo.dino;
	    SystemDialog.showConnectingSplash(0.1f);
	    ItemInfoObject[] resultItem = new ItemInfoObject[0];
	    yield return StartCoroutine(dbManager.endExplore(dino.discoverId,dino.id, delegate (ItemInfoObject[] x) {
		    resultItem = x;
	    }));
	    SystemDialog.hideConnectingSplash();

        zoo.switchToIdle();
        startControlFlow();
        yield return StartCoroutine(exploreRewardsDialog.open(resultItem, Discovery.getExploreExp(dino.level, zoo.discovery), zoo.discovery));
        dbManager.missionCenter.updateMissionProgress(MissionCenter.MissionGroup.dailyOrderExplore, 1);
        dbManager.missionCenter.updateMissionProgress(MissionCenter.MissionGroup.dinoExplore,1);
        dbManager.missionCenter.updateMissionProgress(MissionCenter.MissionGroup.newbieDinoExplore, 1);
        endControlFlow();
        if(SLGgameManager.getRuntime().missionTutorialTutor==null){
            yield break;
        }
    }

    /// <summary>
    /// Produce-house flow for farmhouse, gathering camp and apiary. It handles kicking out
    /// villagers, honey and shrine guidance, villager details, slot unlocking and the store. While
    /// open, the status bar shows honey at field colour 0.9 without protection; the friendly-point
    /// field at 0.6 with protection comes back afterwards.
    /// </summary>
    private IEnumerator produceHouseDialogFlowControl(House target){
        flowControlInAction=true;
        const int DEFAULT=-1;
        float eta=cameraCtrl.moveTo(target.transform.position);
        if(eta > 0){
            yield return new WaitForSeconds(eta);
        }
        startControlFlow();
        produceHouseDialog.open(windowManager.animationTrigger.isOn(),target);
        windowManager.statusBar.setFieldColor(0.9f);
        windowManager.statusBar.setField(DatabaseManager.ItemType.honey);
        windowManager.statusBar.hideProtection();
        int ok=DEFAULT;
        bool toPeopleList;
        while(true){
            if(kickOut.isOn()){
                // The villager to remove is whichever one the edit page has marked for kick-out
                // when the trigger fires.
                People kickOutPeople=produceHouseDialog.editPage.kickOutPeople;
                yield return StartCoroutine(SystemDialog.yesNoDialog(
                    string.Format(dbManager.localeString("dialogs","AI","comfirmBanish"),kickOutPeople.nickname),
                    delegate(int x){ ok=x;}
                ));
                if(ok==SystemDialog.SystemDialogButtonID.YES){
                    if(slgHouseManager.movePeople(kickOutPeople,null,false)){
                        windowManager.naviBars.toastNaviBar.addPeopleLeaveMessage(kickOutPeople);

                        produceHouseDialog.updateInfo();
                        yield return StartCoroutine(SystemDialog.confirmDialog(
                            dbManager.localeString("dialogs","AI","banishSuccess"),""
                        ));
                    }
                }
            }else if(moveToApiary.isOn()){
                // In the apiary itself the honey shortage only gets a hint, since there is no
                // other house to send the player to.
                if(target is Apiary){
                    yield return StartCoroutine(SystemDialog.confirmDialog(dbManager.localeString("dialogs","honeyCan","notEnoughHint"),""));
                }else{
                    yield return StartCoroutine(SystemDialog.yesNoDialog(dbManager.localeString("dialogs","honeyCan","notEnough"),
                        delegate(int x){ ok=x;}
                    ));
                    if(ok==SystemDialog.SystemDialogButtonID.YES){
                        windowManager.Add("houseDialogs", houseManager.apiary);
                        next.turnOn();
                        break;
                    }
                }
            }else if(moveToHealingShrine.isOn()){
                windowManager.Add("houseDialogs", houseManager.healingShrine);
                next.turnOn();
                break;
            }else if(showDetail.isOn()){
                // The villager is found by the edit page's activated id in the tribe's people
                // list.
                People people=dbManager.tribeInfo.people.Find(delegate(People x) {
                    return x.id== produceHouseDialog.editPage.activatedPeopleID;
                });
                cameraCtrl.showFilter(-8);
                toPeopleList=false;
                yield return StartCoroutine(windowManager.menuDialogs.villagerStatusDialogFlowControl(people,true, delegate(bool x){ toPeopleList=x;}));
                cameraCtrl.showFilter(-6);
                if(toPeopleList){
                    windowManager.Add("menuDialogs", MenuDialogs.MenuDialogEntry.people);
                    next.turnOn();
                    break;
                }else{
                    produceHouseDialog.updateInfo();
                }
            }else if(unlockPeopleSlot.isOn()){
                // The same unlock rules as in the tower flow apply: soulgems when a soulgem price
                // is set, otherwise wood and stone charged at once.
                PeopleInfoDisplay display=produceHouseDialog.editPage.unlockSelectDisplay;
                if(display.getDataType()==PeopleInfoDisplay.DataType.CostUnlock || display.getDataType()==PeopleInfoDisplay.DataType.DirectUnlock){
                    ok=DEFAULT;
                    int soulgemCost=display.getUnlockInfo().needSoulgem;
                    if(soulgemCost>0){
                        if(dbManager.tribeInfo.soulGem >= soulgemCost){
                            yield return StartCoroutine(SystemDialog.confirmSpendSoulgemDialog(
                                dbManager.localeString("dialogs","peopleInfo","soulgemUnlock"),
                                soulgemCost,
                                delegate(int x){ ok=x;}
                            ));
                            if(ok==SystemDialog.SystemDialogButtonID.YES){
                                StartCoroutine(dbManager.addHouseLiveArea(target.id));
                                SFXspeaker.play(gameObject,"build_start",0.5f);
                                dbManager.tribeInfo.soulGem-=soulgemCost;
                                target.dynamicData.livingAreaSize++;
                                produceHouseDialog.updateInfo();
                            }
                        }else{
                            string message = string.Format(dbManager.localeString("dialogs","notEnoughSoulGem"),soulgemCost,dbManager.tribeInfo.soulGem);
                            yield return StartCoroutine(SystemDialog.yesNoDialog(
                                message,
                                delegate(int x){ ok=x;}
                            ));
                            if(ok==SystemDialog.SystemDialogButtonID.YES){
                                windowManager.Add("storeDialogs",StoreDialogs.StoreDialogEntry.cashStore);
                                next.turnOn();
                                break;
                            }
                        }
                    }else if(
                        dbManager.tribeInfo.wood>=display.getUnlockInfo().needWood &&
                        dbManager.tribeInfo.stone>=display.getUnlockInfo().needStone
                    ){
                        StartCoroutine(dbManager.addHouseLiveArea(target.id));
                        SFXspeaker.play(gameObject,"build_start",0.5f);
                        dbManager.tribeInfo.wood-=display.getUnlockInfo().needWood;
                        dbManager.tribeInfo.stone-=display.getUnlockInfo().needStone;
                        target.dynamicData.livingAreaSize++;
                        produceHouseDialog.updateInfo();
                        playWoodAndStoneConsumeAnime(display.getUnlockInfo().needWood,display.getUnlockInfo().needStone,display.transform.position+new Vector3(0.5f,0,-1));
                    }else if(target.type == 12){
                        yield return StartCoroutine(SystemDialog.confirmDialog(
                            dbManager.localeString("dialogs","peopleInfo","resNotEnoughInApiary"),""
                        ));
                    }else{
                        yield return StartCoroutine(SystemDialog.yesNoDialog(
                            dbManager.localeString("dialogs","peopleInfo","resNotEnough"),
                            delegate(int x){ ok=x;}
                        ));
                        if(ok==SystemDialog.SystemDialogButtonID.YES){
                            windowManager.Add("houseDialogs", houseManager.gatheringCamp);
                            next.turnOn();
                            break;
                        }
                    }
                }
            }else if(back.isOn()){
                back.turnOn();
                break;
            }else if(exit.isOn()){
                break;
            }else if(gotoShop.isOn()){
                windowManager.Add("storeDialogs",StoreDialogs.StoreDialogEntry.cashStore);
                next.turnOn();
                break;
            }
            yield return null;
        }
        windowManager.statusBar.setFieldColor(0.6f);
        windowManager.statusBar.setField(DatabaseManager.ItemType.friendlyPoint);
        windowManager.statusBar.showProtection();
        produceHouseDialog.close();
        endControlFlow();
    }

    /// <summary>
    /// Healing shrine flow. It speeds up a healing slot with soulgems, banishes or inspects
    /// patients, toggles the patient list and unlocks slots. The shrine's house record is looked up
    /// by type when a slot is unlocked.
    /// </summary>
    private IEnumerator healingShrineDialogFlowControl(HealingShrine target){
        flowControlInAction=true;
        const int DEFAULT=-1;
        int ok;
        speedupHealing.reset();
        unlockPeopleSlot.reset();
        changePeopleDisplayType.reset();
        banish.reset();
        showDetail.reset();
        float eta=cameraCtrl.moveTo(target.transform.position);
        if(eta > 0){
            yield return new WaitForSeconds(eta);
        }
        startControlFlow();
        healingShrineDialog.open(windowManager.animationTrigger.isOn());

        ProduceData data;
        long time;
        int id;
        while(true){
            if(speedupHealing.isOn()){
                id=healingShrineDialog.activatedSlotDisplay.produceId;
                data=dbManager.tribeInfo.produceDataList[id];
                // The remaining time is the produce time minus the time elapsed since start. For
                // example, 600,000 ms total with 240,000 ms elapsed leaves 360,000 ms, six
                // minutes, which speedUpSoulGemRate prices.
                time=dbManager.produceSetting[id].produceTime-(DatabaseManager.now-data.startProduceTime);
                int resultSoulGem=DatabaseManager.speedUpSoulGemRate(new System.TimeSpan(time*System.TimeSpan.TicksPerMillisecond));
                ok=DEFAULT;

                // Short on soulgems: YES queues the cash store, and NO returns to the shrine.
                if(dbManager.tribeInfo.soulGem<resultSoulGem){
                    yield return StartCoroutine(SystemDialog.yesNoDialog(
                        string.Format(dbManager.localeString("dialogs","notEnoughSoulGem"),resultSoulGem,dbManager.tribeInfo.soulGem),
                        delegate(int x){ok=x;}
                    ));
                    if(ok==SystemDialog.SystemDialogButtonID.YES){
                        windowManager.Add("storeDialogs",StoreDialogs.StoreDialogEntry.cashStore);
                        next.turnOn();
                        break;
                    }else{
                        continue;
                    }
                }
                ok=DEFAULT;
                yield return StartCoroutine(SystemDialog.confirmSpendSoulgemDialog(
                    dbManager.localeString("dialogs","healingShrine","confirmSpeedUpWithSoulgem"),
                    resultSoulGem,
                    delegate(int x){ok=x;}
                ));
                // NO returns to the shrine without spending.
                if(ok==SystemDialog.SystemDialogButtonID.NO){
                    continue;
                }
                SystemDialog.showConnectingSplash(0.1f);
                yield return StartCoroutine(dbManager.speedUpProduceResource(id,resultSoulGem));
                // Setting the start time to 0 marks the slot's healing as finished locally. The
                // slot display then switches to collect.
                dbManager.tribeInfo.produceDataList[data.produceID].startProduceTime=0;
                SystemDialog.hideConnectingSplash();
                dbManager.tribeInfo.soulGem-=resultSoulGem;
                yield return StartCoroutine(dbManager.shop.updateStoreEventWithUI(false, resultSoulGem));
                //加速健康值.
                healingShrineDialog.activatedSlotDisplay.switchToCollect();
                healingShrineDialog.updateInfo();
            }
            else if(banish.isOn()){
                // The patient is the villager with the dialog's activated id. Banishing refreshes
                // the shrine whatever movePeople returns.
                People people=dbManager.tribeInfo.people.Find(delegate(People x) {
                    return x.id==healingShrineDialog.activatedPeopleID;
                });
                ok=DEFAULT;
                yield return StartCoroutine(SystemDialog.yesNoDialog(
                    string.Format(dbManager.localeString("dialogs","AI","comfirmBanish"),people.nickname),
                    delegate(int x){ ok=x;}
                ));
                if(ok==SystemDialog.SystemDialogButtonID.YES){
                    slgHouseManager.movePeople(people,null,false);
                    windowManager.naviBars.toastNaviBar.addPeopleLeaveMessage(people);
                    healingShrineDialog.updateInfo();
                }else{
                    continue;
                }
            }else if(showDetail.isOn()){
                People people=dbManager.tribeInfo.people.Find(delegate(People x) {
                    return x.id==healingShrineDialog.activatedPeopleID;
                });
                cameraCtrl.showFilter(-8);
                yield return StartCoroutine(windowManager.menuDialogs.villagerStatusDialogFlowControl(people));
                cameraCtrl.showFilter(-5);
                healingShrineDialog.updateInfo();
            }else if(changePeopleDisplayType.isOn()){
                // Toggling the patient list plays an animation that the flow waits for.
                yield return StartCoroutine(healingShrineDialog.togglePatientListAnim());
            }
            else if(unlockPeopleSlot.isOn()){
                ok=DEFAULT;
                int unlockRequireSoulgem=healingShrineDialog.activatedSlotDisplay.getUnlockRequireSoulgem();
                if(dbManager.tribeInfo.soulGem>=unlockRequireSoulgem){
                    yield return StartCoroutine(SystemDialog.confirmSpendSoulgemDialog(
                        dbManager.localeString("dialogs","healingShrine","confirmUnlock"),
                        unlockRequireSoulgem,
                        delegate(int x){ok=x;}
                    ));
                    if(ok==SystemDialog.SystemDialogButtonID.YES){
                        // Slots belong to the shrine's house record, found by
                        // HouseType.HealingShrine. Its livingAreaSize grows by one while
                        // addHouseLiveArea runs without being awaited.
                        HouseDynamicInfoObject houseInfo=dbManager.tribeInfo.houses.Find(
                            delegate (HouseDynamicInfoObject x) { return x.type == (int)HouseType.HealingShrine; }
                        );
                        StartCoroutine(dbManager.addHouseLiveArea(houseInfo.id));
                        healingShrineDialog.activatedSlotDisplay.switchToIdle();
                        SFXspeaker.play(gameObject,"build_start",0.5f);
                        dbManager.tribeInfo.soulGem-=unlockRequireSoulgem;
                        houseInfo.livingAreaSize++;
                        healingShrineDialog.updateInfo();
                    }
                }else{
                    string message= string.Format(dbManager.localeString("dialogs","notEnoughSoulGem"),unlockRequireSoulgem,dbManager.tribeInfo.soulGem);
                    yield return StartCoroutine(SystemDialog.yesNoDialog(
                        message,
                        delegate(int x){ ok=x;}
                    ));
                    if(ok==SystemDialog.SystemDialogButtonID.YES){
                        windowManager.Add("storeDialogs",StoreDialogs.StoreDialogEntry.cashStore);
                        next.turnOn();
                        break;
                    }
                }
            }else if(back.isOn()){
                back.turnOn();
                break;
            }else if(exit.isOn()){
                break;
            }
            yield return null;
        }
        healingShrineDialog.close();
        endControlFlow();
    }

    /// <summary>
    /// Barrack flow. It handles kicking out soldiers and recalling their dinos, honey and shrine
    /// guidance, moving to the zoo of the selected dino, villager details and slot unlocking. The
    /// status bar shows honey while it is open.
    /// </summary>
    private IEnumerator barrackDialogFlowControl(House target){
        flowControlInAction=true;
        const int DEFAULT=-1;
        float eta=cameraCtrl.moveTo(target.transform.position);
        if(eta > 0){
            yield return new WaitForSeconds(eta);
        }
        startControlFlow();
        barrackDialog.open(windowManager.animationTrigger.isOn(),target);
        windowManager.statusBar.setField(DatabaseManager.ItemType.honey);
        int ok=DEFAULT;
        bool toPeopleList;

        while(true){
            if(kickOut.isOn()){
                yield return StartCoroutine(SystemDialog.yesNoDialog(
                    string.Format(dbManager.localeString("dialogs","AI","comfirmBanish"),barrackDialog.kickOutPeople.nickname),
                    delegate(int x){ ok=x;}
                ));
                if(ok==SystemDialog.SystemDialogButtonID.YES){
                    if(slgHouseManager.movePeople(barrackDialog.kickOutPeople,null,false)){
                        windowManager.naviBars.toastNaviBar.addPeopleLeaveMessage(barrackDialog.kickOutPeople);

                        barrackDialog.updateInfo();
                        yield return StartCoroutine(SystemDialog.confirmDialog(
                            dbManager.localeString("dialogs","AI","banishSuccess"),""
                        ));
                    }
                }
            }else if(recall.isOn()){
                // The recall message names the dino with its level and element; a positive
                // dinoZooID chooses the zoo wording. A YES lets the selected display recall the
                // soldier.
                DinoDynamicInfoObject dinoInfo=barrackDialog.activatedDisplay.getDinoInfo();
                string dinoName=dbManager.localeString("dinos",dinoInfo.staticDataID,"name");
                string elementDes=dbManager.localeString("dialogs","element",dinoInfo.element.ToString());
                if(dinoInfo.dinoZooID>0){
                    yield return StartCoroutine(SystemDialog.yesNoDialog(
                        string.Format(dbManager.localeString("dialogs","barrack","recallFromZoo"), dinoInfo.level, elementDes, dinoName),
                        delegate(int x){ ok=x;}
                    ));
                }else{
                    yield return StartCoroutine(SystemDialog.yesNoDialog(
                        string.Format(dbManager.localeString("dialogs","barrack","recallFromBackpack"), dinoInfo.level, elementDes, dinoName),
                        delegate(int x){ok=x;}
                    ));
                }
                if(ok==SystemDialog.SystemDialogButtonID.YES){
                    barrackDialog.activatedDisplay.recallSoldier();
                }
            }
            else if(moveToApiary.isOn()){
                yield return StartCoroutine(SystemDialog.yesNoDialog(dbManager.localeString("dialogs","honeyCan","notEnough"),
                    delegate(int x){ ok=x;}
                ));
                if(ok==SystemDialog.SystemDialogButtonID.YES){
                    windowManager.Add("houseDialogs", houseManager.apiary);
                    next.turnOn();
                    break;
                }
            }else if(moveToHealingShrine.isOn()){
                windowManager.Add("houseDialogs", houseManager.healingShrine);
                next.turnOn();
                break;
            }else if(moveToZoo.isOn()){
                yield return StartCoroutine(SystemDialog.yesNoDialog(
                    dbManager.localeString("dialogs","barrack","moveToZoo"),
                    delegate(int x){ ok=x;}
                ));
                if(ok==SystemDialog.SystemDialogButtonID.YES){
                    // The zoo is found in zooManager by the dialog's dinoZooId, and its dialog is
                    // queued through next.
                    Zoo targetZoo=tribalManager.zooManager.zoos.Find(delegate(Zoo x) {
                        return x.id==barrackDialog.dinoZooId;
                    });
                    windowManager.Add("houseDialogs",targetZoo);
                    next.turnOn();
                    break;
                }
            }else if(showDetail.isOn()){
                People people=dbManager.tribeInfo.people.Find(delegate(People x) {
                    return x.id==barrackDialog.activatedPeopleID;
                });
                cameraCtrl.showFilter(-8);
                toPeopleList=false;
                yield return StartCoroutine(windowManager.menuDialogs.villagerStatusDialogFlowControl(people,true, delegate(bool x){ toPeopleList=x;}));
                cameraCtrl.showFilter(-5);
                if(toPeopleList){
                    windowManager.Add("menuDialogs", MenuDialogs.MenuDialogEntry.people);
                    next.turnOn();
                    break;
                }
                // Details without a jump to the people list refresh the barrack before polling
                // resumes.
                barrackDialog.updateInfo();
            }else if(unlockPeopleSlot.isOn()){
                // Slot unlocking follows the same soulgem, or wood and stone, rules as the other
                // house flows; a shortfall offers the gathering camp.
                PeopleInfoDisplay display=barrackDialog.unlockSelectDisplay;
                if(display.getDataType()==PeopleInfoDisplay.DataType.CostUnlock || display.getDataType()==PeopleInfoDisplay.DataType.DirectUnlock){
                    ok=DEFAULT;
                    int soulgemCost=display.getUnlockInfo().needSoulgem;
                    if(soulgemCost>0){
                        if(dbManager.tribeInfo.soulGem >= soulgemCost){
                            yield return StartCoroutine(SystemDialog.confirmSpendSoulgemDialog(
                                dbManager.localeString("dialogs","peopleInfo","soulgemUnlock"),
                                soulgemCost,
                                delegate(int x){ ok=x;}
                            ));
                            if(ok==SystemDialog.SystemDialogButtonID.YES){
                                StartCoroutine(dbManager.addHouseLiveArea(target.id));
                                SFXspeaker.play(gameObject,"build_start",0.5f);
                                dbManager.tribeInfo.soulGem-=soulgemCost;
                                target.dynamicData.livingAreaSize++;
                                barrackDialog.updateInfo();
                            }
                        }else{
                            string message = string.Format(dbManager.localeString("dialogs","notEnoughSoulGem"),soulgemCost,dbManager.tribeInfo.soulGem);
                            yield return StartCoroutine(SystemDialog.yesNoDialog(
                                message,
                                delegate(int x){ ok=x;}
                            ));
                            if(ok==SystemDialog.SystemDialogButtonID.YES){
                                windowManager.Add("storeDialogs",StoreDialogs.StoreDialogEntry.cashStore);
                                next.turnOn();
                                break;
                            }
                        }
                    }else if(
                        dbManager.tribeInfo.wood>=display.getUnlockInfo().needWood &&
                        dbManager.tribeInfo.stone>=display.getUnlockInfo().needStone
                    ){
                        StartCoroutine(dbManager.addHouseLiveArea(target.id));
                        SFXspeaker.play(gameObject,"build_start",0.5f);
                        dbManager.tribeInfo.wood-=display.getUnlockInfo().needWood;
                        dbManager.tribeInfo.stone-=display.getUnlockInfo().needStone;
                        target.dynamicData.livingAreaSize++;
                        barrackDialog.updateInfo();
                        playWoodAndStoneConsumeAnime(display.getUnlockInfo().needWood,display.getUnlockInfo().needStone,display.transform.position+new Vector3(0.5f,0,-1));
                    }else{   
                        yield return StartCoroutine(SystemDialog.yesNoDialog(
                            dbManager.localeString("dialogs","peopleInfo","resNotEnough"),
                            delegate(int x){ ok=x;}
                        ));
                        if(ok==SystemDialog.SystemDialogButtonID.YES){
                            windowManager.Add("houseDialogs", houseManager.gatheringCamp);
                            next.turnOn();
                            break;
                        }
                    }
                }
            }else if(back.isOn()){
                back.turnOn();
                break;
            }else if(exit.isOn()){
                break;
            }
            yield return null;
        }

        windowManager.statusBar.setField(DatabaseManager.ItemType.friendlyPoint);
        barrackDialog.close();
        endControlFlow();
    }
}
