/*
 * Wraps a complete PeopleInfoDisplay for the barrack and routes its buttons to the owning
 * BarrackDialog. initialize creates the child display, hooks its buttons and hides itself.
 * setPeople then binds a soldier, and updateInfo labels the function button. The label and the
 * button's action follow the same three-way order: a healing soldier goes to the healing shrine,
 * an unequipped one is kicked out, and an equipped one is recalled. Honey and equip slots are
 * changed locally before the database coroutine starts.
 */
using System.Collections.Generic;
using UnityEngine;

public class SoldierInfoDisplay : UIIcon
{
    DatabaseManager dbManager;
    PeopleInfoDisplay infoDisplay;

    BarrackDialog barrackDialog;

    #region Public Methods

    public void initialize(BarrackDialog barrackDialog)
    {
        dbManager = DatabaseManager.getRuntime();
        this.barrackDialog = barrackDialog;

        // Set Info Display
        infoDisplay = PeopleInfoDisplay.Create(null, PeopleInfoDisplay.Type.Complete, PeopleInfoDisplay.DataType.People);
        addChild(infoDisplay);
        infoDisplay.transform.parent = transform;
        infoDisplay.transform.localPosition = Vector3.zero;

        infoDisplay.completeAddStaminaBtnEventListener.OnTapDelegateList += fillStamina;
        infoDisplay.completeAddStaminaBtnEventListener.OnPressEndDelegateList += fillStamina;

        infoDisplay.functionBtnEventListener.OnTapDelegateList += functionBtnPressed;
        infoDisplay.functionBtnEventListener.OnPressEndDelegateList += functionBtnPressed;

        infoDisplay.equipBtnEventListener.OnTapDelegateList += onDetailBtnPressed;
        infoDisplay.equipBtnEventListener.OnPressEndDelegateList += onDetailBtnPressed;

        infoDisplay.completeProfessionIconEventListener.OnTouchStartDelegateList += onPressProfessionIcon;

        infoDisplay.completeCostTapUnlockEventListener.OnTapDelegateList += onPressUnlockBtn;
        infoDisplay.completeDirectTapUnlockEventListener.OnTapDelegateList += onPressUnlockBtn;
        hide();
    }

    public void setPeople(People people)
    {
        infoDisplay.setPeople(people);
        updateInfo();
    }

    #endregion

    #region Private Methods

    //定義按鈕內容
    public void updateInfo()
    {
        // With no soldier bound, the function button keeps its previous text.
        People people = infoDisplay.getPeople();
        if (people == null) return;

        if (people.isHealing)
        {
            infoDisplay.setFunctionBtnText(dbManager.localeString("dialogs", "healingShrine", "title"));
        }
        else if (!infoDisplay.getPeople().isEquippedByDino)
        {
            infoDisplay.setFunctionBtnText(dbManager.localeString("dialogs", "barrack", "kickOut"));
        }
        else
        {
            infoDisplay.setFunctionBtnText(dbManager.localeString("dialogs", "barrack", "recallBtn"));
        }
    }
    #endregion

    #region Public Methods

    public void functionBtnPressed(GameObject go)
    {
        // Assumes a soldier is bound; the checks mirror updateInfo so the label and the action
        // agree.
        People people = infoDisplay.getPeople();
        if (people.isHealing)
        {
            barrackDialog.moveToHealingShrine();
        }
        else if (!people.isEquippedByDino)
        {
            barrackDialog.kickOut(people);
        }
        else
        {
            barrackDialog.recall(this);
        }
    }

    public void recallSoldier()
    {
        People target = infoDisplay.getPeople();
        DinoDynamicInfoObject dinoInfo = target.getDino();
        // The soldier must be equipped. Its slot in the dino's equipPeopleIds is set to -1 and the
        // whole list is saved. For example, [12, 5, -1] with soldier 5 becomes [12, -1, -1].
        int indexOfPeople = dinoInfo.equipPeopleIds.FindIndex(x => x == target.id);
        target.updateDino(null);
        dinoInfo.equipPeopleIds[indexOfPeople] = -1;
        StartCoroutine(dbManager.changeEquipPeopleIds(dinoInfo.id, dinoInfo.equipPeopleIds));
        updateInfo();
    }

    public void onDetailBtnPressed(GameObject go)
    {
        barrackDialog.onDetailBtnPressed(infoDisplay.getPeople().id);
    }

    public void onPressProfessionIcon(GameObject go)
    {
        barrackDialog.showProfessionInfo(infoDisplay.getPeople(), go.transform.position);
    }

    public void onPressUnlockBtn(GameObject go)
    {
        // The dialog is given this info display before the unlock runs.
        barrackDialog.unlockSelectDisplay = infoDisplay;
        barrackDialog.onPressUnlockBtn();
    }

    public void fillStamina(GameObject go)
    {
        // If honey is short of the full-refill cost, the player is sent to the apiary. Otherwise
        // stamina is refilled and honey deducted locally, and a one-id list goes to the database
        // coroutine. For example, 120 honey with a cost of 50 leaves 70.
        if (dbManager.tribeInfo.honey < dbManager.peopleFullStaminaHoneyCost)
        {
            barrackDialog.moveToApiary();
            return;
        }
        var list = new List<int>();
        list.Add(infoDisplay.getPeople().id);
        infoDisplay.getPeople().refillStamina();
        dbManager.tribeInfo.honey -= dbManager.peopleFullStaminaHoneyCost;
        StartCoroutine(dbManager.peopleFillStamina(list));
    }

    public float getDisplayWidth()
    {
        return infoDisplay.getDisplayWidth();
    }

    public DinoDynamicInfoObject getDinoInfo()
    {
        return infoDisplay.getPeople().getDino();
    }

    public void setDataType(PeopleInfoDisplay.DataType dataType)
    {
        infoDisplay.setDataType(dataType);
    }

    public void setUnlockInfo(int unlockLevel, int haveWood, int needWood, int haveStone, int needStone, int needSoulgem)
    {
        infoDisplay.setUnlockInfo(unlockLevel, haveWood, needWood, haveStone, needStone, needSoulgem);
    }
    #endregion
}
