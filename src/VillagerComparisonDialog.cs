/*
 * A dialog that compares a newly arrived villager with the tribe's existing villagers, listed
 * through the scroll adder. Sorting button 0 lists everyone who lives in the newcomer's kind of
 * housing. Button i lists the members of sortingTargets[i - 1]. Info bubbles are opened by the
 * display cards' callbacks and closed on scroll drag or mouse release. Each action callback stores
 * the chosen villager in activatedPeople, then turns on the matching houseDialogs state, which
 * reads it from there.
 */
using System.Collections.Generic;
using UnityEngine;

public class VillagerComparisonDialog : UIDialog
{
    DatabaseManager dbManager;
    CameraControl cameraCtrl;
    HouseManager houseManager;
    HouseDialogs houseDialogs;

    [Header("---- Components -----------------------------------")]
    public UIButton cancelBtn;
    public Transform villagerStatusBubbleAnchor;
    public UIEventListener statusBubbleCollider;
    public VillagerComparisonScrollAdder scrollAdder;
    public UILabel hint;
    public UILabeledButton[] sortingBtns;
    public SpriteRenderer[] sortingIcons;
    public TextMeshEx[] sortingTexts;
    public SoldierInfoBubble warriorInfoBubble;
    public AbilityInfo professionInfoBubble;
    public UIIcon sideInfoBubble;

    [Header("---- Resources ------------------------------------")]
    public Sprite[] towerIcons;

    [Header("---- Data -----------------------------------------")]
    public People activatedPeople;
    public Villager newComer;
    public List<House> sortingTargets = new List<House>();
    public int sortingOption = 0;
    bool isProfessionInfoShowing = false;
    bool isWarriorInfoShowing = false;
    bool isSideInfoShowing = false;

    public float anchorOffset { get { return villagerStatusBubbleAnchor.localPosition.x; } }

