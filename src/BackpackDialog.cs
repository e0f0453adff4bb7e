/*
 * Shows the tribe's backpack as a filtered item grid with a row of category buttons. Each button's
 * `UIButton.id` becomes `sortingOption`. The selected button is disabled and tinted while the
 * others are re-enabled, and the scroll adder then rebuilds the grid by reading `sortingOption`
 * back from this dialog. `open` always returns to the first category before showing.
 */
using UnityEngine;

public class BackpackDialog : UIDialog
{
    private DatabaseManager dbManager;
    private MenuDialogs menuDialogs;
    private BackpackItemScrollAdder backpackItemScrollAdder;
    

    /// <summary>
    /// Current category, read by `BackpackItemScrollAdder.getItemList`; 0 falls to its default
    /// case, which shows every item.
    /// </summary>
    public int sortingOption;
    public UIButton[] sortingOptionBtns;

    /// <summary>
    /// Label keys matched to `sortingOptionBtns` by array index, so the buttons array must not be
    /// longer than this array.
    /// </summary>
    private string[] btnNames = { "all", "evoAndGrowingItems", "rune", "equipments", "dinoPieces", "battleItem" };
    //=========================================================
    public override void initialize()
    {
        dbManager = DatabaseManager.getRuntime();
        menuDialogs = transform.parent.GetComponent<MenuDialogs>();
        backpackItemScrollAdder = transform.Find("ScrollField").GetComponent<BackpackItemScrollAdder>();
        backpackItemScrollAdder.initializingAdder();

        transform.Find("Title").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "mainMenu", "backPack"));

        UIEventListener btnEvent = transform.Find("ButtonCancel").GetComponent<UIEventListener>();
        btnEvent.OnTapDelegateList += menuDialogs.exit.turnOn;
        btnEvent.OnPressEndDelegateList += menuDialogs.exit.turnOn;

        btnEvent = transform.Find("ButtonBack").GetComponent<UIEventListener>();
        btnEvent.OnTapDelegateList += menuDialogs.back.turnOn;
        btnEvent.OnPressEndDelegateList += menuDialogs.back.turnOn;

        for (int i = 0; i < sortingOptionBtns.Length; i++)
        {
            sortingOptionBtns[i].transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "backPack", btnNames[i]));

            btnEvent = sortingOptionBtns[i].GetComponent<UIEventListener>();
            btnEvent.OnTapDelegateList += sortingOptionBtnPressed;            
            btnEvent.OnPressEndDelegateList += sortingOptionBtnPressed;
        }
        // Applies the first button's category straight away, so the grid and button states are
        // valid before the first `open`.
        sortingOptionBtnPressed(sortingOptionBtns[0].gameObject);

        hide();
    }

    private void updateInfo()
    {
        backpackItemScrollAdder.updateInfo();
    }
    //=========================================================
    public void open(bool animated)
    {   
        // Only the button states are reset here; the grid itself is rebuilt by `show` through
        // `updateInfo`.
        sortingOptionStateChange(0);
        show();

        if (animated)
        {
            gameObject.AddComponent<BouncyEffect>().begin(0.4f, 1.5f, 1.5f, 0.05f, -0.1f);
            SFXspeaker.play(gameObject, "SE_Fuse", 0.5f);
        }
    }
    //==============================================================s
    public void close()
    {
        hide();
    }

    //==============================================================s
    public override void show()
    {
        updateInfo();
        
        base.show();
    }
    //============================================================
    public void sortingOptionBtnPressed(GameObject go)
    {        
        // The button's `id` is used directly as the category number and is expected to equal its
        // index in `sortingOptionBtns`, because the highlight loop compares indices.
        sortingOptionBtnPressed(go.GetComponent<UIButton>().id);
    }
    //=========================================================
    public void sortingOptionBtnPressed(int option)
    {
        sortingOptionStateChange(option);
        updateInfo();
    }

    //=========================================================
    private void disableLabeledButton(UIButton btn)
    {
        // Disabling the selected button stops repeated presses on the active category; its label
        // gets a green tint.
        btn.enabled = false;
        btn.transform.Find("Label").GetComponent<TextMesh>().color = new Color(0.56f, 1.0f, 0.71f);
    }

    //=========================================================
    private void enableLabeledButton(UIButton btn)
    {
        btn.enabled = true;
        btn.transform.Find("Label").GetComponent<TextMesh>().color = new Color(1f, 1f, 1f);
    }

    //=========================================================
    private void sortingOptionStateChange(int option)
    {
        sortingOption = option;
        for (int i = 0; i < sortingOptionBtns.Length; ++i)
        {
            if (i == sortingOption)
            {
                disableLabeledButton(sortingOptionBtns[i]);
            }
            else
            {
                enableLabeledButton(sortingOptionBtns[i]);
            }
        }
    }  
}
