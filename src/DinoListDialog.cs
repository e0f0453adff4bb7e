/*
 * Lists the tribe's dinos for picking one, picking up to five, or browsing. open records the mode,
 * a filter object and the starting selection. show then re-sorts the list with the current sorting
 * option and refreshes the scroll field and the option panel, both of which are handed this dialog
 * in initialize. Picked dino IDs accumulate in selectedDino, and result records which button
 * closed the dialog before the matching trigger on DinoDialogs fires.
 */
using UnityEngine;
using System.Collections.Generic;

public class DinoListDialog : UIDialog {
    /// <summary>
    /// select1 and listing both allow one selection; listing does not show the OK button and shows
    /// the option panel instead.
    /// </summary>
    public enum DinoListDialogAction { select1, select5, listing }
    
    DatabaseManager dbManager;
    public DinoDialogs dinoDialogs;
    DinoListOptPanel dinoListOptPanel;
    DinoListScrollAdder dinoListScrollAdder;
    public UIButton[] sortingOptionBtns;
    UIButton okBtn;
    UILabel selectedCount;

    public DinoListDialogAction action;
    public DinoFilter dinoFilter;
    /// <summary>
    /// Holds -1 while open, then 0 after exit, 2 after back and 1 after OK.
    /// </summary>
    public int result = -1;
    public List<int> selectedDino = new List<int>();
    public int sortingOption = 0;
    List<DinoDynamicInfoObject> dinoList;
    int maxSelection;
    /// <summary>
    /// Label keys are indexed by button position, so sortingOptionBtns may hold at most four
    /// buttons; positions 0 to 3 also match the sort cases in sortingOptionBtnPressed.
    /// </summary>
    string[] btnNames = new string[] { "No", "level", "startLevel", "getTime" };
    public DinoDynamicInfoObject dinoInfo;

