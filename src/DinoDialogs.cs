/*
 * Runs the dinosaur screens as coroutine flows. open reads an entry value and its arguments, then
 * starts one flow. That flow opens a lazily created dialog, polls public triggers once per frame,
 * and applies purchases or changes to the local tribe data next to server request coroutines, then
 * closes the dialog. Each flow started by open, except tribute selection, wraps its work in
 * startControlFlow and endControlFlow; these share the flowControlInAction flag, the full-screen
 * collider and the next, back and exit triggers, which decide how the window stack resumes.
 * initialize must run before any flow.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DinoDialogs : DialogEntries
{
    /// <summary>
    /// Entry IDs passed as param[0] to open. open casts the value through int, so reordering these
    /// members changes which flow a given integer selects.
    /// </summary>
    public enum DinoDialogEntry 
    {
        dinoList,
        evolute,
        leveling,
        selectTribute,
        runeEdit,
        detail,
        growing,
        itemEdit,
        skinBrowser,
        skinEquip,
        soulEquip,
        promote,
        warriorEdit,
    }

    /// <summary>
    /// Backing fields for the dialog properties below; each stays null until its property is first
    /// read.
    /// </summary>
    private DinoInfoDialog _dinoInfoDialog = null;
    private DinoListDialog _dinoListDialog = null;
    private DinoLevelingDialog _dinoLevelingDialog = null;
    private RuneEditDialog _runeEditDialog = null;
    private DinoEvoluteDialog _dinoEvoluteDialog = null;
    private DinoGrowingDialog _dinoGrowingDialog = null;
    private BattleItemSelectDialog _itemEditDialog = null;
    private SkinBrowseDialog _skinBrowserDialog = null;
    private SkinEquipDialog _skinEquipDialog = null;
    private SoulEquipDialog _soulEquipDialog = null;
    private DinoPromoteDialog _dinoPromoteDialog = null;
    private WarriorSelectionDialog _warriorSelectionDialog = null;

    /// <summary>
    /// Scene services resolved in initialize; every flow uses them without a null check, so
    /// initialize has to come first.
    /// </summary>
    private DatabaseManager dbManager;
    private TribalManager tribalManager;
    private HouseManager houseManager;
    private ZooManager zooManager;
    private WindowManager windowManager;
    private CameraControl cameraCtrl;
    private AnimationManager animManager;

    /// <summary>
    /// Trigger flags polled by the flows. This class only resets, tests and re-arms most of them;
    /// the public ones are turned on by whatever holds a reference to this object. next, back and
    /// exit are reset in startControlFlow and read by endControlFlow to pick the navigation step.
    /// </summary>
    public CoroutineUtility.Trigger next = new CoroutineUtility.Trigger();
    public CoroutineUtility.Trigger back = new CoroutineUtility.Trigger();
    public CoroutineUtility.Trigger exit = new CoroutineUtility.Trigger();
    public CoroutineUtility.Trigger dinoInfo = new CoroutineUtility.Trigger();
    public CoroutineUtility.Trigger dinoListConfirm = new CoroutineUtility.Trigger();
    public CoroutineUtility.Trigger sellDino = new CoroutineUtility.Trigger();
    public CoroutineUtility.Trigger locateDino = new CoroutineUtility.Trigger();
    public CoroutineUtility.Trigger buyDinoPackage = new CoroutineUtility.Trigger();
    public CoroutineUtility.Trigger selectTributeDino = new CoroutineUtility.Trigger();
    public CoroutineUtility.Trigger confirmLeveling = new CoroutineUtility.Trigger();
    public CoroutineUtility.Trigger gotoShop = new CoroutineUtility.Trigger();
    public CoroutineUtility.Trigger confirmEvolute = new CoroutineUtility.Trigger();
    public CoroutineUtility.Trigger confirmGrowing = new CoroutineUtility.Trigger();
    public CoroutineUtility.Trigger purchaseSlot = new CoroutineUtility.Trigger();
    public CoroutineUtility.Trigger purchaseSkin = new CoroutineUtility.Trigger();
    public CoroutineUtility.Trigger equipSkin = new CoroutineUtility.Trigger();
    public CoroutineUtility.Trigger setRecommend = new CoroutineUtility.Trigger();
    public CoroutineUtility.Trigger buySoulSlot = new CoroutineUtility.Trigger();
    public CoroutineUtility.Trigger speedUpEquipCD = new CoroutineUtility.Trigger();
    public CoroutineUtility.Trigger refillStamina = new CoroutineUtility.Trigger();
    public CoroutineUtility.Trigger recallVillager = new CoroutineUtility.Trigger();
    public CoroutineUtility.Trigger showDetail = new CoroutineUtility.Trigger();
    public CoroutineUtility.Trigger changePeopleDisplayType = new CoroutineUtility.Trigger();

    /// <summary>
    /// Each dialog property creates its prefab from the resource path under this object on first
    /// read and caches it, so later reads return the same instance. The info dialog sits at z -2.5,
    /// in front of the others at z -0.1, which matters because it is opened on top of the dino
    /// list.
    /// </summary>
    public DinoInfoDialog dinoInfoDialog { get { if (_dinoInfoDialog == null) { _dinoInfoDialog = (DinoInfoDialog)UIDialog.create("UI/DinoDialog/DinoInfoDialog", this, new Vector3(0, -0.2f, -2.5f)); } return _dinoInfoDialog; } }
    public DinoListDialog dinoListDialog { get { if (_dinoListDialog == null) { _dinoListDialog = (DinoListDialog)UIDialog.create("UI/DinoDialog/DinoListDialog", this, new Vector3(0, -0.2f, -0.1f)); } return _dinoListDialog; } }
    public DinoLevelingDialog dinoLevelingDialog { get { if (_dinoLevelingDialog == null) { _dinoLevelingDialog = (DinoLevelingDialog)UIDialog.create("UI/DinoDialog/DinoLevelingDialog", this, new Vector3(0, -0.2f, -0.1f)); } return _dinoLevelingDialog; } }
    public RuneEditDialog runeEditDialog { get { if (_runeEditDialog == null) { _runeEditDialog = (RuneEditDialog)UIDialog.create("UI/DinoDialog/RuneEditDialog", this, new Vector3(0, -0.2f, -0.1f)); } return _runeEditDialog; } }
    public DinoEvoluteDialog dinoEvoluteDialog { get { if (_dinoEvoluteDialog == null) { _dinoEvoluteDialog = (DinoEvoluteDialog)UIDialog.create("UI/DinoDialog/DinoEvoluteDialog", this, new Vector3(0, -0.2f, -0.1f)); } return _dinoEvoluteDialog; } }
    public DinoGrowingDialog dinoGrowingDialog { get { if (_dinoGrowingDialog == null) { _dinoGrowingDialog = (DinoGrowingDialog)UIDialog.create("UI/DinoDialog/DinoGrowingDialog", this, new Vector3(0, -0.2f, -0.1f)); } return _dinoGrowingDialog; } }
    public BattleItemSelectDialog itemEditDialog { get { if (_itemEditDialog == null) { _itemEditDialog = (BattleItemSelectDialog)UIDialog.create("UI/DinoDialog/BattleItemSelection", this, new Vector3(0, -0.2f, -0.1f)); } return _itemEditDialog; } }
    public SkinBrowseDialog skinBrowserDialog { get { if (_skinBrowserDialog == null) { _skinBrowserDialog = (SkinBrowseDialog)UIDialog.create("UI/DinoDialog/SkinBrowseDialog", this, new Vector3(0, -0.2f, -0.1f)); } return _skinBrowserDialog; } }
    public SkinEquipDialog skinEquipDialog { get { if (_skinEquipDialog == null) { _skinEquipDialog = (SkinEquipDialog)UIDialog.create("UI/DinoDialog/SkinEquipDialog", this, new Vector3(0, -0.2f, -0.1f)); } return _skinEquipDialog; } }
    public SoulEquipDialog soulEquipDialog { get { if (_soulEquipDialog == null) { _soulEquipDialog = (SoulEquipDialog)UIDialog.create("UI/DinoDialog/SoulEquipDialog", this, new Vector3(0, -0.2f, -0.1f)); } return _soulEquipDialog; } }
    public DinoPromoteDialog dinoPromoteDialog { get { if (_dinoPromoteDialog == null) { _dinoPromoteDialog = (DinoPromoteDialog)UIDialog.create("UI/DinoDialog/DinoPromoteDialog", this, new Vector3(0, -0.2f, -0.1f)); } return _dinoPromoteDialog; } }
    public WarriorSelectionDialog warriorSelectionDialog { get { if (_warriorSelectionDialog == null) { _warriorSelectionDialog = (WarriorSelectionDialog)UIDialog.create("UI/DinoDialog/WarriorSelection", this, new Vector3(0, -0.2f, -0.1f)); } return _warriorSelectionDialog; } }

    /// <summary>
    /// Full-screen collider, enabled only between startControlFlow and endControlFlow; taps and
    /// press ends on it turn exit on.
    /// </summary>
    public Collider2D collider2D { get; private set; }
    /// <summary>
    /// Object that receives the block handlers in initialize; enableBlocker moves it in front of
    /// the camera and disableBlocker parks it.
    /// </summary>
    public Transform blocker;
    /// <summary>
    /// Set from startControlFlow until endControlFlow; while it is true, open returns at once, so a
    /// second request during a flow is dropped rather than queued.
    /// </summary>
    private bool flowControlInAction = false;

    /// <summary>
    /// Must be called once before open. It finds the managers on scene objects named Managers and
    /// AnimationLayer, stretches the box collider to full screen, and leaves it disabled until a
    /// flow starts.
    /// </summary>
    public void initialize()
    {
        dbManager = DatabaseManager.getRuntime();
        tribalManager = GameObject.Find("Managers").GetComponent<TribalManager>();
        houseManager = GameObject.Find("Managers").GetComponent<HouseManager>();
        zooManager = GameObject.Find("Managers").GetComponent<ZooManager>();
        windowManager = WindowManager.getRuntime();
        cameraCtrl = CameraControl.getRuntime();
        animManager = GameObject.Find("AnimationLayer").GetComponent<AnimationManager>();

        UIEventListener.setToFullScreen(GetComponent<BoxCollider2D>());
        collider2D = GetComponent<Collider2D>();
        collider2D.enabled = false;
        var listener = GetComponent<UIEventListener>();
        // A tap or a press ending on the full-screen collider both count as exit, and each flow's
        // exit branch leaves its loop on it.
        listener.OnTapDelegateList += exit.turnOn;
        listener.OnPressEndDelegateList += exit.turnOn;

        // The blocker's listener receives the block handlers for touch start, press start, drag
        // start, tap, press end and deep press.
        listener = blocker.GetComponent<UIEventListener>();
        listener.OnTouchStartDelegateList += UIEventListener.blockTouchStartEvent;
        listener.OnPressStartDelegateList += UIEventListener.blockPressStartEvent;
        listener.OnDragStartDelegateList += UIEventListener.blockDragEvent;
        listener.OnTapDelegateList += UIEventListener.blockTapEvent;
        listener.OnPressEndDelegateList += UIEventListener.blockPressEndEvent;
        listener.OnDeepPressDelegateList += UIEventListener.blockDeepPressEvent;

        // The blocker starts parked; only the levelling branch moves it in front of the camera,
        // and it parks it again afterwards.
        disableBlocker();
    }

    /// <summary>
    /// param[0] selects the entry and the rest are cast per case, so a wrong type or a too-short
    /// array throws at the cast or index. dinoList expects an action, a DinoFilter, a description
    /// string and an ID array; promote expects a static ID and a bool. A null or empty param does
    /// nothing.
    /// </summary>
    public override void open(params object[] param)
    {
        if (flowControlInAction)
            return;

        if (param != null && param.Length > 0)
        {
            // The double cast accepts both a boxed int and a boxed DinoDialogEntry, because
            // unboxing an enum to its underlying int type is allowed.
            DinoDialogEntry entry = (DinoDialogEntry)(int)param[0];
            switch (entry)
            {
                case DinoDialogEntry.dinoList:
                    StartCoroutine(dinoListDialogFlowControl((DinoListDialog.DinoListDialogAction)(int)param[1], (DinoFilter)param[2], (string)param[3], (int[])param[4]));
                    break;
                case DinoDialogEntry.leveling:
                    StartCoroutine(dinoLevelingDialogFlowControl(param[1] as DinoDynamicInfoObject, (int[])param[2]));
                    break;
                case DinoDialogEntry.selectTribute:
                    StartCoroutine(selectTributeDialogFlowControl(param[1] as DinoDynamicInfoObject, (int[])param[2]));
                    break;
                case DinoDialogEntry.runeEdit:
                    StartCoroutine(runeEditDialogFlowControl(param[1] as DinoDynamicInfoObject));
                    break;
                case DinoDialogEntry.evolute:
                    StartCoroutine(dinoEvoluteDialogFlowControl(param[1] as Zoo));
                    break;
                case DinoDialogEntry.growing:
                    StartCoroutine(dinoGrowingDialogFlowControl(param[1] as Zoo));
                    break;
                case DinoDialogEntry.itemEdit:
                    StartCoroutine(itemEditDialogFlowControl(param[1] as DinoDynamicInfoObject));
                    break;
                case DinoDialogEntry.skinBrowser:
                    StartCoroutine(skinBrowserFlowControl((int)param[1], (int[])param[2]));
                    break;
                case DinoDialogEntry.skinEquip:
                    StartCoroutine(skinEquipDialogFlowControl(param[1] as Zoo));
                    break;
                case DinoDialogEntry.soulEquip:
                    // soulEquip passes param[1] on untyped; SoulEquipDialog.open takes it as
                    // object.
                    StartCoroutine(soulEquipDialogFlowControl(param[1]));
                    break;
                case DinoDialogEntry.promote:
                    StartCoroutine(dinoPromoteDialogFlowControl((int)param[1], (bool)param[2]));
                    break;
                case DinoDialogEntry.warriorEdit:
                    StartCoroutine(warriorSelectionDialogFlowControl(param[1] as DinoDynamicInfoObject));
                    break;
                // detail has no case, so it lands here and nothing opens.
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Resets the navigation triggers so a value left from the last flow cannot steer this one,
    /// marks a flow as active, enables the full-screen collider, hides the navigation bars and
    /// shows the camera filter at -5.
    /// </summary>
    private void startControlFlow()
    {
        next.reset();
        back.reset();
        exit.reset();
        flowControlInAction = true;
        collider2D.enabled = true;
        windowManager.hideNaviBars();
        cameraCtrl.showFilter(-5f);
    }

    /// <summary>
    /// Clears the flow state, then navigates by the first trigger found on, in the order next,
    /// back, exit. next reopens the last window entry as it stands, normally one a flow just added.
    /// back pops one entry before reopening, so the window below comes back. exit clears the stack
    /// and reopens only if something is still showing. The navigation bars return only when no
    /// window remains showing.
    /// </summary>
    private void endControlFlow()
    {
        flowControlInAction = false;
        collider2D.enabled = false;
        cameraCtrl.hideFilter();
        
        if (next.isOn()) 
        {
            windowManager.openLastDialog();
        }
        else if (back.isOn()) 
        {
            windowManager.popLastDialog();
            windowManager.openLastDialog();
        }
        else if (exit.isOn()) 
        {
            windowManager.clearStack();
            if (windowManager.isShowing()) 
            {
                windowManager.openLastDialog();
            }
        }

        if (!windowManager.isShowing())
        {
            windowManager.showNaviBars();
        }
    }
    
    /// <summary>
    /// Runs the dino list for info, selling, locating, buying space, confirming, back and exit. The
    /// list triggers are reset before the dialog opens so an earlier press is not replayed. The
    /// dialog gets the window manager's animation flag as its first argument.
    /// </summary>
    private IEnumerator dinoListDialogFlowControl(DinoListDialog.DinoListDialogAction action, DinoFilter dinoFilter, string desc, int[] selectedDinoIDs)
    {
        dinoInfo.reset();
        dinoListConfirm.reset();
        sellDino.reset();
        buyDinoPackage.reset();
        startControlFlow();
        dinoListDialog.open(windowManager.animationTrigger.isOn(), action, dinoFilter, desc, selectedDinoIDs);
        while (true)
        {
            if (dinoInfo.isOn())
            {
                // The info dialog is nested inside this flow. The filter moves to -6 behind it,
                // the flow waits until it finishes, and then the filter goes back to -5 before
                // polling resumes.
                DinoDynamicInfoObject dio = dinoListDialog.dinoInfo;
                cameraCtrl.showFilter(-6f);
                yield return StartCoroutine(dinoInfoDialog.open(dio));
                cameraCtrl.showFilter(-5f);
            }
            else if (sellDino.isOn())
            {
                // Selling acts on the first selected ID only.
                DinoDynamicInfoObject dio = dbManager.tribeInfo.dinos.Find(x => { return x.id == dinoListDialog.selectedDino[0]; });
                string dinoName = dbManager.localeString("dinos", dio.staticDataID, "name");
                int confirmResult = -1;
                bool equipped = false;

                // A dino counts as equipped if any slot in equipDinoIds is positive; zero and
                // negative slots are treated as empty.
                foreach (int equipedId in dio.equipDinoIds)
                {
                    if (equipedId > 0)
                    {
                        equipped = true;
                        break;
                    }
                }

                // Four prompts cover the two flags: confirm4 when the dino is equipped and in a
                // zoo, confirm3 when equipped only, confirm1 when in a zoo only, and confirm2 when
                // neither. The dino name is substituted into each.
                if (equipped && dio.dinoZooID > 0)
                {
                    yield return StartCoroutine(SystemDialog.yesNoDialog(string.Format(dbManager.localeString("dialogs", "dinoInfo", "release", "confirm4"), dinoName), (x) => { confirmResult = x; }, string.Empty, string.Empty));
                }
                else if (equipped)
                {
                    yield return StartCoroutine(SystemDialog.yesNoDialog(string.Format(dbManager.localeString("dialogs", "dinoInfo", "release", "confirm3"), dinoName), (x) => { confirmResult = x; }, string.Empty, string.Empty));
                }
                else if (dio.dinoZooID > 0)
                {
                    yield return StartCoroutine(SystemDialog.yesNoDialog(string.Format(dbManager.localeString("dialogs", "dinoInfo", "release", "confirm1"), dinoName), (x) => { confirmResult = x; }, string.Empty, string.Empty));
                }
                else
                {
                    yield return StartCoroutine(SystemDialog.yesNoDialog(string.Format(dbManager.localeString("dialogs", "dinoInfo", "release", "confirm2"), dinoName), (x) => { confirmResult = x; }, string.Empty, string.Empty));
                }

                // Only a yes (1) releases the dino. Local state is cleared first, and the server
                // release is started without being awaited, so the list refresh does not wait on
                // the network.
                if (confirmResult == 1)
                {
                    if (dio.dinoZooID > 0)
                    {                        
                        // Empties the zoo whose id matches the dino's dinoZooID.
                        zooManager.zoos.Find(x => { return x.id == dio.dinoZooID;} ).removeDino();
                    }
                    if (equipped)
                    {
                        dio.releaseSoul(); 
                    }
                    dio.releaseVillager();
                    dbManager.tribeInfo.dinos.Remove(dio);
                    StartCoroutine(DBCreleaseDinoExt.releaseDino(dbManager, dio.id));
                    // The selection is cleared because its first entry now refers to a removed
                    // dino.
                    dinoListDialog.selectedDino.Clear();
                    dinoListDialog.updateInfo();
                }
            }
            else if (locateDino.isOn())
            {
                // Locating tries, in order: the dino's zoo, the house of chiefs when isInHOC is
                // set, a tower found by getHouseBySoul with the dino id, and finally a dino that
                // equips it. The first hit pushes a window entry and leaves through next.
                DinoDynamicInfoObject dio = dbManager.tribeInfo.dinos.Find(x => { return x.id == dinoListDialog.selectedDino[0]; });
                Zoo zoo = zooManager.zoos.Find(x => { return x.id == dio.dinoZooID; });
                if (zoo != null)
                {
                    windowManager.Add("houseDialogs", zoo);
                    next.turnOn();
                    break;
                }
                HouseOfChiefs hoc = houseManager.houseOfChiefs;
                if (hoc != null && dio.isInHOC)
                {
                    windowManager.Add(WindowManager.Portal.houseOfChiefs);
                    next.turnOn();
                    break;
                }
                Tower house = houseManager.getHouseBySoul(dio.id);
                if (house != null)
                {
                    windowManager.Add("houseDialogs", house);
                    next.turnOn();
                    break;
                }

                DinoDynamicInfoObject parent = null;
                // Scans every tribe dino's equipDinoIds for this id; the inner break only leaves
                // the slot loop of the current candidate.
                foreach (DinoDynamicInfoObject candidate in tribalManager.tribe.dinos)
                {
                    foreach (int childID in candidate.equipDinoIds)
                    {
                        if (childID == dio.id)
                        {
                            parent = candidate;
                            break;
                        }
                    }
                }
                if (parent != null)
                {
                    string dinoName = dbManager.localeString("dinos", dio.staticDataID, "name");
                    string parentName = dbManager.localeString("dinos", parent.staticDataID, "name");

                    // A parent in a zoo with a positive discoverId gets the onExploreDino message;
                    // a parent in a zoo otherwise opens that zoo. A parent with no zoo gets the
                    // onBackpackDino message. If no parent is found, the branch ends and polling
                    // continues.
                    if (parent.dinoZooID > 0)
                    {
                        if (parent.discoverId > 0)
                        {
                            yield return StartCoroutine(SystemDialog.confirmDialog(string.Format(dbManager.localeString("dialogs", "dinoInfo", "onExploreDino"), dinoName, parentName), string.Empty));
                        }
                        else
                        {
                            zoo = zooManager.zoos.Find (x => { return x.id == parent.dinoZooID; });
                            windowManager.Add("houseDialogs", zoo);
                            next.turnOn();
                            break;
                        }
                    }
                    else
                    {
                        yield return StartCoroutine(SystemDialog.confirmDialog(string.Format(dbManager.localeString("dialogs", "dinoInfo", "onBackpackDino"), dinoName, parentName), string.Empty));
                    }
                }
                    
            }            
            else if (buyDinoPackage.isOn())
            {
                // Buying space is refused at dinoSpaceUpperLimit. When soulgems fall short, a yes
                // leads to the cash store; otherwise the space is charged after confirmation.
                // Example: limit 200, growth 10, cost 50 → limit becomes 210 and soulgems drop by
                // 50.
                if (dbManager.tribeInfo.dinoLimit >= dbManager.dinoSpaceUpperLimit)
                {
                    yield return StartCoroutine(SystemDialog.confirmDialog(dbManager.localeString("dialogs", "shop", "gotDinoPackageLimit"), string.Empty));
                }
                else if (dbManager.tribeInfo.soulGem < dbManager.dinoSpaceCost)
                {
                    int ok = -1;
                    yield return StartCoroutine(SystemDialog.yesNoDialog(string.Format(dbManager.localeString("dialogs", "notEnoughSoulGem"), dbManager.dinoSpaceCost, dbManager.tribeInfo.soulGem), (x) => { ok = x; }, string.Empty, string.Empty));
                    if (ok == 1)
                    {
                        windowManager.Add("storeDialogs", StoreDialogs.StoreDialogEntry.cashStore);
                        next.turnOn();
                        break;
                    }
                }
                else
                {
                    int ok = -1;
                    yield return StartCoroutine(SystemDialog.confirmSpendSoulgemDialog(dbManager.localeString("dialogs", "shop", "confirmBuyDinoPackage"), dbManager.dinoSpaceCost, (x) => { ok = x; }, string.Empty));
                    if (ok == 1)
                    {
                        // Local values change before the server request, which is not awaited; the
                        // store-event UI is awaited with the amount spent.
                        dbManager.tribeInfo.soulGem -= dbManager.dinoSpaceCost;
                        dbManager.tribeInfo.dinoLimit += dbManager.dinoSpaceGrowthAmount;
                        StartCoroutine(DBCaddDinoLimitExt.addDinoLimit(dbManager));
                        dinoListDialog.updateInfo();

                        yield return StartCoroutine(dbManager.shop.updateStoreEventWithUI(false, dbManager.dinoSpaceCost));
                    }                    
                }
            }
            else if (dinoListConfirm.isOn())
            {
                // Confirm only ends the loop. None of next, back or exit is set, so endControlFlow
                // makes no stack change; selectTributeDialogFlowControl waits on
                // dinoListDialog.result instead.
                break;                
            }
            else if (back.isOn())
            {
                // back is turned on again before leaving, so endControlFlow's back check takes the
                // pop-and-reopen path; the same pattern repeats in every flow below.
                back.turnOn();
                break;
            }
            else if (exit.isOn())
            {
                exit.turnOn();
                break;
            }
            // One poll per frame; branches that do not break come through here before the next
            // check.
            yield return null;
        }

        dinoListDialog.close();
        endControlFlow();
    }

    /// <summary>
    /// Runs the levelling screen for targetDinoInfo, consuming the dinos in tributeDinoIDs. A
    /// successful levelling does not end the flow; the dialog is reopened with the updated dino and
    /// an empty tribute list.
    /// </summary>
    private IEnumerator dinoLevelingDialogFlowControl(DinoDynamicInfoObject targetDinoInfo, int[] tributeDinoIDs)
    {            
        startControlFlow();
        dinoLevelingDialog.open(windowManager.animationTrigger.isOn(), targetDinoInfo, tributeDinoIDs);
        while (true)
        {
            if (selectTributeDino.isOn())
            {
                // Tribute selection is pushed as a new entry carrying the current target and IDs,
                // and next makes endControlFlow open the last entry.
                windowManager.Add("dinoDialogs", DinoDialogEntry.selectTribute, targetDinoInfo, tributeDinoIDs);
                next.turnOn();
                break;
            }

            if (confirmLeveling.isOn())
            {                 
                // Resolves each tribute ID to its tribe entry. It collects the zoos holding
                // tributes and flags whether any tribute equips other dinos or carries a rune
                // battle item.
                DinoDynamicInfoObject[] tributeDinos = new DinoDynamicInfoObject[tributeDinoIDs.Length];
                List<Zoo> equippedZoos = new List<Zoo>();
                int result = -1;
                bool hasEquipChild = false;
                bool hasEquipRuneBattleItem = false;

                for (int i = 0; i < tributeDinoIDs.Length; i++)
                {
                    // The lambda runs inside Find, so it reads the current value of i.
                    tributeDinos[i] = dbManager.tribeInfo.dinos.Find(x => { return x.id == tributeDinoIDs[i];});
                    if (tributeDinos[i].dinoZooID > 0)
                    {
                        equippedZoos.Add(tribalManager.zooManager.zoos.Find(x => { return x.id == tributeDinos[i].dinoZooID; }));
                    }
                    foreach (int childID in tributeDinos[i].equipDinoIds) 
                    {
                        if (childID > 0)
                        {
                            hasEquipChild = true;
                            break;
                        }
                    }
                    if (tributeDinos[i].isEquippingRuneBattleItem())
                    {
                        hasEquipRuneBattleItem = true;
                    }
                }

                // Each warning is a yes/no prompt. A no (0) returns to polling without levelling;
                // any other answer lets the checks continue.
                if (hasEquipRuneBattleItem)
                {
                    yield return StartCoroutine(SystemDialog.yesNoDialog(
                        dbManager.localeString("dialogs", "leveling", "hint6"), 
                        (x) => { result = x; }, 
                        string.Empty, 
                        string.Empty)); 
                    if (result == 0)
                        continue;
                }
                // These warnings appear only after the tutorial is finished, and at most one is
                // shown, chosen in order: no experience gained; soul experience spent while
                // soulLevel already equals the static starLevel; wasted experience; wasted soul
                // experience. Example: expGain 0 shows noLevelingWarning even if soul experience
                // would be wasted.
                if (dbManager.missionCenter.isTutorialFinished())
                {
                    if (dinoLevelingDialog.expGain <= 0)
                    {
                        yield return StartCoroutine(SystemDialog.yesNoDialog(
                            dbManager.localeString("dialogs", "leveling", "noLevelingWarning"), 
                            (x) => { result = x; }, 
                            string.Empty, 
                            string.Empty)); 
                    }
                    else if (dinoLevelingDialog.expGain > 0 && dinoLevelingDialog.soulExpGain > 0 && 
                        (dbManager.dinoSettings[dinoLevelingDialog.targetDino.staticDataID].starLevel == dinoLevelingDialog.targetDino.soulLevel))
                    {
                        yield return StartCoroutine(SystemDialog.yesNoDialog(
                            dbManager.localeString("dialogs", "leveling", "noSoulLevelingWarning"), 
                            (x) => { result = x; }, 
                            string.Empty, 
                            string.Empty)); 
                    }
                    else if (dinoLevelingDialog.expGain > 0 && dinoLevelingDialog.alteredDino.wasteExp > 0)
                    {
                        yield return StartCoroutine(SystemDialog.yesNoDialog(
                            dbManager.localeString("dialogs", "leveling", "wasteLevelingWarning"), 
                            (x) => { result = x; }, 
                            string.Empty, 
                            string.Empty)); 
                    }
                    else if (dinoLevelingDialog.soulExpGain > 0 && dinoLevelingDialog.alteredDino.wasteSoulExp > 0)
                    {
                        yield return StartCoroutine(SystemDialog.yesNoDialog(
                            dbManager.localeString("dialogs", "leveling", "wasteSoulLevelingWarning"), 
                            (x) => { result = x; }, 
                            string.Empty, 
                            string.Empty)); 
                    }
                    if (result == 0)
                        continue;
                }

                // Hints about what the tributes are attached to: hint5 when they both sit in zoos
                // and equip others, hint4 for equipping only, hint3 for zoos only. With no hint,
                // confirmResult stays -1 and levelling proceeds.
                int confirmResult = -1;
                if (equippedZoos.Count > 0 && hasEquipChild)
                {
                    yield return StartCoroutine(SystemDialog.yesNoDialog(
                        dbManager.localeString("dialogs", "leveling", "hint5"), 
                        (r) => { confirmResult = r; }, 
                        string.Empty, 
                        string.Empty));                    
                }
                else if (hasEquipChild)
                {
                    yield return StartCoroutine(SystemDialog.yesNoDialog(
                        dbManager.localeString("dialogs", "leveling", "hint4"), 
                        (r) => { confirmResult = r; }, 
                        string.Empty, 
                        string.Empty));
                }
                else if (equippedZoos.Count > 0)
                {
                    yield return StartCoroutine(SystemDialog.yesNoDialog(
                        dbManager.localeString("dialogs", "leveling", "hint3"), 
                        (r) => { confirmResult = r; }, 
                        string.Empty, 
                        string.Empty));
                }
                if (confirmResult == 0)
                    continue;

                // Payment uses coins whenever they cover the cost and only otherwise falls back to
                // soulgems priced by getSoulgemCost. Example: cost 1000 with 800 coins takes the
                // soulgem path. If soulgems are also short, a yes opens the cash store and any
                // other answer ends this attempt.
                int cost = dinoLevelingDialog.cost;
                int soulgemCost = dbManager.getSoulgemCost(cost);
                int purchaseType = (int)DatabaseManager.PayType.Coin;

                if (dbManager.tribeInfo.coin >= cost)
                {
                    purchaseType = (int)DatabaseManager.PayType.Coin;
                }
                else if (dbManager.tribeInfo.soulGem < soulgemCost)
                {
                    yield return StartCoroutine(SystemDialog.yesNoDialog(
                        string.Format(dbManager.localeString("dialogs", "notEnoughCoinNorSoulgem"), soulgemCost, dbManager.tribeInfo.soulGem), 
                        (x) => { result = x; }, 
                        string.Empty, 
                        string.Empty));
                    if (result == 1)
                    {
                        windowManager.Add("storeDialogs", StoreDialogs.StoreDialogEntry.cashStore);
                        next.turnOn();
                        break;
                    }
                    // Declining the store keeps the levelling screen open for another try.
                    continue;
                }
                else
                {                    
                    yield return StartCoroutine(SystemDialog.confirmSpendSoulgemDialog(dbManager.localeString("dialogs", "confirmDinoLevelingWithSoulgem"), soulgemCost, (x) => { result = x; }, string.Empty));
                    if (result == 1)
                    {
                        purchaseType = (int)DatabaseManager.PayType.Soulgem;
                    }
                    else
                    {
                        continue;
                    }
                }

                // The server levelling request is awaited behind the connecting splash before any
                // local data changes.
                SystemDialog.showConnectingSplash(0);
                yield return StartCoroutine(DBClevelingDinoExt.levelingDino(dbManager, targetDinoInfo.id, tributeDinoIDs, purchaseType));

                // Soul-experience mission progress counts only the useful part: soulExpGain 500
                // with wasteSoulExp 120 adds 380.
                dbManager.missionCenter.updateMissionProgress(MissionCenter.MissionGroup.dailyOrderCraftDino, 1);
                dbManager.missionCenter.updateMissionProgress(MissionCenter.MissionGroup.newbieDinoSoulExp, dinoLevelingDialog.soulExpGain - dinoLevelingDialog.alteredDino.wasteSoulExp);

                // The filter and dialog are removed and the blocker is placed in front of the
                // camera while the animation plays. expGain and soulExpGain are still read from
                // the closed dialog afterwards.
                cameraCtrl.hideFilter();
                dinoLevelingDialog.close();
                enableBlocker();
                yield return StartCoroutine(animManager.dinoLevelingAnim.play(targetDinoInfo.id, tributeDinos, dinoLevelingDialog.expGain, dinoLevelingDialog.soulExpGain));

                // The chosen currency is deducted only after the animation; a soulgem payment also
                // awaits the store-event UI with the filter shown again.
                if (purchaseType == (int)DatabaseManager.PayType.Coin)
                {
                    dbManager.tribeInfo.coin -= cost;
                }
                else
                {
                    dbManager.tribeInfo.soulGem -= soulgemCost;
                    cameraCtrl.showFilter(-5f);
                    yield return StartCoroutine(dbManager.shop.updateStoreEventWithUI(false, soulgemCost));
                }

                // Tribal experience grows per tribute: an event value of 20 with three tributes
                // adds 60.
                dbManager.tribeInfo.tribalExp += dbManager.eventExp[(int)DatabaseManager.EventType.upgradeDino] * tributeDinoIDs.Length;

                // The target's slot in the tribe list is found by reference and replaced with the
                // result of Dino.gainExp.
                int vectorPos = dbManager.tribeInfo.dinos.FindIndex(x => x == targetDinoInfo);
                dbManager.tribeInfo.dinos[vectorPos] = Dino.gainExp(targetDinoInfo, dbManager.dinoSettings[targetDinoInfo.staticDataID], dbManager, dinoLevelingDialog.expGain, dinoLevelingDialog.soulExpGain);

                //update overworld data
                Dino overworldTargetDino = tribalManager.zooManager.zoos.Find(x => 
                    {
                        return x.dino != null && x.dino.id == targetDinoInfo.id;
                    }).dino;
                // The zoo dino with the target's id receives the new data, and its dynamicData
                // becomes the target for the reopened dialog.
                overworldTargetDino.updateDynamicData(dbManager.tribeInfo.dinos[vectorPos]);

                // Consumed tributes release their soul and villager links and leave the tribe
                // list; the zoos that held them are then emptied.
                for (int i = 0; i < tributeDinos.Length; i++) 
                {
                    tributeDinos[i].releaseSoul();
                    tributeDinos[i].releaseVillager();
                    dbManager.tribeInfo.dinos.Remove(tributeDinos[i]);
                }

                for (int i = 0; i < equippedZoos.Count; i++)
                {
                    equippedZoos[i].removeDino();
                }

                // The flow restarts on the same target with no tributes. The current window entry
                // is replaced by a fresh leveling entry, the dialog reopens with animation on, and
                // the blocker is parked again.
                tributeDinoIDs = new int[0];
                targetDinoInfo = overworldTargetDino.dynamicData;            
                dbManager.missionCenter.updateMissionProgress();

                cameraCtrl.showFilter(-5f);
                // A waiting mission tutorial, if present, is released through its
                // breakWindowWaiting trigger.
                if (SLGgameManager.getRuntime().missionTutorialTutor != null)
                {
                    SLGgameManager.getRuntime().missionTutorialTutor.breakWindowWaiting.turnOn();
                }

                yield return new WaitForSeconds(0.1f);

                windowManager.popLastDialog();
                windowManager.Add("dinoDialogs", DinoDialogEntry.leveling, targetDinoInfo, tributeDinoIDs);
                dinoLevelingDialog.open(true, targetDinoInfo, tributeDinoIDs);
                disableBlocker();
            }
            else if (back.isOn())
            {
                back.turnOn();
                break;
            }
            else if (exit.isOn())
            {
                exit.turnOn();
                break;
            }

            yield return null;
        }

        dinoLevelingDialog.close();
        endControlFlow();
    }

    /// <summary>
    /// Opens the dino list in select5 mode with the notLocked, undiscoverying, unequipped and
    /// notInHOC filters, then waits each frame until dinoListDialog.result leaves -1. It does not
    /// call startControlFlow itself.
    /// </summary>
    private IEnumerator selectTributeDialogFlowControl(DinoDynamicInfoObject targetDino, int[] selectedDinoIDs)
    {
        DinoFilter dinoFilter = new DinoFilter(DinoFilterType.notLocked, 
                                               DinoFilterType.undiscoverying, 
                                               DinoFilterType.unequipped,
                                               DinoFilterType.notInHOC);
        // tabuIDs keeps the target dino out of its own tribute list.
        dinoFilter.tabuIDs.Add(targetDino.id);

        windowManager.open("dinoDialogs", 
                            DinoDialogEntry.dinoList, 
                            DinoListDialog.DinoListDialogAction.select5, 
                            dinoFilter, 
                            dbManager.localeString("dialogs", "dinoList", "selectDino"), 
                            selectedDinoIDs);
        windowManager.popLastDialog();

        while (true)
        {
            if (dinoListDialog.result != -1)
            {
                break;
            }
            yield return null;
        }

        // Only a result of 1 continues: two stack entries are popped and the levelling entry is
        // opened with the new selection. Any other result ends the coroutine with no further
        // navigation.
        if (dinoListDialog.result == 1)
        {
            windowManager.popLastDialog();
            windowManager.popLastDialog();

            // ToArray copies the selection, so the levelling flow gets an array separate from the
            // list the dialog keeps editing.
            int[] newestSelectedDino = dinoListDialog.selectedDino.ToArray();
            windowManager.open("dinoDialogs", 
                                DinoDialogEntry.leveling, 
                                targetDino,
                                newestSelectedDino);
        }
    }

    /// <summary>
    /// Rune changes are handled inside the dialog; this flow only handles the shop link and
    /// closing.
    /// </summary>
    private IEnumerator runeEditDialogFlowControl(DinoDynamicInfoObject targetDino)
    {
        gotoShop.reset();
        startControlFlow();
        runeEditDialog.open(windowManager.animationTrigger.isOn(), targetDino);
        while (true)
        {
            if (gotoShop.isOn())
            {                
                windowManager.Add("storeDialogs", StoreDialogs.StoreDialogEntry.cashStore);
                next.turnOn();
                break;
            }
            else if (back.isOn())
            {
                back.turnOn();
                break;
            }
            else if (exit.isOn())
            {
                exit.turnOn();
                break;
            }
            yield return null;
        }

        runeEditDialog.close();
        endControlFlow();
    }

    /// <summary>
    /// The server evolution is awaited first. The evolved form is then marked in the dino book if
    /// it is new, the animation plays, relic costs leave the backpack, tribal experience is granted
    /// and stamina is refilled, and the flow exits through back.
    /// </summary>
    private IEnumerator dinoEvoluteDialogFlowControl(Zoo target)
    {
        confirmEvolute.reset();
        startControlFlow();
        dinoEvoluteDialog.open(windowManager.animationTrigger.isOn(), target.dino);
        while (true)
        {
            if (confirmEvolute.isOn())
            {
                SystemDialog.showConnectingSplash(0);
                yield return StartCoroutine(DBCevolutionDinoExt.evolutionDino(dbManager, target.dino.id));

                bool newCollected = false;
                // newCollected is true only when evoID was not yet marked in dinoBookList; the
                // animation receives it.
                if (!dbManager.dinoBookList[target.dino.evoID])
                {
                    dbManager.dinoBookList[target.dino.evoID] = true;
                    newCollected = true;
                    dbManager.missionCenter.updateMissionProgress();
                }

                cameraCtrl.hideFilter();
                dinoEvoluteDialog.close();
                yield return StartCoroutine(animManager.dinoEvolutingAnim.play(target.dino.id, newCollected));
                // Relic requirements are looked up by target.dino.starLevel after the server call
                // and animation. Relic slot i maps to item type boneRelic + i. Example: a
                // requirement of 3 against 5 held leaves 2; a requirement of 5 against 5 removes
                // the backpack entry.
                DinoEvoluteRequirement requirements = dbManager.dinoEvoluteRequirements[target.dino.starLevel];
                for (int i = 0; i < (int)EvoluteItemType.enumMax; i++)
                {
                    if (requirements.relics[i] > 0)
                    {
                        ItemInfoObject item = dbManager.tribeInfo.backpack.Find(x => { return x.type == (int)DatabaseManager.ItemType.boneRelic + i; });
                        item.amount -= requirements.relics[i]; 
                        if (item.amount <= 0)
                        {
                            dbManager.tribeInfo.backpack.Remove(item);
                        }
                    }
                }
                tribalManager.gainExp(DatabaseManager.EventType.evoluteDino);

                DinoDynamicInfoObject dio = dbManager.tribeInfo.dinos.Find(x => { return x.id == target.dino.id; });
                // Evolution sets stamina to the maximum and restarts healing from now.
                dio.staminaBase = dbManager.dinoMaxStamina;
                dio.startHealingTime = DatabaseManager.now;

                // Success leaves through back, so endControlFlow pops this entry and reopens the
                // previous window.
                back.turnOn();
                break;
            }
            else if (back.isOn())
            {
                back.turnOn();
                break;
            }
            else if (exit.isOn())
            {
                exit.turnOn();
                break;
            }
            yield return null;
        }

        dinoEvoluteDialog.close();
        endControlFlow();
    }

    private IEnumerator dinoGrowingDialogFlowControl(Zoo target)
    {
        startControlFlow();
        dinoGrowingDialog.open(windowManager.animationTrigger.isOn(), target.dino);
        while (true)
        {
            if (confirmGrowing.isOn())
            {
                // The required item type comes from the zoo type and the current cap in tens.
                // Example: curLevelCap 30 and dinoZooType 2 → levelThres ceil(3.0) = 3 and item
                // 500 + 10 + 3 = 513; a cap of 25 also rounds up to 3.
                int levelThres = Mathf.CeilToInt(target.dino.curLevelCap / 10.0f);
                int requiredItemID = 500 + (target.dino.dinoZooType - 1) * 10 + levelThres;
                ItemInfoObject item = dbManager.tribeInfo.backpack.Find(x => { return x.type == requiredItemID; });

                SystemDialog.showConnectingSplash(0);
                // The server request is started but not awaited; the animation runs meanwhile, and
                // the item count and cap change locally after it.
                StartCoroutine(DBCoverfulfillDinoExt.growingDino(dbManager, target.dino.id));

                cameraCtrl.hideFilter();
                dinoGrowingDialog.close();
                yield return StartCoroutine(animManager.dinoGrowingAnim.play(target.dino.id, item.type));

                item.amount--;
                // Each growth raises the level cap by 10, matching the tens step used for
                // levelThres.
                target.dino.curLevelCap += 10;

                back.turnOn();
                break;
            }
            else if (back.isOn())
            {
                back.turnOn();
                break;
            }
            else if (exit.isOn())
            {
                exit.turnOn();
                break;
            }
            yield return null;
        }

        dinoGrowingDialog.close();
        endControlFlow();
    }

    private IEnumerator itemEditDialogFlowControl(DinoDynamicInfoObject targetDino)
    {
        purchaseSlot.reset();
        startControlFlow();
        itemEditDialog.open(windowManager.animationTrigger.isOn(), targetDino);
        while (true)
        {
            if (purchaseSlot.isOn())
            {
                // Counts the locked slots among the three battle item slots; -2 marks a locked
                // slot, and an unlocked one becomes -1.
                int lockedCount = 0;
                for (int i = 0; i < 3; i++)
                {
                    if (targetDino.battleItems[i] == -2)
                        lockedCount ++;
                }

                if (lockedCount == 0)
                    continue;

                int ok = -1;
                // The cost index is the number of slots already unlocked. Example: two locked →
                // index 1; three locked → index 0.
                int cost = dbManager.dinoBackpackSlotCost[3 - lockedCount];

                if (dbManager.tribeInfo.soulGem < cost)
                {
                    yield return StartCoroutine(SystemDialog.yesNoDialog(string.Format(
                        dbManager.localeString("dialogs", "notEnoughSoulGem"), cost, dbManager.tribeInfo.soulGem), (x) => { ok = x; }, string.Empty, string.Empty));
                    if (ok == 1)
                    {
                        windowManager.Add("storeDialogs", StoreDialogs.StoreDialogEntry.cashStore);
                        next.turnOn();
                        break;
                    }
                }
                else
                {
                    yield return StartCoroutine(SystemDialog.confirmSpendSoulgemDialog(dbManager.localeString("dialogs", "battleItem", "comfirmUnlock"), cost,
                                                                                       (x) => { ok = x;}, string.Empty));

                    if (ok == 1)
                    {
                        // Only the first locked slot in order is unlocked per purchase.
                        for (int i = 0; i < 3; i++)
                        {
                            if (targetDino.battleItems[i] == -2)
                            {
                                targetDino.battleItems[i] = -1;
                                break;
                            }
                        }
                        dbManager.tribeInfo.soulGem -= cost;

                        yield return StartCoroutine(dbManager.shop.updateStoreEventWithUI(false, cost));

                        // The server call is started after the store-event UI finishes and is not
                        // awaited; newSlot then updates the dialog.
                        StartCoroutine(DBCbuyDinoBackpackExt.buyDinoBackpack(dbManager, targetDino.id));

                        itemEditDialog.newSlot();
                    }
                }
            }
            else if (back.isOn())
            {
                back.turnOn();
                break;
            }
            else if (exit.isOn())
            {
                exit.turnOn();
                break;
            }
            yield return null;
        }

        itemEditDialog.close();
        endControlFlow();
    }

    private IEnumerator skinBrowserFlowControl(int skinID, int[] series)
    {
        purchaseSkin.reset();
        startControlFlow();
        skinBrowserDialog.open(windowManager.animationTrigger.isOn(), skinID, series);
        while(true)
        {
            if (purchaseSkin.isOn())
            {
                // Prices the centered skin. When currentSalingState is 2, the discount fraction
                // applies and the result is floored. Example: cost 120 with discount 0.25 → 90;
                // cost 99 with discount 0.3 → floor(69.3) = 69.
                DinoSkinStaticInfoObject data = dbManager.dinoSkinsStatic[skinBrowserDialog.centeredSkinID];
                int cost = data.cost;
                if (skinBrowserDialog.currentSalingState == 2)
                {
                    cost = (int)Mathf.Floor(cost * (1 - data.discount));
                }

                if (dbManager.tribeInfo.soulGem < cost)
                {
                    int ok = -1;
                    yield return StartCoroutine(SystemDialog.yesNoDialog(string.Format(
                        dbManager.localeString("dialogs", "notEnoughSoulGem"), cost, dbManager.tribeInfo.soulGem), (x) => { ok = x; }, string.Empty, string.Empty));
                    if (ok == 1)
                    {
                        windowManager.Add("storeDialogs", StoreDialogs.StoreDialogEntry.cashStore);
                        next.turnOn();
                        break;
                    }
                }
                else
                {
                    int ok = -1;
                    // The literal text {0} is substituted for the first placeholder, so the result
                    // still contains a {0}. The skin name key is its id padded to five digits,
                    // e.g. 42 → 00042.
                    string name = string.Format(dbManager.localeString("dialogs", "skinBrowser", "purchaseConfirm"),
                        "{0}",
                        dbManager.localeString("dinoSkins", data.id.ToString("00000"), "name"));
                    
                    yield return StartCoroutine(SystemDialog.confirmSpendSoulgemDialog(name, cost, 
                        (x) => { ok = x; }, dbManager.localeString("dialogs", "skinBrowser", "purchaseHint")));

                    if (ok == 1)
                    {                        
                        // Ownership and the gem balance change locally before the server call,
                        // which is not awaited.
                        dbManager.possessDinoSkinsList.Add(data.id);
                        dbManager.tribeInfo.soulGem -= cost;
                        StartCoroutine(DBCbuyDinoSkinExt.buyDinoSkin(dbManager, data.id));

                        yield return StartCoroutine(dbManager.shop.updateStoreEventWithUI(false, cost));

                        skinBrowserDialog.updateInfo();
                        // The browser is refreshed and recentered on the purchased skin.
                        skinBrowserDialog.setCenteredSkin(data.id, skinBrowserDialog.centeredStaticID);

                        dbManager.missionCenter.updateMissionProgress();
                    }
                }
            }
            else if (back.isOn())
            {
                back.turnOn();
                break;
            }
            else if (exit.isOn())
            {
                exit.turnOn();
                break;
            }
            yield return null;
        }

        skinBrowserDialog.close();
        endControlFlow();
    }

    private IEnumerator skinEquipDialogFlowControl(Zoo zoo)
    {
        equipSkin.reset();
        startControlFlow();
        skinEquipDialog.open(windowManager.animationTrigger.isOn(), zoo.dino);
        while(true)
        {
            if (equipSkin.isOn())
            {
                // Equipping writes the skin locally, notifies the server without waiting, and
                // rebuilds the zoo's dino so the new skin shows.
                zoo.dino.dynamicData.curSkin = skinEquipDialog.centeredSkin;
                skinEquipDialog.setCenteredSkin(skinEquipDialog.centeredSkin);
                StartCoroutine(DBCchangeDinoSkinExt.changeDinoSkin(dbManager, zoo.dino.id, skinEquipDialog.centeredSkin));
                // The id is saved before removeDino because createDino needs it to rebuild the
                // same dino.
                int dinoID = zoo.dino.id;
                zoo.removeDino();
                yield return StartCoroutine(zoo.createDino(dinoID));
            }
            else if (back.isOn())
            {
                back.turnOn();
                break;
            }
            else if (exit.isOn())
            {
                exit.turnOn();
                break;
            }
            yield return null;
        }

        skinEquipDialog.close();
        endControlFlow();
    }

    /// <summary>
    /// Handles buying an equipment slot and paying to skip the equip cooldown. The dialog's
    /// unlockFroMission and cancelUnlockFroMission triggers are reset here and turned on depending
    /// on whether a slot purchase is confirmed.
    /// </summary>
    private IEnumerator soulEquipDialogFlowControl(object target)
    {
        setRecommend.reset();
        buySoulSlot.reset();
        speedUpEquipCD.reset();
        soulEquipDialog.cancelUnlockFroMission.reset();
        soulEquipDialog.unlockFroMission.reset();
        startControlFlow();
        soulEquipDialog.open(windowManager.animationTrigger.isOn(), target);
        while (true)
        {
            if (buySoulSlot.isOn())
            {
                // Slot cost is indexed first by the dialog's targetType, then by its purchasedSlot
                // count.
                int cost = dbManager.equipDinoSlotCost[soulEquipDialog.targetType][soulEquipDialog.purchasedSlot];
                if (dbManager.tribeInfo.soulGem < cost)
                {
                    int ok = -1;
                    yield return StartCoroutine(SystemDialog.yesNoDialog(string.Format(
                        dbManager.localeString("dialogs", "notEnoughSoulGem"), cost, dbManager.tribeInfo.soulGem), (x) => { ok = x; }, string.Empty, string.Empty));
                    if (ok == 1)
                    {
                        windowManager.Add("storeDialogs", StoreDialogs.StoreDialogEntry.cashStore);
                        next.turnOn();
                        break;
                    }
                }
                else 
                {
                    int ok = -1;
                    yield return StartCoroutine(SystemDialog.confirmSpendSoulgemDialog (
                        dbManager.localeString("dialogs", "soulEquip", "confirmUnlock"), cost, (x) => { ok = x; }, string.Empty));

                    if (ok == 1)
                    {
                        soulEquipDialog.unlockFroMission.turnOn();
                        dbManager.tribeInfo.soulGem -= cost;
                        // Setting the slot to -1 opens it locally before the server call, then
                        // show redraws the dialog.
                        soulEquipDialog.targetSoulList[soulEquipDialog.purchasedSlot] = -1;
                        StartCoroutine(DBCbuyEquipDinoSlotExt.buyEquipDinoSlot (dbManager, soulEquipDialog.targetType, soulEquipDialog.targetID));
                        soulEquipDialog.show();
                    }
                    else
                    {
                        soulEquipDialog.cancelUnlockFroMission.turnOn();
                    }
                }
            }
            else if (speedUpEquipCD.isOn())
            {
                DinoDynamicInfoObject dio = dbManager.tribeInfo.dinos.Find(x => { return x.id == soulEquipDialog.speedUpDinoID; });

                // The remaining cooldown in milliseconds is the cooldown end minus now, converted
                // to TimeSpan ticks (10,000 per millisecond) for speedUpSoulGemRate. Example:
                // 90,000 ms left → 900,000,000 ticks = 90 seconds.
                long leftTime = dio.startEquipCDTime + dbManager.equipDinoCD - DatabaseManager.now;
                int cost = DatabaseManager.speedUpSoulGemRate(new System.TimeSpan(leftTime * System.TimeSpan.TicksPerMillisecond));

                if (dbManager.tribeInfo.soulGem < cost)
                {
                    int ok = -1;
                    yield return StartCoroutine(SystemDialog.yesNoDialog(string.Format(
                        dbManager.localeString("dialogs", "notEnoughSoulGem"), cost, dbManager.tribeInfo.soulGem), (x) => { ok = x; }, string.Empty, string.Empty));
                    if (ok == 1)
                    {
                        windowManager.Add("storeDialogs", StoreDialogs.StoreDialogEntry.cashStore);
                        next.turnOn();
                        break;
                    }
                }
                else 
                {
                    int ok = -1;
                    yield return StartCoroutine(SystemDialog.confirmSpendSoulgemDialog(
                        dbManager.localeString("dialogs", "soulEquip", "confirmSpeedUpCD"), cost, (x) => { ok = x; }, string.Empty));

                    if (ok == 1)
                    {
                        dbManager.tribeInfo.soulGem -= cost;
                        StartCoroutine(DBCspeedUpDinoEquipCDTimeExt.speedUpDinoEquipCDTime(dbManager, dio.id, cost));
                        // A startEquipCDTime of -1 clears the cooldown locally.
                        dio.startEquipCDTime = -1;
                        soulEquipDialog.updateInfo();
                    }
                }
            }
            else if (back.isOn())
            {
                back.turnOn();
                break;
            }
            else if (exit.isOn())
            {
                exit.turnOn();
                break;
            }
            yield return null;
        }

        soulEquipDialog.close();
        endControlFlow();
    }

    /// <summary>
    /// Display-only flow; apart from back and exit there is nothing to handle.
    /// </summary>
    private IEnumerator dinoPromoteDialogFlowControl(int dinoStaticID, bool defaultShowingStory)
    {
        startControlFlow();
        dinoPromoteDialog.open(windowManager.animationTrigger.isOn(), dinoStaticID, defaultShowingStory);
        while (true)
        {
            if (back.isOn())
            {
                back.turnOn();
                break;
            }
            else if (exit.isOn())
            {
                exit.turnOn();
                break;
            }
            yield return null;
        }

        dinoPromoteDialog.close();
        endControlFlow();
    }
    
    /// <summary>
    /// Handles villagers for a dino: stamina refill with honey, recall from the dino, status view
    /// and list display toggle. The status bar shows the honey field while the flow runs.
    /// </summary>
    IEnumerator warriorSelectionDialogFlowControl(DinoDynamicInfoObject targetDino)
    {
        refillStamina.reset();
        recallVillager.reset();
        showDetail.reset();
        changePeopleDisplayType.reset();
        startControlFlow();
        warriorSelectionDialog.open(windowManager.animationTrigger.isOn(), targetDino);
        windowManager.statusBar.show();
        windowManager.statusBar.setField(DatabaseManager.ItemType.honey);

        while (true)
        {
            if (refillStamina.isOn())
            {                
                // When honey is short, a message is shown and the refill is skipped. Otherwise the
                // active villager is refilled, honey is lowered and the server is told without
                // waiting.
                if (dbManager.tribeInfo.honey < dbManager.peopleFullStaminaHoneyCost)
                {
                    yield return StartCoroutine(SystemDialog.confirmDialog(dbManager.localeString("dialogs", "honeyCan", "notEnoughDontAsk"), string.Empty));
                    continue;
                }
                People people = warriorSelectionDialog.activatedPeople;            
                people.refillStamina();
                dbManager.tribeInfo.honey -= dbManager.peopleFullStaminaHoneyCost;
                StartCoroutine(DBCpeopleFillStaminaExt.peopleFillStamina(dbManager, new List<int>() { people.id }));
            }
            else if (recallVillager.isOn())
            {
                DinoDynamicInfoObject dinoInfo = warriorSelectionDialog.activatedPeople.getDino();
                string dinoName = dbManager.localeString("dinos", dinoInfo.staticDataID, "name");
                string elementDes = dbManager.localeString("dialogs", "element", dinoInfo.element.ToString());

                int ok = -1;

                // The prompt text depends on whether the dino is in a zoo; level, element text and
                // name are substituted in that order.
                yield return StartCoroutine(SystemDialog.yesNoDialog(
                    string.Format(dbManager.localeString("dialogs", "barrack", dinoInfo.dinoZooID > 0 ? "recallFromZoo" : "recallFromBackpack"), dinoInfo.level, elementDes, dinoName),
                    (x) => { ok = x; },
                    string.Empty,
                    string.Empty));

                if (ok == 1)
                {
                    // The villager's id is replaced by -1 in the dino's equipPeopleIds and the
                    // villager's dino link is cleared before the new id list is sent.
                    int index = dinoInfo.equipPeopleIds.FindIndex(x => x == warriorSelectionDialog.activatedPeople.id);
                    dinoInfo.equipPeopleIds[index] = -1;
                    warriorSelectionDialog.activatedPeople.updateDino(null);

                    StartCoroutine(DBCchangeEquipPeopleIdsExt.changeEquipPeopleIds(dbManager, dinoInfo.id, dinoInfo.equipPeopleIds));
                    warriorSelectionDialog.scrollAdder.updateInfo();
                }
            }
            else if (showDetail.isOn())
            {
                People people = warriorSelectionDialog.activatedPeople;
                // Villager status opens on top with the filter at -8 and is awaited; the filter
                // returns to -5 and the warrior dialog is refreshed afterwards.
                cameraCtrl.showFilter(-8f);
                yield return StartCoroutine(windowManager.menuDialogs.villagerStatusDialogFlowControl(people));
                cameraCtrl.showFilter(-5f);
                warriorSelectionDialog.updateInfo();
            }
            else if (changePeopleDisplayType.isOn())
            {
                yield return StartCoroutine(warriorSelectionDialog.togglePatientListAnim());
            }
            else if (back.isOn())
            {
                back.turnOn();
                break;
            }
            else if (exit.isOn())
            {
                exit.turnOn();
                break;
            }
            yield return null;
        }

        warriorSelectionDialog.close();
        endControlFlow();
    }

    /// <summary>
    /// Places the blocker at the camera's position shifted by zOverride along world z. Example:
    /// camera at (1, 2, -10) with the default -7.9 puts it at (1, 2, -17.9).
    /// </summary>
    public void enableBlocker(float zOverride = -7.9f)
    {
        blocker.position = CameraControl.getRuntime().transform.position + Vector3.forward * zOverride;
    }

    /// <summary>
    /// Moves the blocker to the fixed rest position (0, 0, 40) used after initialize and after each
    /// levelling.
    /// </summary>
    public void disableBlocker()
    {
        blocker.position = new Vector3(0, 0, 40.0f);
    }
}
