/*
 * Shows a dino's passive and active ability icons and, optionally, up to two equipped soldiers,
 * each with an info bubble that opens on touch. initialize must run first: it caches child
 * renderers by path, wires the touch handlers and hides the panel. setDino or show then call
 * updateInfo, which reads abilitySettings and the tribe's people list to fill the icons, the texts
 * and each soldier's element and special-avatar hint. Opening any bubble sets isShowingBubble, and
 * while the panel is visible Update closes every bubble on the next left-button release.
 */
using UnityEngine;

public class PVPDinoAbilityDesc : UIIcon
{
    /// <summary>
    /// Element badge sprites chosen by getElementIconSprite. Any element other than fire, wood or
    /// water gets null, which clears the badge.
    /// </summary>
    public Sprite elementSprite_Fire;
    public Sprite elementSprite_Water;
    public Sprite elementSprite_Wood;
    /// <summary>
    /// The hint sprite marks a soldier that has a special avatar ability. The matched sprite
    /// replaces it when that soldier isCompatibleWith this dino's static id.
    /// </summary>
    public Sprite specialAvatarHintSprite;
    public Sprite specialAvatarMatchedSprite;

    private DatabaseManager dbManager;
    private SpriteRenderer passiveIcon;
    private SpriteRenderer abilityIcon;
    private SpriteRenderer soldier1Icon;
    private SpriteRenderer soldier2Icon;
    private SpriteRenderer soldierElementIcon1;
    private SpriteRenderer soldierElementIcon2;
    private SpriteRenderer soldierSpecialAvatarHint1;
    private SpriteRenderer soldierSpecialAvatarHint2;
    private UIIcon passiveInfo;
    private UIIcon abilityInfo;
    private TextMeshEx passiveName;
    private TextMeshEx passiveDesc;
    private TextMeshEx abilityName;
    private TextMeshEx abilityDesc;
    private SoldierInfoBubble soldierInfo1;
    private SoldierInfoBubble soldierInfo2;
    /// <summary>
    /// Set by any show*Info handler that opens a bubble and cleared by hideAllInfoBubble. Update
    /// only checks for clicks while it is true.
    /// </summary>
    private bool isShowingBubble;

    /// <summary>
    /// Only the two-argument setDino assigns this field and dinoTribalInfo. The static overload
    /// leaves them unchanged, so if no dynamic dino was ever given, updateInfo skips the soldier
    /// section.
    /// </summary>
    private DinoDynamicInfoObject dinoDynamicInfo;
    private DinoStaticInfoObject dino;
    private TribalInfoObject dinoTribalInfo;
    private Sprite passiveDefault;
    /// <summary>
    /// When false, the soldier renderers and bubbles are never looked up and stay null. Each
    /// soldier path is gated on this flag, either directly or because the soldier touch handlers
    /// are never wired.
    /// </summary>
    private bool showSoldier;

    /// <summary>
    /// Must run before setDino, show or hide, since they use dbManager and the cached children.
    /// Each child name searched for here must exist under this transform.
    /// </summary>
    public void initialize(bool showSoldier = true)
    {
        dbManager = DatabaseManager.getRuntime();

        this.showSoldier = showSoldier;
        // Loaded once here; updateInfo uses it when abilitySettings has no entry for the passive
        // id.
        passiveDefault = Resources.Load<Sprite>("Ability/Icons/AbilityPassiveIconDefault");
        passiveIcon = transform.Find("PassiveIcon").GetComponent<SpriteRenderer>();
        abilityIcon = transform.Find("AbilityIcon").GetComponent<SpriteRenderer>();

        if (showSoldier)
        {
            soldier1Icon = transform.Find("SoldierIcon1").GetComponent<SpriteRenderer>();
            soldier2Icon = transform.Find("SoldierIcon2").GetComponent<SpriteRenderer>();
            soldierElementIcon1 = transform.Find("SoldierElementIcon1").GetComponent<SpriteRenderer>();
            soldierElementIcon2 = transform.Find("SoldierElementIcon2").GetComponent<SpriteRenderer>();
            soldierSpecialAvatarHint1 = transform.Find("SoldierSpecialAvatarHint1").GetComponent<SpriteRenderer>();
            soldierSpecialAvatarHint2 = transform.Find("SoldierSpecialAvatarHint2").GetComponent<SpriteRenderer>();
        }

        passiveInfo = transform.Find("PassiveInfo").GetComponent<UIIcon>();
        passiveName = transform.Find("PassiveInfo/Name").GetComponent<TextMeshEx>();
        passiveDesc = transform.Find("PassiveInfo/Desc").GetComponent<TextMeshEx>();
        abilityInfo = transform.Find("AbilityInfo").GetComponent<UIIcon>();
        abilityName = transform.Find("AbilityInfo/Name").GetComponent<TextMeshEx>();
        abilityDesc = transform.Find("AbilityInfo/Desc").GetComponent<TextMeshEx>();

        if (showSoldier)
        {
            soldierInfo1 = transform.Find("SoldierInfo1").GetComponent<SoldierInfoBubble>();
            // Each bubble is initialized here so that updateInfo can call setData on it later.
            soldierInfo1.initialize();
            soldierInfo2 = transform.Find("SoldierInfo2").GetComponent<SoldierInfoBubble>();
            soldierInfo2.initialize();
        }

        UIEventListener eventListener;

        eventListener = passiveIcon.GetComponent<UIEventListener>();
        // Bubbles open on touch start; closing them is left to Update and hideAllInfoBubble.
        eventListener.OnTouchStartDelegateList += showPassiveInfo;

        eventListener = abilityIcon.GetComponent<UIEventListener>();
        eventListener.OnTouchStartDelegateList += showAbilityInfo;

        if (showSoldier)
        {
            eventListener = soldier1Icon.GetComponent<UIEventListener>();
            eventListener.OnTouchStartDelegateList += showSoldier1Info;

            eventListener = soldier2Icon.GetComponent<UIEventListener>();
            eventListener.OnTouchStartDelegateList += showSoldier2Info;
        }

        // Ends hidden. The overridden hide also calls hideAllInfoBubble, which reads showSoldier,
        // so the flag must already be stored.
        hide();
    }

