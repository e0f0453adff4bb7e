/*
 * One entry in the villager list. It wraps a PeopleInfoDisplay for one person, shows an "equipped"
 * billboard and a special avatar mark, and passes every button, drag and touch on to the
 * WarriorSelectionDialog. setData fills the entry, and setType and show reapply the rule that the
 * villager figure stays hidden while the person is equipped by a dino. initialize must run before
 * setData, because setData uses the dialog and the info display built there.
 */
using UnityEngine;

public class WarriorSelectionDisplay : UIIcon
{
    DatabaseManager dbManager;
    WarriorSelectionDialog warriorSelectionDialog;

    public SpriteRenderer specialAvatarHint;
    public UIIcon billboard;
    public PeopleInfoDisplay peopleInfo { get; private set; }

    public People people;

    public Sprite specialAvatarHintSprite;
    public Sprite specialAvatarMatchedSprite;

    /// <summary>
    /// The width reported by the inner display; the scroll adder uses it to space entries and to
    /// size the content.
    /// </summary>
    public float width { get { return peopleInfo.getDisplayWidth(); } }

    public void initialize(WarriorSelectionDialog warriorSelectionDialog)
    {
        dbManager = DatabaseManager.getRuntime();
        this.warriorSelectionDialog = warriorSelectionDialog;

        // The inner display is always built in Simple type; the list switches it later through
        // setType.
        peopleInfo = PeopleInfoDisplay.Create(null,
            PeopleInfoDisplay.Type.Simple, PeopleInfoDisplay.DataType.People);

        peopleInfo.transform.parent = transform;
        peopleInfo.transform.localPosition = Vector3.zero;

        addChild(peopleInfo);

        peopleInfo.functionBtnText.setText(dbManager.localeString("dialogs", "barrack", "recallBtn"));
        billboard.transform.Find("slogan").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "warriorSelection", "equipped"));

        // Basic stamina btn event listeners.
        peopleInfo.completeAddStaminaBtnEventListener.OnTapDelegateList += onPressRefillStaminaBtn;
        peopleInfo.completeAddStaminaBtnEventListener.OnPressEndDelegateList += onPressRefillStaminaBtn;

        peopleInfo.simpleAddStaminaBtnEventListener.OnTapDelegateList += onPressRefillStaminaBtn;
        peopleInfo.simpleAddStaminaBtnEventListener.OnPressEndDelegateList += onPressRefillStaminaBtn;

        // Action btn event listeners.
        peopleInfo.simpleVillagerEventListener.OnDragStartDelegateList += startDrag;
        peopleInfo.functionBtnEventListener.OnTapDelegateList += onRecallBtnPressed;
        peopleInfo.functionBtnEventListener.OnPressEndDelegateList += onRecallBtnPressed;

        // Profession btn event listeners.
        peopleInfo.simpleProfessionIconEventListener.OnTouchStartDelegateList += onPressProfessionIcon;
        peopleInfo.completeProfessionIconEventListener.OnTouchStartDelegateList += onPressProfessionIcon;

        // More detail btn event listener.
        peopleInfo.equipBtnEventListener.OnTapDelegateList += onDetailBtnPressed;
        peopleInfo.equipBtnEventListener.OnPressEndDelegateList += onDetailBtnPressed;
    }

    // Setting interface.
    public void setData(People people)
    {
        this.people = people;
        peopleInfo.setPeople(people);

        // Equipped people show the billboard instead of the villager figure and get the recall
        // button enabled; everyone else gets the reverse.
        if (people.isEquippedByDino)
        {
            billboard.show();
            peopleInfo.hideVillager();
            peopleInfo.setFunctionBtnEnabled(true);
        }
        else
        {
            billboard.hide();
            peopleInfo.showVillager();
            peopleInfo.setFunctionBtnEnabled(false);
        }

        if (people.hasSpecialAvatarAbility)
        {
            // The check is made against the dialog's current dino, so the dialog's open must have
            // set dinoInfo first.
            if (people.isCompatibleWith(warriorSelectionDialog.dinoInfo.staticDataID))
            {
                specialAvatarHint.sprite = specialAvatarMatchedSprite;
            }
            else
            {
                specialAvatarHint.sprite = specialAvatarHintSprite;
            }
        }
        else
        {
            // A person with no special ability gets no mark.
            specialAvatarHint.sprite = null;
        }
    }

    public void setType(PeopleInfoDisplay.Type displayType)
    {
        peopleInfo.setType(displayType);
        // Changing the inner display type can show the villager again, so it is hidden again for
        // equipped people.
        if (people.isEquippedByDino)
        {
            peopleInfo.hideVillager();
        }
        else
        {
            peopleInfo.showVillager();
        }
    }

    // Operates the button.
    public void onPressRefillStaminaBtn(GameObject go)
    {
        warriorSelectionDialog.onRefillStamina(people);
    }

    public void startDrag(GameObject go, Vector2 delta)
    {
        // Only people not equipped by any dino can be dragged out of the list.
        if (!people.isEquippedByDino)
            warriorSelectionDialog.startDragFromScrollField(this);
    }

    public void onRecallBtnPressed(GameObject go)
    {
        warriorSelectionDialog.onRecallVillager(people);
    }

    public void onPressProfessionIcon(GameObject go)
    {
        // The bubble appears 0.26 units above the touched profession icon.
        warriorSelectionDialog.showProfessionInfo(people, go.transform.position + Vector3.up * 0.26f);
    }

    public void onDetailBtnPressed(GameObject go)
    {
        warriorSelectionDialog.onDetailBtnPressed(people);
    }

    // For UIHierarchy.
    public override void show()
    {
        base.show();
        // Applies the same visibility rule as setType, after the base show has run.
        if (people.isEquippedByDino)
            peopleInfo.hideVillager();
        else
            peopleInfo.showVillager();
    }

    public override void setCutoff(bool _cutoff, Vector4 _cutoffArea)
    {
        // The billboard receives the same cutoff as the entry itself.
        billboard.setCutoff(_cutoff, _cutoffArea);
        base.setCutoff(_cutoff, _cutoffArea);
    }

    public override void hide()
    {
       // The billboard is hidden together with the entry.
       billboard.hide();
       base.hide();
    }
}
