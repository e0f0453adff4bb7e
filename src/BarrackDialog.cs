/*
 * Lists the soldiers living in a house as a horizontal scroll of soldier cards, with sort buttons
 * and a floating profession bubble. `open` binds the scroll adder to a house and `show` rebuilds
 * the cards. Card actions such as kick out, recall, move, detail and unlock record any needed
 * target in this dialog and then trigger the matching transition on the parent `HouseDialogs`. The
 * bubble is opened by `showProfessionInfo` and closed on any mouse release, on a drag start in the
 * list, or when the dialog hides.
 */
using UnityEngine;

public class BarrackDialog : UIDialog
{
    private DatabaseManager dbManager;
    private HouseDialogs houseDialogs;
    /// <summary>
    /// Tracked so that `Update` only has to react to mouse releases while the bubble is up.
    /// </summary>
    private bool isSoldierInfoShowing;
    public SoldierInfoBubble soldierInfoBubble;
    public BarrackSoliderScrollAdder scrollAdder;
    /// <summary>
    /// Set by `onDetailBtnPressed` and left public so the detail flow can read which person was
    /// chosen.
    /// </summary>
    public int activatedPeopleID;
    public SoldierInfoDisplay activatedDisplay;

    /// <summary>
    /// Read by `BarrackSoliderScrollAdder.getSoliderList`: 0 sorts by profession, 1 by rank and 2
    /// by stamina.
    /// </summary>
    public int sortingOption;
    public UIButton[] sortingOptionBtns;
    [HideInInspector]
    public PeopleInfoDisplay unlockSelectDisplay;
    private string[] btnNames = { "profession", "rank", "stamina" };

    public People kickOutPeople { get; private set; }
    public int dinoZooId { get; private set; }

    public override void initialize()
    {
        dbManager = DatabaseManager.getRuntime();
        houseDialogs = transform.parent.GetComponent<HouseDialogs>();
        soldierInfoBubble.initialize();
        scrollAdder.initialize(this);

        transform.Find("Title").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "barrack", "title"));

        UIEventListener btnEvent = transform.Find("ButtonCancel").GetComponent<UIEventListener>();
        btnEvent.OnTapDelegateList += houseDialogs.exit.turnOn;
        btnEvent.OnPressEndDelegateList += houseDialogs.exit.turnOn;

        btnEvent = transform.Find("ButtonBack").GetComponent<UIEventListener>();
        btnEvent.OnTapDelegateList += houseDialogs.back.turnOn;
        btnEvent.OnPressEndDelegateList += houseDialogs.back.turnOn;

        btnEvent = scrollAdder.GetComponent<UIEventListener>();
        // Scrolling the list hides the bubble so it does not stay over a card that is moving.
        btnEvent.OnDragStartDelegateList += (go, deltaVector) =>
        {
            hideSoldierInfo();
        };

        for (int i = 0; i < sortingOptionBtns.Length; i++)
        {
            sortingOptionBtns[i].transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "peopleList", btnNames[i]));

            btnEvent = sortingOptionBtns[i].GetComponent<UIEventListener>();
            btnEvent.OnTapDelegateList += sortingOptionBtnPressed;
            btnEvent.OnPressEndDelegateList += sortingOptionBtnPressed;

            // Only the buttons are marked here; `sortingOption` keeps its default 0, which matches
            // the first button.
            if (i == 0)
            {
                disableLabeledButton(sortingOptionBtns[i]);
            }
            else
            {
                enableLabeledButton(sortingOptionBtns[i]);
            }
        }

        hide();
    }

    void Update()
    {
        if (!isHiding())
        {
            if (isSoldierInfoShowing)
            {
                // Any release of the primary button closes the bubble, including the release that
                // ends the tap which opened it.
                if (Input.GetMouseButtonUp(0))
                {
                    hideSoldierInfo();
                }
            }
        }
    }

    public void updateInfo()
    {
        scrollAdder.updateInfo();
    }

    public void open(bool animated, House house)
    {
        isSoldierInfoShowing = false;
        // The house must be set before `show`, because `updateInfo` reads its living area size.
        scrollAdder.setHouseTarget(house);
        show();

        if (animated)
        {
            gameObject.AddComponent<BouncyEffect>().begin(0.4f, 1.5f, 1.5f, 0.05f, -0.1f);
            SFXspeaker.play(gameObject, "SE_Fuse", 0.5f);
        }
    }

    public void sortingOptionBtnPressed(GameObject go)
    {
        sortingOptionBtnPressed(go.GetComponent<UIButton>().id);
    }

    /// <summary>
    /// The button `id` must equal its index in `sortingOptionBtns` for the right button to be
    /// highlighted; the list is then rebuilt.
    /// </summary>
    public void sortingOptionBtnPressed(int option)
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
        updateInfo();
    }

    private void disableLabeledButton(UIButton btn)
    {
        btn.enabled = false;
        btn.transform.Find("Label").GetComponent<TextMesh>().color = new Color(0.56f, 1.0f, 0.71f);
    }

    private void enableLabeledButton(UIButton btn)
    {
        btn.enabled = true;
        btn.transform.Find("Label").GetComponent<TextMesh>().color = new Color(1f, 1f, 1f);
    }

    public void kickOut(People people)
    {
        houseDialogs.kickOut.turnOn();
        // The chosen person is exposed through a property with a private setter, so only this
        // dialog can set it.
        kickOutPeople = people;
    }

    public void recall(SoldierInfoDisplay display)
    {
        // The card is kept so that the recall step can know which display started it.
        activatedDisplay = display;
        
        houseDialogs.recall.turnOn();
    }

    public void moveToApiary()
    {
        houseDialogs.moveToApiary.turnOn();
    }

    public void moveToHealingShrine()
    {
        houseDialogs.moveToHealingShrine.turnOn();
    }

    public void moveToZoo(int dinoZooId)
    {
        houseDialogs.moveToZoo.turnOn();
        // The zoo id is kept in a property with a private setter so the move flow can read it.
        this.dinoZooId = dinoZooId;
    }

    public void onDetailBtnPressed(int peopleId)
    {
        activatedPeopleID = peopleId;
        houseDialogs.showDetail.turnOn();
    }

    public void onPressUnlockBtn()
    {
        houseDialogs.unlockPeopleSlot.turnOn();
    }

    public void close()
    {
        hide();
    }

    public override void show()
    {
        updateInfo();

        base.show();
    }

    public override void hide()
    {
        // Hiding the dialog also closes the bubble and clears its flag, so a reopen does not start
        // with a stale bubble.
        hideSoldierInfo();

        base.hide();
    }

    public void showProfessionInfo(People people, Vector3 launchPosition)
    {
        isSoldierInfoShowing = true;
        soldierInfoBubble.setData(people);
        soldierInfoBubble.setPosition(launchPosition);
        soldierInfoBubble.show();
    }

    public void hideSoldierInfo()
    {
        isSoldierInfoShowing = false;
        soldierInfoBubble.hide();
    }

}
