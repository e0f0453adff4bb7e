/*
 * Panel in the warrior selection dialog that shows one chosen soldier: stamina pips, element and
 * rank icons, HP and DPS, a name, an info bubble, a special avatar hint and an animated avatar.
 * setPeopleID looks up the soldier in the tribe info and refreshes everything; with no match, the
 * panel shows the drag hint instead. Update steps the avatar animation every frame and tweens the
 * pips when stamina changes. Refill, info and detail requests reach the dialog only while its
 * displayType is Simple.
 */
using System;
using UnityEngine;

public class WarriorDropPanel : UIIcon
{
    /// <summary>
    /// These three constants index staminaSprites.
    /// </summary>
    private const int STAMINA_YELLOW = 0;
    private const int STAMINA_RED = 1;
    private const int STAMINA_GRAY = 2;
    /// <summary>
    /// A stamina of this value or lower draws the filled pips red.
    /// </summary>
    private const int STAMINA_DANGER_LINE = 1;

    private DatabaseManager dbManager;
    private WarriorSelectionDialog warriorSelectionDialog;

    [Header("---- Components -----------------------------------")]
    public UIButton refillStaminaBtn;
    public SpriteRenderer[] staminaRenderers;
    public UIIcon status;
    public SpriteRenderer elementIcon;
    public SpriteRenderer rankIcon;
    public UILabel hpLbl;
    public UILabel dpsLbl;
    public SpriteRenderer specialAvatarHint;
    public UILabel soldierNameLbl;
    public UIIcon infoBubble;
    public UILabel infoText;
    public UIButton detailBtn;
    public UILabel dragHint;
    public BoxCollider2D dropArea;
    public UIIcon glow;
    private Transform avatar;
    private SkeletonFixedAnimation sAnim;
    [Header("---- Resources ------------------------------------")]
    public Sprite[] staminaSprites;
    public Sprite[] elementSprites;
    public Sprite[] rankSprites;
    public Sprite specialAvatarHintSprite;
    public Sprite specialAvatarMatchedSprite;
    public People people;

    /// <summary>
    /// The stamina value the pips were last set or tweened toward; Update compares it with the
    /// soldier's current stamina.
    /// </summary>
    private int lastStamina;
    private bool isShowingInfo;
    