    /// <summary>
    /// Must run before open. houseDialogs comes from the parent, so the dialog has to sit under a
    /// HouseDialogs object.
    /// </summary>
    public override void initialize()
    {
        dbManager = DatabaseManager.getRuntime();
        cameraCtrl = CameraControl.getRuntime();
        houseManager = GameObject.Find("Managers").GetComponent<HouseManager>();
        houseDialogs = transform.parent.GetComponent<HouseDialogs>();

        // Initialize scroll adder.
        scrollAdder.initialize(this);

        // Initialize profession and warrior info bubble.
        professionInfoBubble.initialize();
        warriorInfoBubble.initialize();

        // Initialize title.
        transform.Find("Background/Title").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "villagerCompare", "title"));

        // Initialize btn.
        UIEventListener eventListener = cancelBtn.GetComponent<UIEventListener>();
        // Both tap and press-end are bound, so either gesture triggers exit.
        eventListener.OnTapDelegateList += houseDialogs.exit.turnOn;
        eventListener.OnPressEndDelegateList += houseDialogs.exit.turnOn;

        // onSortingBtn reads each button's UIComponent id as the sorting option. The ids therefore
        // have to match the button indices that updateInfo uses.
        foreach (UILabeledButton btn in sortingBtns)
        {
            eventListener = btn.GetComponent<UIEventListener>();
            eventListener.OnTapDelegateList += onSortingBtn;
            eventListener.OnPressEndDelegateList += onSortingBtn;
        }

        // A touch starting on the status bubble area opens the side info, and drags starting there
        // are blocked.
        statusBubbleCollider.OnTouchStartDelegateList += showSideInfo;
        statusBubbleCollider.OnDragStartDelegateList += UIEventListener.blockDragEvent;

        eventListener = scrollAdder.GetComponent<UIEventListener>();
        // Dragging the list closes the profession and warrior bubbles.
        eventListener.OnDragStartDelegateList += hideInfoBubbles;

        hide();
    }

    public void open(bool animated, Villager newComer)
    {
        // newComer is set first because the description below, getSortingTargets, and the scroll
        // list built during show all read it. Resetting sortingOption to 0 makes every open start
        // on the unfiltered list.
        this.newComer = newComer;
        sideInfoBubble.transform.Find("Desc").GetComponent<TextMeshEx>().setText(dbManager.localeString("profession", newComer.data.profession.ToString(), "desc"));

        getSortingTargets();
        sortingOption = 0;

        isProfessionInfoShowing = false;
        isWarriorInfoShowing = false;
        isSideInfoShowing = false;

        show();

        if (animated)
        {
            gameObject.AddComponent<BouncyEffect>().begin(0.4f, 1.5f, 1.5f, 0.05f, -0.1f);
            SFXspeaker.play(gameObject, "SE_Fuse", 0.5f);
        }
    }

    /// <summary>
    /// Only defenders get house targets. For any other type the list stays empty, and updateInfo
    /// then hides every sorting button.
    /// </summary>
    void getSortingTargets()
    {
        sortingTargets.Clear();
        if (newComer.data.type != People.Type.defender) return;

        // Keeps only houses whose type equals the newcomer's livesIn value.
        HouseType candidate = newComer.data.livesIn;
        foreach (House house in houseManager.livingPlaces)
        {
            if (house.type == (int)candidate)
                sortingTargets.Add(house);
        }

        // Sorts by positionID in descending order, so houses 1, 3, 2 become 3, 2, 1.
        sortingTargets.Sort(delegate(House x, House y)
        {
            return y.positionID.CompareTo(x.positionID);
        });
    }

    void Update()
    {
        // dbManager is null until initialize has run.
        if (isHiding() || dbManager == null) return;

        // Each frame the camera is steered to the newcomer, shifted left by the anchor's x
        // position, at height 2.
        cameraCtrl.moveTo(new Vector2(newComer.transform.position.x - anchorOffset, 2f), true);

        // The side bubble opens on touch start and closes on release, so it stays up only while
        // the press is held.
        if (Input.GetMouseButtonUp(0))
        {
            hideInfoBubbles(this.gameObject, Vector2.zero);
            if (isSideInfoShowing)
            {
                sideInfoBubble.hide();
                isSideInfoShowing = false;
            }
        }
    }

    public void updateInfo()
    {
        // Needs one button per house plus the "all" button. Fewer than 3 means at most one house,
        // so no buttons are shown. With 2 houses: button 0 is all, 1 is sortingTargets[0], 2 is
        // sortingTargets[1]. The loop runs only over sortingBtns, so houses past its length get no
        // button.
        int btnCount = sortingTargets.Count + 1;
        if (btnCount < 3)
            btnCount = 0;

        for (int i = 0; i < sortingBtns.Length; i++)
        {
            if (i >= btnCount)
            {
                sortingBtns[i].hide();
                continue;
            }

            sortingBtns[i].show();
            if (i > 0)
            {
                // towerIcons is indexed by the house's type value.
                sortingIcons[i].sprite = towerIcons[sortingTargets[i - 1].type];
                sortingTexts[i].setText(sortingTargets[i - 1].positionID.ToString());
            }

            // The button for the active option is disabled, which marks it as selected.
            sortingBtns[i].enabled = !(sortingOption == i);
        }

        // Runs after the buttons are set because the list reads sortingOption.
        scrollAdder.updateInfo();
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

    /// <summary>
    /// Hides the sorting buttons, the hint and all three bubbles explicitly before the base hide.
    /// </summary>
    public override void hide()
    {
        foreach (UILabeledButton go in sortingBtns)
        {
            go.hide();
        }
        hint.hide();
        warriorInfoBubble.hide();
        professionInfoBubble.hide();
        sideInfoBubble.hide();

        base.hide();
    }

    public void onSortingBtn(GameObject go)
    {
        // Refreshes both the buttons and the list for the newly chosen option.
        sortingOption = go.GetComponent<UIComponent>().id;
        updateInfo();
    }

    public void onRefillStamina(People activatedPeople)
    {
        this.activatedPeople = activatedPeople;
        houseDialogs.refillStamina.turnOn();
    }

    public void onRecallVillager(People activatedPeople)
    {
        this.activatedPeople = activatedPeople;
        houseDialogs.recall.turnOn();
    }

    public void onBanishVillager(People activatedPeople)
    {
        this.activatedPeople = activatedPeople;
        houseDialogs.banish.turnOn();
    }

    public void onShowDetail(People activatedPeople)
    {
        this.activatedPeople = activatedPeople;
        houseDialogs.showDetail.turnOn();
    }

    /// <summary>
    /// For workers, shows their profession description. For everyone else, shows the description of
    /// the first active skill in the soldier settings, looked up by profession.
    /// </summary>
    public void showProfessionInfo(People people, Vector3 launchPosition)
    {
        string desc;
        if (people.type == People.Type.worker)
        {
            desc = dbManager.localeString("profession", people.profession.ToString(), "desc");
        }
        else
        {
            AbilityInfoObject activeSkillInfo = dbManager.abilitySettings[dbManager.soldierSettings[(int)people.profession].activeSkills[0]];
            desc = dbManager.getAbilityDesc(activeSkillInfo.id);
        }
        professionInfoBubble.show(desc, launchPosition);
        isProfessionInfoShowing = true;
    }

    public void showWarriorInfo(People people, Vector3 launchPosition)
    {
        warriorInfoBubble.setData(people);
        warriorInfoBubble.setPosition(launchPosition);
        warriorInfoBubble.show();
        isWarriorInfoShowing = true;
    }

    public void showSideInfo(GameObject go)
    {
        sideInfoBubble.show();
        isSideInfoShowing = true;
    }

    /// <summary>
    /// The parameters exist only to match the drag delegate and are ignored. Only bubbles flagged
    /// as showing are hidden.
    /// </summary>
    public void hideInfoBubbles(GameObject go, Vector2 delta)
    {
        if (isWarriorInfoShowing)
        {
            warriorInfoBubble.hide();
            isWarriorInfoShowing = false;
        }

        if (isProfessionInfoShowing)
        {
            professionInfoBubble.hide();
            isProfessionInfoShowing = false;
        }
    }
}
