/*
 * Shows one patient in the healing shrine list. It wraps a PeopleInfoDisplay that it creates
 * itself, and turns that display's button, drag and icon events into calls on the owning
 * HealingShrineDialog, passing this entry's villager. initialize must run before setData, setType
 * or width, because all of them use peopleInfo.
 */
using UnityEngine;

public class HealingShrineDisplay : UIIcon
{
    DatabaseManager dbManager;
    private HealingShrineDialog healingShrineDialog;

    public People people;
    public PeopleInfoDisplay peopleInfo{ get; private set; }
    /// <summary>
    /// Reports the wrapped display's width, which the list uses for entry spacing and content
    /// width.
    /// </summary>
    public float width{
        get{
            return peopleInfo.getDisplayWidth();
        }
    }

    public void initialize(HealingShrineDialog healingShrineDialog)
    {
        dbManager = DatabaseManager.getRuntime();

        this.healingShrineDialog = healingShrineDialog;

        // Created without data and in simple mode; setData fills in the villager later.
        peopleInfo = PeopleInfoDisplay.Create(null, PeopleInfoDisplay.Type.Simple, PeopleInfoDisplay.DataType.People);
        peopleInfo.transform.parent = transform;
        peopleInfo.transform.localPosition = Vector3.zero;
        addChild(peopleInfo);

        // The function button is relabelled with the barrack's kick-out text and triggers
        // banishing.
        peopleInfo.functionBtnText.setText(dbManager.localeString("dialogs", "barrack", "kickOut"));
        peopleInfo.functionBtnEventListener.OnTapDelegateList += onBanishBtnPressed;
        peopleInfo.functionBtnEventListener.OnPressEndDelegateList += onBanishBtnPressed;
        // Dragging the villager portrait starts the dialog's drag with this entry.
        peopleInfo.simpleVillagerEventListener.OnDragStartDelegateList += startDrag;

        peopleInfo.simpleProfessionIconEventListener.OnTouchStartDelegateList += onPressProfessionIcon;
        peopleInfo.completeProfessionIconEventListener.OnTouchStartDelegateList += onPressProfessionIcon;

        peopleInfo.equipBtnEventListener.OnTapDelegateList += onDetailBtnPressed;
        peopleInfo.equipBtnEventListener.OnPressEndDelegateList += onDetailBtnPressed;
    }

    public void setData(People people)
    {
        this.people = people;
        peopleInfo.setPeople(people);
    }

    public void setType(PeopleInfoDisplay.Type displayType)
    {
        peopleInfo.setType(displayType);
    }

    public void onBanishBtnPressed(GameObject go)
    {
        healingShrineDialog.onBanish(people.id);
    }

    public void startDrag(GameObject go, Vector2 delta)
    {
        healingShrineDialog.startDrag(this);
        peopleInfo.hideVillager();
    }

    public void onPressProfessionIcon(GameObject go)
    {
        healingShrineDialog.showProfessionInfo(people.profession, go.transform.position);
    }

    public void onDetailBtnPressed(GameObject go)
    {
        healingShrineDialog.onDetailBtnPressed(people.id);
    }
}