    public void initialize(WarriorSelectionDialog warriorSelectionDialog)
    {
        dbManager = DatabaseManager.getRuntime();
        this.warriorSelectionDialog = warriorSelectionDialog;

        detailBtn.transform.Find("Text").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "dinoInfo", "toggleDino"));

        dragHint.GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "produceResource", "dropHint"));

        UIEventListener uiListener = refillStaminaBtn.GetComponent<UIEventListener>();
        uiListener.OnTapDelegateList += onPressRefillStaminaBtn;
        uiListener.OnPressEndDelegateList += onPressRefillStaminaBtn;

        uiListener = transform.GetComponent<UIEventListener>();
        uiListener.OnTouchStartDelegateList += onShowingInfo;

        uiListener = detailBtn.GetComponent<UIEventListener>();
        uiListener.OnTapDelegateList += onDetailBtnPressed;
        uiListener.OnPressEndDelegateList += onDetailBtnPressed;
    }

    private void Update()
    {
        // A hidden panel skips everything, including the avatar animation and the stamina tween.
        if (isHiding())
        {
            return;
        }

        // Click and close the infoBubble
        if (isShowingInfo && Input.GetMouseButtonUp(0))
        {
            infoBubble.hide();
            isShowingInfo = false;
        }

        if (people != null)
        {
            // The skeleton is advanced by hand with the frame time; sAnim is set by updateAvatar
            // whenever a soldier is present.
            sAnim.Update(Time.deltaTime);

            if (people.stamina != lastStamina)
            {
                // The tween takes 0.1 s per point of change. For example, going from 5 to 2 takes
                // 0.3 s, and each intermediate value is truncated to an int before drawing.
                float howLongToChange = 0.1f * Mathf.Abs(lastStamina - people.stamina);
                CocosAction.RunAction(gameObject,
                                      CCActionTween.Create(howLongToChange,
                                                           value =>
                {
                    updateStaminaRenderer((int)value, people.maxStamina);
                },
                                                           lastStamina,
                                                           people.stamina));
                // lastStamina is updated at once, so a later change tweens from the new value
                // rather than waiting for this tween to end.
                lastStamina = people.stamina;
            }
        }
    }

    public void setPeopleID(int id)
    {

        // Find returns null when no soldier has this id, which leads to the empty-panel branch of
        // updateInfo.
        people = dbManager.tribeInfo.people.Find(x => x.id == id);
        if (people != null)
        {
            // Synced on selection so Update does not tween from a stale value.
            lastStamina = people.stamina;
        }
        updateInfo();
    }

    private void updateInfo()
    {

        if (people != null)
        {
            updateStaminaRenderer(people.stamina, people.maxStamina);
            updateSoldierInfo();
            status.show();
            dragHint.hide();
        }
        else
        {
            specialAvatarHint.sprite = null;
            status.hide();
            dragHint.show();
        }
        updateAvatar();
    }

    private void updateStaminaRenderer(int currentStamina, int maxStamina)
    {
        // The refill button follows the soldier's actual stamina, not the value being drawn during
        // a tween, and it needs people to be non-null.
        refillStaminaBtn.enabled = people.stamina < people.maxStamina;

        // For example, with 5 renderers, maxStamina 3 and currentStamina 1: pip 0 is red because 1
        // is at or below the danger line, pips 1 and 2 are gray, and pips 3 and 4 have no sprite.
        for (int i = 0; i < staminaRenderers.Length; ++i)
        {
            if (i >= maxStamina) // 不該顯示
            {
                staminaRenderers[i].sprite = null;
            }
            else if (i >= currentStamina) // 體力空缺
            {
                staminaRenderers[i].sprite = staminaSprites[STAMINA_GRAY];
            }
            else // 體力存在
            {
                staminaRenderers[i].sprite = staminaSprites[(currentStamina <= STAMINA_DANGER_LINE) ? STAMINA_RED : STAMINA_YELLOW];
            }
        }
    }

    private void updateSoldierInfo()
    {
        // The element and rank enum values index the sprite arrays directly, so the arrays must
        // cover every value.
        elementIcon.sprite = elementSprites[(int)people.element];
        rankIcon.sprite = rankSprites[(int)people.rank];
        hpLbl.textEx = "HP:"+people.hp;
        dpsLbl.textEx = "DPS:"+people.dps;

        if (people.hasSpecialAvatarAbility)
        {
            // Matched sprite when compatible with the dialog's dino, the same dino the text hint
            // below checks.
            specialAvatarHint.sprite = people.isCompatibleWith(warriorSelectionDialog.dinoInfo.staticDataID) ? specialAvatarMatchedSprite :  specialAvatarHintSprite;
        }
        else
        {
            specialAvatarHint.sprite = null;
        }

        soldierNameLbl.textEx = dbManager.localeString("profession", people.profession.ToString(), "name");
        // The profession description is followed by the special avatar text, which is empty for
        // soldiers without the ability.
        infoText.textEx = dbManager.localeString("profession", people.profession.ToString(), "desc") + getSpecialAvatarHint();
    }

    private string getSpecialAvatarHint()
    {
        if (!people.hasSpecialAvatarAbility)
        {
            return string.Empty;
        }

        // Two <p> tags separate the hint from the profession description above it.
        string descStringOfSpecialAvatarAbility = "<p><p>" + dbManager.localeString("dialogs","dinoInfo", "specialSoldierHint");
        SpecialAvatarSetting specialAvatarSetting = dbManager.specialAvatarSettings[people.avatar.getAvatarID()];

        if (people.isCompatibleWith(warriorSelectionDialog.dinoInfo.staticDataID))
        {
            // When compatible, the ability descriptions are joined with a separator between them
            // and none after the last. Three ids give desc, separator, desc, separator, desc.
            for (int i = 0; i < specialAvatarSetting.abilityIDs.Length; ++i)
            {
                descStringOfSpecialAvatarAbility += dbManager.localeString("abilities", specialAvatarSetting.abilityIDs[i], "desc");

                if (i != specialAvatarSetting.abilityIDs.Length - 1)
                {
                    descStringOfSpecialAvatarAbility += dbManager.localeString("dialogs", "symbol", "dayton");
                }
            }
        }
        else
        {
            // When not compatible, the localized format string receives the name of the dino this
            // avatar setting belongs to.
            descStringOfSpecialAvatarAbility +=
                String.Format(dbManager.localeString("dialogs", "dinoInfo", "specialSoldierNoBonus"),
                              dbManager.localeString("dinos", specialAvatarSetting.dinoStaticID, "name"));
        }

        return descStringOfSpecialAvatarAbility;
    }

    private void updateAvatar()
    {
        if (avatar != null)
        {
            // Any previous avatar is destroyed first, so each refresh builds a new one.
            Destroy(avatar.gameObject);
        }

        if (people != null)
        {
            // The profession's numeric value is zero-padded to three digits, so 7 becomes "007".
            Transform avatarPrefab = AssetBundleResources.getSoldierUIPrefab(((int)people.profession).ToString("000"));
            avatar = Instantiate<Transform>(avatarPrefab);
            avatar.parent = transform;
            avatar.localPosition = new Vector3(0, 0, -0.3f);
            sAnim = avatar.Find("Soldier").GetComponent<SkeletonFixedAnimation>();
            // The avatar plays "idle" on track 0 and loops.
            sAnim.state.SetAnimation(0, "idle", true);
        }
    }

    public override void hide()
    {
        // Hiding destroys the avatar; it is only rebuilt by updateAvatar through setPeopleID.
        if (avatar != null)
        {
            Destroy(avatar.gameObject);
        }

        status.hide();
        dragHint.hide();
        glow.hide();
        isShowingInfo = false;
        infoBubble.hide();
        base.hide();
    }

    public void onPressRefillStaminaBtn(GameObject go)
    {
        // Refill, info and detail act only while the list is Simple (folded).
        if (warriorSelectionDialog.displayType == PeopleInfoDisplay.Type.Simple)
        {
            warriorSelectionDialog.onRefillStamina(people);
        }
    }

    public void onShowingInfo(GameObject go)
    {
        // The bubble opens only when a soldier is shown and the bubble is not already open.
        if (people != null && !isShowingInfo && warriorSelectionDialog.displayType == PeopleInfoDisplay.Type.Simple)
        {
            infoBubble.show();
            isShowingInfo = true;
        }
    }

    public void onDetailBtnPressed(GameObject go)
    {
        if (warriorSelectionDialog.displayType == PeopleInfoDisplay.Type.Simple)
        {
            warriorSelectionDialog.onDetailBtnPressed(people);
        }
    }
}
