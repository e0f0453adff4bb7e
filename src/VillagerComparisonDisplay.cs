/*
 * One card in the comparison list. initialize builds a complete PeopleInfoDisplay under the card
 * and routes its buttons to the dialog. setData chooses the billboard, labels and enabled buttons
 * based on whether the villager is busy. Every callback passes the card's current people to the
 * dialog, so setData must have run before any press.
 */
using UnityEngine;

public class VillagerComparisonDisplay : UIIcon
{
    DatabaseManager dbManager;
    VillagerComparisonDialog villagerComparisonDialog;

    public UIIcon billboard;
    public TextMeshEx billboardHint;

    public People people;
    public PeopleInfoDisplay peopleInfo { get; private set; }
    /// <summary>
    /// The scroll adder uses this to lay out and size the list, so the width comes from the people
    /// info display.
    /// </summary>
    public float width { get { return peopleInfo.getDisplayWidth(); } }

    public void initialize(VillagerComparisonDialog villagerComparisonDialog)
    {
        dbManager = DatabaseManager.getRuntime();
        this.villagerComparisonDialog = villagerComparisonDialog;

        this.peopleInfo = PeopleInfoDisplay.Create(null,
            PeopleInfoDisplay.Type.Complete, PeopleInfoDisplay.DataType.People);
        peopleInfo.transform.parent = base.transform;
        peopleInfo.transform.localPosition = Vector3.zero;
        // The display is parented to the card, placed at its origin, and registered as a child.
        addChild(peopleInfo);

        peopleInfo.completeAddStaminaBtnEventListener.OnTapDelegateList += onPressRefillStaminaBtn;
        peopleInfo.completeAddStaminaBtnEventListener.OnPressEndDelegateList += onPressRefillStaminaBtn;
        peopleInfo.functionBtnEventListener.OnTapDelegateList += onFunctionBtnPressed;
        peopleInfo.functionBtnEventListener.OnPressEndDelegateList += onFunctionBtnPressed;
        peopleInfo.completeProfessionIconEventListener.OnTouchStartDelegateList += onPressProfessionIcon;
        peopleInfo.equipBtnEventListener.OnTapDelegateList += onDetailBtnPressed;
        peopleInfo.equipBtnEventListener.OnPressEndDelegateList += onDetailBtnPressed;
    }

    public void setData(People people)
    {
        this.people = people;
        peopleInfo.setPeople(people);

        // When busy, the billboard covers the card and the villager is hidden. Attackers get an
        // enabled recall button. Workers and defenders get a disabled kick-out button. A
        // defender's stamina button is enabled only if its house exists and is undamaged.
        if (isVillagerBusy())
        {
            billboard.show();
            peopleInfo.hideVillager();

            if (people.type == People.Type.attacker)
            {
                billboardHint.setText(dbManager.localeString("dialogs", "warriorSelection", "equipped"));
                peopleInfo.functionBtnText.setText(dbManager.localeString("dialogs", "barrack", "recallBtn"));
                peopleInfo.setFunctionBtnEnabled(true);
                peopleInfo.setAddStaminaBtnEnabled(true);
            }
            else
            {
                if (people.type == People.Type.worker)
                {
                    billboardHint.setText(dbManager.localeString("dialogs", "produceArea", "unknown"));
                    peopleInfo.setAddStaminaBtnEnabled(false);
                }
                else
                    if (people.type == People.Type.defender)
                    {
                        billboardHint.setText(dbManager.localeString("dialogs", "tower", "defending"));
                        HouseDynamicInfoObject livingPlace = people.livedHouse;
                        peopleInfo.setAddStaminaBtnEnabled(livingPlace != null && !livingPlace.damaged);
                    }

                peopleInfo.functionBtnText.setText(dbManager.localeString("dialogs", "barrack", "kickOut"));
                peopleInfo.setFunctionBtnEnabled(false);
            }
        }
        else
        {
            billboard.hide();
            peopleInfo.showVillager();
            peopleInfo.functionBtnText.setText(dbManager.localeString("dialogs", "barrack", "kickOut"));
            // When idle, kick-out is disabled only while the tribe is healing this villager.
            peopleInfo.setFunctionBtnEnabled(!dbManager.tribeInfo.isHealingSomeone(people.id));
            peopleInfo.setAddStaminaBtnEnabled(true);
        }
    }

    /// <summary>
    /// Busy means equipped for attackers, working for workers, and defending for defenders. Any
    /// other type counts as idle.
    /// </summary>
    bool isVillagerBusy()
    {
        if (people.type == People.Type.attacker)
            return people.isEquippedByDino;
        if (people.type == People.Type.worker)
            return people.isWorking;
        if (people.type == People.Type.defender)
            return people.isDefending;
        return false;
    }

    public void onPressRefillStaminaBtn(GameObject go) { villagerComparisonDialog.onRefillStamina(people); }
    public void onFunctionBtnPressed(GameObject go) {
        // Only an equipped attacker is recalled. Every other villager goes to banish, which
        // matches the labels set in setData.
        if (people.type == People.Type.attacker && people.isEquippedByDino)
        {
            villagerComparisonDialog.onRecallVillager(people);
        }
        else
        {
            villagerComparisonDialog.onBanishVillager(people);
        }
    }
    public void onPressProfessionIcon(GameObject go) {
        if (people.type != People.Type.attacker)
        {
            // The bubble appears 0.26 units above the icon. Attackers get the warrior bubble
            // instead.
            villagerComparisonDialog.showProfessionInfo(people, go.transform.position + Vector3.up * 0.26f);
        }
        else
        {
            villagerComparisonDialog.showWarriorInfo(people, go.transform.position + Vector3.up * 0.26f);
        }
    }
    public void onDetailBtnPressed(GameObject go) { villagerComparisonDialog.onShowDetail(people); }

    public override void show()
    {
        base.show();
        // After base.show, villager visibility is set again using the same busy test as setData.
        if (isVillagerBusy())
        {
            peopleInfo.hideVillager();
        }
        else
        {
            peopleInfo.showVillager();
        }
    }

    public override void setCutoff(bool _cutoff, Vector4 _cutoffArea)
    {
        // Applies the same cutoff to the billboard as to the rest of the card.
        billboard.setCutoff(_cutoff, _cutoffArea);
        base.setCutoff(_cutoff, _cutoffArea);
    }

    public override void hide()
    {
        billboard.hide();
        base.hide();
    }
}
