/*
 * Shows three soul slots, each with a dino icon, an ability-description bubble and a lock icon.
 * show takes a list of at least three entries: a value below -1 is a locked slot, -1 an empty
 * slot, and any other value a dino ID. Dino IDs are looked up in the tribe set by
 * setTargetTribalInfo, or in the player's own tribe if none is set. initialize hooks touch on each
 * slot; pressing a filled slot opens its bubble, and Update closes all bubbles on the next
 * release. hide disables the slot colliders and show enables them again.
 */
using UnityEngine;
using System.Collections.Generic;

public class DinoSoulDisplay : UIIcon
{
    protected DatabaseManager dbManager;

    public SpriteRenderer[] slots;

    public UIIcon[] infoBubbles;
    public TextMeshEx[] infoTitles;
    public TextMeshEx[] infoLabels;

    public UIIcon[] lockIcons;

    protected List<int> targetList;
    protected bool isShowingBubble = false;

    private TribalInfoObject targetTribalInfo;

    public void setTargetTribalInfo(TribalInfoObject targetTribalInfo)
    {
        this.targetTribalInfo = targetTribalInfo;
    }

    public void initialize()
    {
        dbManager = DatabaseManager.getRuntime();

        UIEventListener e;
        for (int i = 0; i < 3; i++)
        {
            e = slots[i].GetComponent<UIEventListener>();
            e.OnTouchStartDelegateList += onPressSlot;
        }
    }

    public void show(List<int> targetList, SoulEquipDialog.FilterType type)
    {
        this.targetList = targetList;

        for (int i = 0; i < 3; i++)
        {
            // Example: -2 shows an empty, locked slot; -1 an empty, unlocked one.
            if (targetList[i] < -1)
            {
                slots[i].sprite = null;
                lockIcons[i].show();
            }
            else if (targetList[i] < 0)
            {
                slots[i].sprite = null;
                lockIcons[i].hide();
            }
            else
            {
                TribalInfoObject target = targetTribalInfo == null ? dbManager.tribeInfo : targetTribalInfo;
                // The dino must be present in the chosen tribe's dinos for its staticDataID to be
                // read.
                DinoDynamicInfoObject dDynamic = target.dinos.Find(x => x.id == targetList[i]);
                DinoStaticInfoObject dStatic = dbManager.dinoSettings[dDynamic.staticDataID];

                // The skin number is padded to five digits, so skin 12 loads "DinoPick_No00012".
                slots[i].sprite = Resources.Load<Sprite>("Dino/Icons/DinoPick_No" + dDynamic.curSkin.ToString("00000"));

                infoTitles[i].setText(dbManager.localeString("dinos", dDynamic.staticDataID, "name"));
                int abilityId;
                // The dino filter uses dinoAbilityId, discover uses discoverAbilityId, and any
                // other filter uses defenseAbilityId.
                switch (type)
                {
                    case SoulEquipDialog.FilterType.dino:
                        abilityId = dStatic.dinoAbilityId;
                        break;
                    case SoulEquipDialog.FilterType.discover:
                        abilityId = dStatic.discoverAbilityId;
                        break;
                    default:
                        abilityId = dStatic.defenseAbilityId;
                        break;
                }
                // The soul level is the value inserted into the ability description.
                infoLabels[i].setText(dbManager.localeStringWithValue(dDynamic.soulLevel,
                    "abilities", abilityId.ToString(), "desc"));

                lockIcons[i].hide();
            }
        }

        this.isShowingBubble = false;
        for (int i = 0; i < 3; i++)
        {
            slots[i].GetComponent<BoxCollider2D>().enabled = true;
        }

        base.show();
    }

    void Update()
    {
        if (!isHiding() && isShowingBubble && Input.GetMouseButtonUp(0))
        {
            hideAllInfoBubbles();
        }
    }

    public override void hide()
    {
        for (int i = 0; i < 3; i++)
        {
            // Colliders are turned off so hidden slots receive no touches.
            slots[i].GetComponent<BoxCollider2D>().enabled = false;
            lockIcons[i].hide();
        }
        hideAllInfoBubbles();
        base.hide();
    }

    public void hideAllInfoBubbles()
    {
        for (int i = 0; i < 3; i++)
        {
            infoBubbles[i].hide();
        }
        this.isShowingBubble = false;
    }

    public void onPressSlot(GameObject go)
    {
        // The slot's UIComponent id indexes targetList and infoBubbles, so slots must carry ids 0
        // to 2 in order.
        int id = go.GetComponent<UIComponent>().id;
        if (targetList[id] > 0)
        {
            infoBubbles[id].show();
            this.isShowingBubble = true;
        }
    }
}
