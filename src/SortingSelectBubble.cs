/*
 * A popup for choosing a formula sorting catalog on the manufacture page, with an OK-only switch
 * that filters the list in its scroll adder. show refreshes selectedId from the page's
 * sortingOption and rebuilds the list before becoming visible. Toggling the switch flips
 * showOKonly and rebuilds the list. Item picks and closing are forwarded to ManufacturePage.
 */
using UnityEngine;

public class SortingSelectBubble : UIIcon
{
    public int selectedId { get; private set; }
    public bool showOKonly { get; private set; }
    private DatabaseManager dbManager;
    private ManufacturePage manufacturepage;
    public SortingSelectBubbleScrollAdder scrollAdder;
    public BoxCollider2D okSwitchCollider;
    public UIIcon okIcon;

    public void initialize(ManufacturePage manufacturepage)
    {
        dbManager = DatabaseManager.getRuntime();
        this.manufacturepage = manufacturepage;
        scrollAdder.initializingAdder(this);
        transform.Find("Title").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "battleItem", "formulaSelect", "title"));
        okSwitchCollider.transform.Find("OKTitle").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "battleItem", "formulaSelect", "okOnly"));

        UIEventListener listener = transform.Find("CancelBtn").GetComponent<UIEventListener>();
        listener.OnTapDelegateList += close;
        listener.OnPressEndDelegateList += close;

        listener = okSwitchCollider.GetComponent<UIEventListener>();
        listener.OnTapDelegateList += toggleOKswitch;
        listener.OnPressEndDelegateList += toggleOKswitch;
        hide();
    }

    void updateInfo()
    {
        selectedId = (int)manufacturepage.sortingOption;
        if (showOKonly) okIcon.show();
        else okIcon.hide();
        scrollAdder.updateInfo();
    }

    public override void show()
    {
        // The list is refreshed before the base show runs.
        updateInfo();
        base.show();
    }

    public override void hide()
    {
        // Only the icon is hidden; showOKonly keeps its value across openings.
        okIcon.hide();
        base.hide();
    }

    public void selectSort(GameObject go)
    {
        // The pressed button's id is passed through as the sorting choice.
        manufacturepage.sortingFormula(go.GetComponent<UIButton>().id);
    }

    public void close(GameObject go)
    {
        manufacturepage.closeSortingSelect();
    }

    public void toggleOKswitch(GameObject go)
    {
        showOKonly = !showOKonly;
        updateInfo();
    }
}
