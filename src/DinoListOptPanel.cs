/*
 * Drives the action bar under the dino list. It shows the tribe's dino count against its limit and
 * enables the lock, locate and release buttons from the state of the first selected dino. show
 * refreshes the bar before showing it. The lock button flips the flag locally, starts the database
 * coroutine and asks the dialog to redraw, while the other buttons only turn on dialogs held in
 * the dialog's dinoDialogs.
 */
using UnityEngine;

public class DinoListOptPanel : UIIcon 
{
    DatabaseManager dbManager;
    DinoListDialog dinoListDialog;

    UIButton lockBtn;
    TextMeshEx lockLabel;
    UIButton leaveBtn;
    TextMeshEx dinoAmountLable;
    UIButton locateBtn;

    UIButton buyDinoSpaceBtn;

    /// <summary>
    /// Caches the buttons and labels found by name, sets the locate and release captions from the
    /// locale table, and wires the handlers. It ends hidden, so updateInfo first runs from show.
    /// </summary>
    public void initialize(DinoListDialog dinoListDialog)
    {
        dbManager = DatabaseManager.getRuntime();
        this.dinoListDialog = dinoListDialog;

        lockBtn = transform.Find("LockBtn").GetComponent<UIButton>();
        lockLabel = lockBtn.transform.Find("Label").GetComponent<TextMeshEx>();

        leaveBtn = transform.Find("LeaveBtn").GetComponent<UIButton>();

        dinoAmountLable = transform.Find("DinoAmount").GetComponent<TextMeshEx>();

        locateBtn = transform.Find("LocateBtn").GetComponent<UIButton>();

        buyDinoSpaceBtn = transform.Find("BuyDinoPackage").GetComponent<UIButton>();
        

        locateBtn.transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "dinoInfo", "locate"));
        leaveBtn.transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "dinoInfo", "release"));

        UIEventListener uiListener = lockBtn.GetComponent<UIEventListener>();
        uiListener.OnTapDelegateList += onLockBtn;
        uiListener.OnPressEndDelegateList += onLockBtn;

        uiListener = locateBtn.GetComponent<UIEventListener>();
        uiListener.OnTapDelegateList += onLocateBtn;
        uiListener.OnPressEndDelegateList += onLocateBtn;

        uiListener = leaveBtn.GetComponent<UIEventListener>();
        uiListener.OnTapDelegateList += onLeaveBtn;
        uiListener.OnPressEndDelegateList += onLeaveBtn;

        uiListener = buyDinoSpaceBtn.GetComponent<UIEventListener>();
        uiListener.OnTapDelegateList += onBuyDinoSpaceBtn;
        uiListener.OnPressEndDelegateList += onBuyDinoSpaceBtn;

        hide();
    }

    public void updateInfo()
    {
        
        //---set dino amount
        if (dbManager.tribeInfo.dinos.Count > dbManager.tribeInfo.dinoLimit)
        {
            dinoAmountLable.setText("<color=#bb0016ff>" + dbManager.tribeInfo.dinos.Count.ToString("0") + "</color>/" + dbManager.tribeInfo.dinoLimit);
        }
        else
        {
            dinoAmountLable.setText(dbManager.tribeInfo.dinos.Count.ToString("0") + "/" + dbManager.tribeInfo.dinoLimit);
        }

        // Only the first selected id is considered, and its record is looked up in the tribe's
        // dino list by id.
        if (dinoListDialog.selectedDino.Count > 0)
        {
            DinoDynamicInfoObject dinoInfo = dbManager.tribeInfo.dinos.Find(x => x.id == dinoListDialog.selectedDino[0]);

            // The label names the opposite action, so a locked dino shows the unlock text.
            lockLabel.setText(dbManager.localeString("dialogs", (dinoInfo.isLocked) ? "unlockDino" : "lockDino"));
            lockBtn.enabled = true;

            // Release is off when any one of these holds: locked, discoverId above zero, equipped
            // or in HOC.
            if (dinoInfo.isLocked || dinoInfo.discoverId > 0 || dinoInfo.isEquipped || dinoInfo.isInHOC)
            {
                leaveBtn.enabled = false;
            }
            else
            {
                leaveBtn.enabled = true;
            }

            // Locate is on for dinoZooID above zero, equipped, or in HOC. Here a dinoZooID of zero
            // does not count.
            if (dinoInfo.dinoZooID > 0 || dinoInfo.isEquipped || dinoInfo.isInHOC)
            {
                locateBtn.enabled = true;
            }
            else
            {
                locateBtn.enabled = false;
            }
        }
        else
        {
            lockLabel.setText(dbManager.localeString("dialogs", "lockDino"));
            lockBtn.enabled = false;
            locateBtn.enabled = false;
            leaveBtn.enabled = false;
        }
    }

    public override void show()
    {
        updateInfo();
        base.show();
    }

    /// <summary>
    /// Reads selectedDino[0], so at least one id must be selected. The flag changes on the local
    /// record before the coroutine starts, so the dialog's redraw already shows the new state.
    /// </summary>
    public void onLockBtn(GameObject go)
    {
        DinoDynamicInfoObject dinoInfo = dbManager.tribeInfo.dinos.Find(x => x.id == dinoListDialog.selectedDino[0]);
        dinoInfo.isLocked = !dinoInfo.isLocked;

        StartCoroutine(dbManager.lockDino(dinoInfo.id, dinoInfo.isLocked));

        dinoListDialog.updateInfo();
    }

    /// <summary>
    /// This handler and the two below only turn on dialogs reached through
    /// dinoListDialog.dinoDialogs. None of them reads the selection itself.
    /// </summary>
    public void onLocateBtn(GameObject go)
    {
        dinoListDialog.dinoDialogs.locateDino.turnOn();
    }

    public void onLeaveBtn(GameObject go)
    {
        dinoListDialog.dinoDialogs.sellDino.turnOn();
    }

    public void onBuyDinoSpaceBtn(GameObject go)
    {
        dinoListDialog.dinoDialogs.buyDinoPackage.turnOn();
    }

}
