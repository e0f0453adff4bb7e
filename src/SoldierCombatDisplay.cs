/*
 * Shows one soldier's element, icon, stamina pips and a selectable stamina plan for PVP combat.
 * initialize builds four stamina choices, wires the icon touch to the info bubble and the switch
 * button to plan cycling, and hides everything. setData then binds a People and refreshes through
 * updateInfo, which hides the whole display when the soldier is null. The field index selects both
 * the current choice and its planMarks entry, so planMarks needs an entry for every choice.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class SoldierCombatDisplay : UIIcon
{
    public UIIcon element;
    public UIIcon soldierIcon;
    public UILabel staminaCostLabel;
    public UIButton switchBtn;

    public StaminaDisplay staminaDisplay;
    public SoldierInfoBubble soldierInfo;
    public UIIcon[] planMarks;

    public ImageFloatText amount;
    public UIIcon planGroup;

    /// <summary>
    /// Position in staminaChoices and planMarks; 0 is the zero-cost plan.
    /// </summary>
    private int index = 0;
    Sprite[] elementSprites;
    People people;
    public List<StaminaChoice> staminaChoices { get; private set; }

    bool isShowingBubble = false;

    #region Public Methods

    public void initialize(Sprite[] elementSprites)
    {
        staminaChoices = new List<StaminaChoice>();
        // Arguments are min stamina, max stamina and amount. For example, the third choice shows
        // "2~4" with amount 6 and can be picked only when the soldier has at least 2 stamina.
        staminaChoices.Add(new StaminaChoice(0, 0, 0));
        staminaChoices.Add(new StaminaChoice(1, 1, 3));
        staminaChoices.Add(new StaminaChoice(2, 4, 6));
        staminaChoices.Add(new StaminaChoice(5, 7, 9));

        this.elementSprites = elementSprites;
        staminaDisplay.initialize();
        soldierInfo.initialize();
        amount.init(0, "PVP/Textures/number");
        index = 0;

        String switchBtnLabel = DatabaseManager.getRuntime().localeString("dialogs", "pvp", "switchBtnLabel");
        switchBtn.transform.Find("Label").GetComponent<TextMeshEx>().setText(switchBtnLabel);

        UIEventListener listener = soldierIcon.GetComponent<UIEventListener>();
        listener.OnTouchStartDelegateList += showSoldierInfo;

        listener = switchBtn.GetComponent<UIEventListener>();
        listener.OnPressEndDelegateList += switchBtnPressed;
        listener.OnTapDelegateList += switchBtnPressed;
        hide();
    }

    private void Update()
    {
        if (!soldierIcon.isHiding())
        {
            // The bubble closes on the next left-button release while the icon is visible.
            if (isShowingBubble && Input.GetMouseButtonUp(0))
            {
                hideSoldierInfo();
            }
        }
    }



    public void setData(People people)
    {
        // Binding a different soldier, or null, hides the old plan mark and resets the plan to the
        // zero-cost choice. Rebinding the same soldier keeps the plan.
        if (this.people != people || people == null)
        {
            planMarks[index].hide();
            index = 0;
        }
        this.people = people;
        soldierInfo.setData(people);
        updateInfo();
    }

    public void updateInfo()
    {
        if (people != null)
        {
            planGroup.show();
            staminaDisplay.show();
            element.show();
            soldierIcon.show();

            // The element enum value indexes elementSprites. The profession is padded to three
            // digits, so profession 7 loads "Soldier/Icons/Soldier_007".
            element.spriteRenderer.sprite = elementSprites[(int)people.element];
            staminaDisplay.setStamina(people.stamina,people.maxStamina);
            soldierIcon.spriteRenderer.sprite = Resources.Load<Sprite>("Soldier/Icons/Soldier_" + ((int)people.profession).ToString("000"));
            staminaCostLabel.text = staminaChoices[index].minStamina + "~" + staminaChoices[index].maxStamina;
            planMarks[index].show();
            amount.gameObject.SetActive(true);
            amount.setTextInt(staminaChoices[index].amount, Element.none, enumElementRelation.None);
            amount.setTextLocalScale(new Vector3(2, 2));

		}
		else
		{
			hide();
		}
	}

    public void switchBtnPressed(GameObject go)
    {
        planMarks[index].hide();
        index++;
        // Requires a bound soldier. The plan advances and wraps to 0 past the last choice, or when
        // stamina is below the next choice's minimum. With stamina 3, indices run 0, 1, 2, then
        // back to 0, because choice 3 needs 5.
        if (index >= staminaChoices.Count || people.stamina < staminaChoices[index].minStamina)
        {
            index = 0;
        }
        planMarks[index].show();
        staminaCostLabel.text = staminaChoices[index].minStamina + "~" + staminaChoices[index].maxStamina;
        amount.setTextInt(staminaChoices[index].amount, Element.none, enumElementRelation.None);
        amount.setTextLocalScale(new Vector3(2, 2));
    }

    public void showSoldierInfo(GameObject go)
    {
        if (people != null)
        {
            soldierInfo.show();
            isShowingBubble = true;
        }
    }

    public void hideSoldierInfo()
    {
        soldierInfo.hide();
        isShowingBubble = false;
    }

    public StaminaChoice getCurStaminChoice()
    {
        // With no soldier this returns an all-zero choice, and isStaminaChoiceZero reports false.
        if (people == null) return new StaminaChoice();
        return staminaChoices[index];
    }

    public bool isStaminaChoiceZero()
    {
        if (people == null) return false;
        return index == 0;
    }

    #endregion

    #region Override Methods

    /// <summary>
    /// Hides every plan mark and closes the bubble; updateInfo re-shows only the mark at index.
    /// </summary>
    public override void hide()
    {
        base.hide();
        planGroup.hide();
        soldierIcon.hide();
        element.hide();
        staminaDisplay.hide();
        hideSoldierInfo();
        amount.gameObject.SetActive(false);
        foreach (UIIcon mark in planMarks)
        {
            mark.hide();
        }
    }

    public override void show()
    {
        base.show();
        updateInfo();
    }


    #endregion

    /// <summary>
    /// One selectable plan: the stamina range shown on the label and the amount shown in the
    /// floating number.
    /// </summary>
    public class StaminaChoice
    {
        public int minStamina;
        public int maxStamina;
        public int amount;

        public StaminaChoice() { }

        public StaminaChoice(int minStamina, int maxStamina, int amount)
        {
            this.minStamina = minStamina;
            this.maxStamina = maxStamina;
            this.amount = amount;
        }
    }
}