    /// <summary>
    /// Any left-button release, wherever it lands, closes all bubbles together; isHiding comes from
    /// the base class.
    /// </summary>
    void Update()
    {
        // click outside of bubble to hide it
        if(!isHiding() && isShowingBubble && Input.GetMouseButtonUp(0))
        {
            hideAllInfoBubble();
        }
    }

    /// <summary>
    /// Needs dino set first. A missing passive falls back to the default icon, and an active
    /// ability absent from abilitySettings leaves its icon and text as they were; its
    /// description needs at least three parameters.
    /// </summary>
    private void updateInfo()
    {
        // The passive icon path is Ability/Icons/ followed by the setting's abilityIcon name.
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

        // Unlike the active ability, the passive name and description are fetched whether or not
        // abilitySettings holds the id.
        passiveName.setText(dbManager.localeString("abilities", dino.passiveAbilityID.ToString(), "name"));
        passiveDesc.setText(dbManager.localeString("abilities", dino.passiveAbilityID.ToString(), "desc"));

        if (dbManager.abilitySettings.ContainsKey(dino.abilityID))
        {
            AbilityInfoObject abilityInfo = dbManager.abilitySettings[dino.abilityID];
            abilityName.setText(dbManager.localeString("abilities", abilityInfo.id, "name"));
            // The localized description is a format string; its {0}, {1} and {2} are filled with
            // the first three ability parameters.
            abilityDesc.setText(string.Format(dbManager.localeString("abilities", abilityInfo.id, "desc"), abilityInfo.parameters[0], abilityInfo.parameters[1], abilityInfo.parameters[2]));
        }

        if(dinoDynamicInfo != null && showSoldier)
        {
            // Slot 1 takes the first equipped people id and resolves it against the tribe's people
            // list. An empty list, or an id not in the list, gives null and the slot is hidden.
            People people = dinoDynamicInfo.equipPeopleIds.Count > 0 ?
                dinoTribalInfo.people.Find(x => x.id == dinoDynamicInfo.equipPeopleIds[0]) : null;
            if (people != null)
            {
                // The profession value is padded to three digits; for example, profession 7 loads
                // Soldier/Icons/Soldier_007.
                soldier1Icon.sprite = Resources.Load<Sprite>("Soldier/Icons/Soldier_" + ((int)people.profession).ToString("000"));
                soldierInfo1.setData(people, dino.id);
                soldier1Icon.gameObject.SetActive(true);
                soldierElementIcon1.gameObject.SetActive(true);
                // The hint object is activated even when its sprite is set to null below, so a
                // soldier without a special avatar shows an empty hint.
                soldierSpecialAvatarHint1.gameObject.SetActive(true);
                soldierElementIcon1.sprite = getElementIconSprite(people.element);
                if(people.hasSpecialAvatarAbility)
                {
                    soldierSpecialAvatarHint1.sprite = people.isCompatibleWith(dinoDynamicInfo.staticDataID) ?
                        specialAvatarMatchedSprite : specialAvatarHintSprite;
                }
                else
                {
                    soldierSpecialAvatarHint1.sprite = null;
                }
            }
            else
            {
                // An empty slot clears both sprites and deactivates the icon, element and hint
                // objects. The bubble keeps whatever data it had before.
                soldier1Icon.sprite = null;
                soldierElementIcon1.sprite = null;
                soldier1Icon.gameObject.SetActive(false);
                soldierElementIcon1.gameObject.SetActive(false);
                soldierSpecialAvatarHint1.gameObject.SetActive(false);
            }

            // Slot 2 repeats the slot 1 logic with the second id and needs at least two entries.
            people = dinoDynamicInfo.equipPeopleIds.Count > 1 ?
                dinoTribalInfo.people.Find(x => x.id == dinoDynamicInfo.equipPeopleIds[1]) : null;
            if (people != null)
            {
                soldier2Icon.sprite = Resources.Load<Sprite>("Soldier/Icons/Soldier_" + ((int)people.profession).ToString("000"));
                soldierInfo2.setData(people, dino.id);
                soldier2Icon.gameObject.SetActive(true);
                soldierElementIcon2.gameObject.SetActive(true);
                soldierSpecialAvatarHint2.gameObject.SetActive(true);
                soldierElementIcon2.sprite = getElementIconSprite(people.element);
                if (people.hasSpecialAvatarAbility)
                {
                    soldierSpecialAvatarHint2.sprite = people.isCompatibleWith(dinoDynamicInfo.staticDataID) ?
                        specialAvatarMatchedSprite : specialAvatarHintSprite;
                }
                else
                {
                    soldierSpecialAvatarHint2.sprite = null;
                }
            }
            else
            {
                soldier2Icon.sprite = null;
                soldierElementIcon2.sprite = null;
                soldier2Icon.gameObject.SetActive(false);
                soldierElementIcon2.gameObject.SetActive(false);
                soldierSpecialAvatarHint2.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Looks up static data by the dynamic dino's staticDataID and keeps the tribe for the soldier
    /// lookups, then refreshes at once.
    /// </summary>
    public void setDino(DinoDynamicInfoObject dino, TribalInfoObject tribalInfo)
    {
        this.dinoDynamicInfo = dino;
        this.dinoTribalInfo = tribalInfo;
        this.dino = dbManager.dinoSettings[dino.staticDataID];

        updateInfo();
    }
    /// <summary>
    /// Refreshes the abilities only. Any dynamic dino and tribe set earlier stay in place and still
    /// drive the soldier rows.
    /// </summary>
    public void setDino(DinoStaticInfoObject dino)
    {
        this.dino = dino;

        updateInfo();
    }

    /// <summary>
    /// An id of zero or below means there is no ability, so the tap does nothing and
    /// isShowingBubble is left as it was.
    /// </summary>
    public void showPassiveInfo(GameObject go)
    {
        if(dino.passiveAbilityID > 0)
        {
            passiveInfo.show();
            isShowingBubble = true;
        }
    }
    public void showAbilityInfo(GameObject go)
    {
        if(dino.abilityID > 0)
        {
            abilityInfo.show();
            isShowingBubble = true;
        }
    }
    /// <summary>
    /// Reads dinoDynamicInfo, so the two-argument setDino must have run first.
    /// </summary>
    public void showSoldier1Info(GameObject go)
    {
        if(dinoDynamicInfo.soldier1ID > 0)
        {
            soldierInfo1.show();
            isShowingBubble = true;
        }
    }
    public void showSoldier2Info(GameObject go)
    {
        if (dinoDynamicInfo.soldier2ID > 0)
        {
            soldierInfo2.show();
            isShowingBubble = true;
        }
    }

    /// <summary>
    /// The soldier bubbles exist only when showSoldier was true at initialize, which is why this
    /// guard is needed.
    /// </summary>
    public void hideAllInfoBubble()
    {
        passiveInfo.hide();
        abilityInfo.hide();

        if(showSoldier)
        {
            soldierInfo1.hide();
            soldierInfo2.hide();
        }
        isShowingBubble = false;
    }

    /// <summary>
    /// Refreshes before the base show so the panel never appears with old data; a dino must already
    /// be set.
    /// </summary>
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

    /// <summary>
    /// Maps fire, wood and water to the inspector sprites. Any other value returns null.
    /// </summary>
    private Sprite getElementIconSprite(Element element)
    {
        Sprite rSp = null;

        switch (element)
        {
        case Element.fire: rSp = elementSprite_Fire; break;
        case Element.wood: rSp = elementSprite_Wood; break;
        case Element.water: rSp = elementSprite_Water; break;
        }

        return rSp;
    }
}