    public override void initialize() {
        dbManager = DatabaseManager.getRuntime();
        dinoDialogs = this.transform.parent.GetComponent<DinoDialogs>();
        dinoListOptPanel = this.transform.Find("DinoOptPanel").GetComponent<DinoListOptPanel>();
        dinoListOptPanel.initialize(this);
        dinoListScrollAdder = this.transform.Find("ScrollField").GetComponent<DinoListScrollAdder>();
        dinoListScrollAdder.initializingAdder(this);
        // dinoList is the tribe's own list, not a copy, so every sort below reorders it for all
        // readers.
        dinoList = dbManager.tribeInfo.dinos;
        okBtn = this.transform.Find("OKButton").GetComponent<UIButton>();
        selectedCount = okBtn.transform.Find("Count").GetComponent<UILabel>();

        this.transform.Find("Title").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "mainMenu", "dinoList"));
        okBtn.transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "confirm"));
        
        UIEventListener uiev;
        uiev = this.transform.Find("ButtonCancel").GetComponent<UIEventListener>();
        uiev.OnTapDelegateList += exit;
        uiev.OnPressEndDelegateList += exit;
        uiev = this.transform.Find("ButtonBack").GetComponent<UIEventListener>();
		uiev.OnTapDelegateList += back;
		uiev.OnPressEndDelegateList += back;

        uiev = okBtn.GetComponent<UIEventListener>();
        uiev.OnTapDelegateList += ok;
        uiev.OnPressEndDelegateList += ok;

        for(int i = 0; i < sortingOptionBtns.Length; i++) {
            sortingOptionBtns[i].transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "dinoList", btnNames[i]));
            uiev = sortingOptionBtns[i].GetComponent<UIEventListener>();
            uiev.OnTapDelegateList += sortingOptionBtnPressed;
            uiev.OnPressEndDelegateList += sortingOptionBtnPressed;
        }

        hide();
    }
    public void updateInfo() {
        dinoListScrollAdder.updateInfo();
        dinoListOptPanel.updateInfo();
    }
    /// <summary>
    /// The OK button starts disabled, and Update then enables it according to the mode. All fields
    /// are set before show, since show sorts and refreshes the list using them.
    /// </summary>
    public void open(bool animated, DinoListDialogAction action, DinoFilter dinoFilter, string desc, int[] selectedDinoIDs) {
        this.action = action;
        this.dinoFilter = dinoFilter;
        result = -1;
        dinoInfo = null;
        selectedDino.Clear();
        selectedDino.AddRange(selectedDinoIDs);
        okBtn.transform.Find("Desc").GetComponent<TextMeshEx>().setText(desc);

        okBtn.enabled = false;
        switch(action) {
            case DinoListDialogAction.select1:
            case DinoListDialogAction.listing:
                maxSelection = 1;
                break;
            case DinoListDialogAction.select5:
                maxSelection = 5;
                break;
        }

        this.show();

        if(animated) {
            this.gameObject.AddComponent<BouncyEffect>().begin(0.4f, 1.5f, 1.5f, 0.05f, -0.1f);
            SFXspeaker.play(this.gameObject, "SE_Fuse", 0.5f);
        }
    }
    /// <summary>
    /// Runs every frame once initialize has set dbManager. In select1, OK needs at least one pick;
    /// in select5 it stays enabled even at 0/5; in listing the button is left alone.
    /// </summary>
    void Update() {
        if(dbManager == null) return;

        if(action == DinoListDialogAction.select1) {
            selectedCount.text = selectedDino.Count.ToString("0") + "/" + maxSelection.ToString();
            if(selectedDino.Count <= 0) {
                okBtn.enabled = false;
            } else {
                okBtn.enabled = true;
            }
        } else if(action == DinoListDialogAction.select5) {
            selectedCount.text = selectedDino.Count.ToString("0") + "/" + maxSelection.ToString();
            okBtn.enabled = true;
        }
    }
    
    public void close() {
        this.hide();
    }
    /// <summary>
    /// Reapplies the stored sorting option on every show, which refreshes the list once, and then
    /// refreshes it again.
    /// </summary>
    public override void show() {
        if(action != DinoListDialogAction.listing) {
            okBtn.show();
        }
        sortingOptionBtnPressed(sortingOption);
        updateInfo();
        if(action == DinoListDialogAction.listing) {
            dinoListOptPanel.show();
        } else {
            dinoListOptPanel.hide();
        }
        base.show();
    }
    public override void hide() {
        okBtn.hide();
        dinoListOptPanel.hide();
        base.hide();
    }
    /// <summary>
    /// The button's id is taken as the sort option, so button ids must match cases 0 to 3.
    /// </summary>
    public void sortingOptionBtnPressed(GameObject go) {
        int id = go.GetComponent<UIButton>().id;
        sortingOptionBtnPressed(id);
    }
    /// <summary>
    /// The active button is disabled and its label tinted green, while the rest are enabled and
    /// white. An option outside 0 to 3 leaves the order unchanged but still refreshes.
    /// </summary>
    public void sortingOptionBtnPressed(int option) {
        sortingOption = option;

        for(int i = 0; i < sortingOptionBtns.Length; i++) {
            if(i == sortingOption) {
                disableLabeledButton(sortingOptionBtns[i]);
            } else {
                enableLabeledButton(sortingOptionBtns[i]);
            }
        }

        switch(sortingOption) {
            case 0:
                dinoList.Sort(sortByStaticID);
                break;
            case 1:
                dinoList.Sort(sortByLevel);
                break;
            case 2:
                dinoList.Sort(sortByStarLevel);
                break;
            case 3:
                dinoList.Sort(sortByID);
                break;
        }

        updateInfo();
    }
    private void disableLabeledButton(UIButton btn) {
        btn.enabled = false;
        btn.transform.Find("Label").GetComponent<TextMesh>().color = new Color(0.56f, 1, 0.71f);
    }
    private void enableLabeledButton(UIButton btn) {
        btn.enabled = true;
        btn.transform.Find("Label").GetComponent<TextMesh>().color = new Color(1, 1, 1);
    }
    public void showDinoInfo(DinoDynamicInfoObject dio) {
        dinoInfo = dio;
        dinoDialogs.dinoInfo.turnOn();
    }
    /// <summary>
    /// Toggles the dino: a picked one is removed, a new one is added, and when the selection is
    /// full the oldest pick is dropped first. In select5, picking f with a to e chosen leaves b to
    /// f; in select1 a new pick replaces the old one.
    /// </summary>
    public void selectDino(DinoDynamicInfoObject dio) {
        if(selectedDino.FindIndex(x => { return x == dio.id; }) == -1) {
            if(selectedDino.Count < maxSelection) {
                selectedDino.Add(dio.id);
            } else {
                selectedDino.RemoveAt(0);
                selectedDino.Add(dio.id);
            }
        } else {
            selectedDino.RemoveAll(x => { return x == dio.id; });
        }
        dinoListOptPanel.updateInfo();
    }

    public void exit(GameObject go) {
        result = 0;
        dinoDialogs.exit.turnOn();
    }
    public void back(GameObject go) {
        result = 2;
        dinoDialogs.back.turnOn();
    }
    public void ok(GameObject go) {
        result = 1;
        dinoDialogs.dinoListConfirm.turnOn();
    }
    /// <summary>
    /// Sorts ascending by staticDataID; subtracting 1/id orders equal types by ascending id.
    /// staticDataID 5 with id 2 gives 4.5, and with id 4 gives 4.75.
    /// </summary>
    public int sortByStaticID(DinoDynamicInfoObject x, DinoDynamicInfoObject y) {
        float p = x.staticDataID - 1f / x.id;
        float q = y.staticDataID - 1f / y.id;
        return p.CompareTo(q);
    }
    /// <summary>
    /// Sorts descending by level, with ties broken by descending staticDataID through a fraction:
    /// level 5 with staticDataID 12 gives 5.0012. This holds while staticDataID stays below 10000.
    /// </summary>
    public int sortByLevel(DinoDynamicInfoObject x, DinoDynamicInfoObject y) {
        float p = x.level + (float)x.staticDataID / 10000f;
        float q = y.level + (float)y.staticDataID / 10000f;
        return q.CompareTo(p);
    }
    /// <summary>
    /// Uses the same scheme with the static star level from dinoSettings in place of level.
    /// </summary>
    public int sortByStarLevel(DinoDynamicInfoObject x, DinoDynamicInfoObject y) {
        float p = dbManager.dinoSettings[x.staticDataID].starLevel + (float)x.staticDataID / 10000f;
        float q = dbManager.dinoSettings[y.staticDataID].starLevel + (float)y.staticDataID / 10000f;
        return q.CompareTo(p);
    }
    public int sortByID(DinoDynamicInfoObject x, DinoDynamicInfoObject y) {
        int p = x.id;
        int q = y.id;
        return q.CompareTo(p);
    }
    /// <summary>
    /// Sorts descending by computed max HP with the same staticDataID tie-break; the stat is
    /// recomputed for both dinos on every comparison.
    /// </summary>
    public int sortByMaxHP(DinoDynamicInfoObject x, DinoDynamicInfoObject y) {
        float p = Dino.getMaxHP(x, dbManager.dinoSettings[x.staticDataID], dbManager, dbManager.tribeInfo, dbManager.guildSummary) + (float)x.staticDataID / 10000f;
        float q = Dino.getMaxHP(y, dbManager.dinoSettings[y.staticDataID], dbManager, dbManager.tribeInfo, dbManager.guildSummary) + (float)y.staticDataID / 10000f;
        return q.CompareTo(p);
    }
    /// <summary>
    /// Same as sortByMaxHP, using attack instead.
    /// </summary>
    public int sortByAtk(DinoDynamicInfoObject x, DinoDynamicInfoObject y) {
        float p = Dino.getAtk(x, dbManager.dinoSettings[x.staticDataID], dbManager, dbManager.tribeInfo, dbManager.guildSummary) + (float)x.staticDataID / 10000f;
        float q = Dino.getAtk(y, dbManager.dinoSettings[y.staticDataID], dbManager, dbManager.tribeInfo, dbManager.guildSummary) + (float)y.staticDataID / 10000f;
        return q.CompareTo(p);
    }
}
