/*
 * Shows, for the combat screen, a dino's passive and active ability icons, their names and
 * descriptions in tap-to-open info bubbles, and the two soldiers equipped to it. initialize must
 * run first: it caches the database and child components, hooks touch events on the two icons and
 * hides the panel. setDino stores the dino and calls updateInfo, and show calls updateInfo again
 * before displaying. The dynamic overload of setDino also supplies soldiers; the static one
 * supplies only the abilities. isShowingBubble records an open bubble so that Update can close it.
 */
using UnityEngine;

public class DinoAbilityDescForCombat : UIIcon
{
    DatabaseManager dbManager;

    public SpriteRenderer passiveIcon;
    public SpriteRenderer abilityIcon;
    public SoldierCombatDisplay soldier1Display;
    public SoldierCombatDisplay soldier2Display;

    UIIcon passiveInfo;
    UIIcon abilityInfo;
    TextMeshEx passiveName;
    TextMeshEx passiveDesc;
    TextMeshEx abilityName;
    TextMeshEx abilityDesc;

    DinoDynamicInfoObject dinoDynamicInfo;
    DinoStaticInfoObject dino;
    bool isShowingBubble = false;

    public Sprite[] elementSprites;

    public Sprite passiveDefault;

    public void initialize()
    {
        dbManager = DatabaseManager.getRuntime();
        // The loaded sprite replaces any passiveDefault set in the inspector; updateInfo falls
        // back to it when the passive ID has no ability settings.
        passiveDefault = Resources.Load<Sprite>("Ability/Icons/AbilityPassiveIconDefault");
        passiveInfo = transform.Find("PassiveInfo").GetComponent<UIIcon>();
        passiveName = transform.Find("PassiveInfo/Name").GetComponent<TextMeshEx>();
        passiveDesc = transform.Find("PassiveInfo/Desc").GetComponent<TextMeshEx>();

        abilityInfo = transform.Find("AbilityInfo").GetComponent<UIIcon>();
        abilityName = transform.Find("AbilityInfo/Name").GetComponent<TextMeshEx>();
        abilityDesc = transform.Find("AbilityInfo/Desc").GetComponent<TextMeshEx>();
        // Both soldier displays get the element sprites here, before updateInfo passes them any
        // People data.
        soldier1Display.initialize(elementSprites);
        soldier2Display.initialize(elementSprites);

        UIEventListener e = passiveIcon.GetComponent<UIEventListener>();
        e.OnTouchStartDelegateList += showPassiveInfo;
        
        e = abilityIcon.GetComponent<UIEventListener>();
        e.OnTouchStartDelegateList += showAbilityInfo;

        // hide also hides both bubbles, so it must come after passiveInfo and abilityInfo are
        // looked up.
        hide();
    }

    void Update()
    {
        // While the panel is visible, the first mouse-button release after a bubble opened closes
        // every bubble.
        if (!isHiding() && isShowingBubble && Input.GetMouseButtonUp(0))
        {
            hideAllInfoBubble();
        }
    }

    void updateInfo()
    {
        // Only the passive icon has a fallback; an abilityID missing from abilitySettings leaves
        // the ability icon as it was.
        if (dbManager.abilitySettings.ContainsKey(dino.passiveAbilityID))
        {
            passiveIcon.sprite = Resources.Load<Sprite>("Ability/Icons/" + dbManager.abilitySettings[dino.passiveAbilityID].abilityIcon);
        }
        else
        {
            passiveIcon.sprite = passiveDefault;
        }

        if (dbManager.abilitySettings.ContainsKey(dino.abilityID))
        {
            abilityIcon.sprite = Resources.Load<Sprite>("Ability/Icons/" + dbManager.abilitySettings[dino.abilityID].abilityIcon);
        }

        // Passive name and description are looked up by the ID alone, whether or not
        // abilitySettings has an entry for it.
        passiveName.setText(dbManager.localeString("abilities", dino.passiveAbilityID.ToString(), "name"));
        passiveDesc.setText(dbManager.localeString("abilities", dino.passiveAbilityID.ToString(), "desc"));

        // Like the icon lookup above, an abilityID missing from abilitySettings keeps the old labels.
        if (dbManager.abilitySettings.ContainsKey(dino.abilityID))
        {
            AbilityInfoObject abilityInfoObject = dbManager.abilitySettings[dino.abilityID];
            abilityName.setText(dbManager.localeString("abilities", abilityInfoObject.id, "name"));
            // The localized description is a format string whose {0} to {2} take the first three
            // parameters, so parameters must hold at least three entries.
            abilityDesc.setText(string.Format(
                    dbManager.localeString("abilities", abilityInfoObject.id, "desc"),
                    abilityInfoObject.parameters[0],
                    abilityInfoObject.parameters[1],
                    abilityInfoObject.parameters[2]
                ));
        }

        // Soldiers refresh only while dynamic info is held; the static setDino overload does not
        // clear it.
        if (dinoDynamicInfo != null)
        {
            // Each slot uses one equipped people ID in order; a missing slot or an ID not found in
            // the tribe passes null to setData.
            People p1 = dinoDynamicInfo.equipPeopleIds.Count > 0 ? dbManager.tribeInfo.people.Find(x => x.id == dinoDynamicInfo.equipPeopleIds[0]) : null;
            soldier1Display.setData(p1);
            
            
            People p2 = dinoDynamicInfo.equipPeopleIds.Count > 1 ? dbManager.tribeInfo.people.Find(x => x.id == dinoDynamicInfo.equipPeopleIds[1]) : null;
            soldier2Display.setData(p2);
        }
    }

    /// <summary>
    /// True if either soldier display reports a zero stamina choice; soldier 1 is checked first.
    /// </summary>
    public bool isAnySoldierStaminaZero()
    {
        if (soldier1Display.isStaminaChoiceZero())
        {
            return true;
        }
        if (soldier2Display.isStaminaChoiceZero())
        {
            return true;
        }

        return false;
    }
    public void setDino(DinoDynamicInfoObject dino)
    {
        this.dinoDynamicInfo = dino;
        // Static settings are looked up by the dynamic dino's staticDataID.
        this.dino = dbManager.dinoSettings[dino.staticDataID];
        updateInfo();
    }

    public void setDino(DinoStaticInfoObject dino)
    {
        this.dino = dino;
        updateInfo();
    }

    public void showPassiveInfo(GameObject go)
    {
        // An ID of zero or below counts as no ability, so tapping the icon opens nothing.
        if (this.dino.passiveAbilityID > 0)
        {
            passiveInfo.show();
            isShowingBubble = true;
        }
    }

    public void showAbilityInfo(GameObject go)
    {
        if (this.dino.abilityID > 0)
        {
            abilityInfo.show();
            isShowingBubble = true;
        }
    }

    public void hideAllInfoBubble()
    {
        passiveInfo.hide();
        abilityInfo.hide();
        isShowingBubble = false;
    }

    public override void show()
    {
        updateInfo();
        base.show();
    }

    public override void hide()
    {
        hideAllInfoBubble();
        base.hide();
    }
}
