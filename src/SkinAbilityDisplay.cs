/*
 * Shows one skin skill line: a target icon, an attack or health icon, and a "+value" label colored
 * by skill type. The soldier icon sheet is loaded on first use and shared by all instances.
 */
using UnityEngine;

public class SkinAbilityDisplay : UIIcon {

    [Header("---- Component Handlers ---------------------------")]
    public SpriteRenderer targetIcon;
    public SpriteRenderer dpsHpIcon;
    public UILabel desc;

    [Header("---- Resources ------------------------------------")]
    public Sprite dinoHead;
    public Sprite dpsIcon;
    public Sprite hpIcon;

    private static SpriteSheet soldierHeads = null;

    public void setData(DinoSkinSkillInfo data)
    {
        if (soldierHeads == null) {
            soldierHeads = new SpriteSheet("Soldier/PVPSoldierHP/SoldierHpIcon_l");
        }

        // Target 0 is the dino; any other target picks a soldier head by its two-digit id, so 3
        // gives "03_green_l", drawn at 1.2 scale.
        if (data.target == 0)
        {
            targetIcon.sprite = dinoHead;
            targetIcon.transform.localScale = Vector3.one;
        }
        else
        {
            targetIcon.sprite = soldierHeads.get(data.target.ToString("00") + "_green_l");
            targetIcon.transform.localScale = new Vector3(1.2f, 1.2f, 1);
        }

        if (data.type == DinoSkinSkillType.ATK)
        {
            dpsHpIcon.sprite = dpsIcon;
            desc.color = new Color(1f, 0.776f, 0f);
        }
        else
        {
            dpsHpIcon.sprite = hpIcon;
            desc.color = new Color(0.863f, 0f, 0.098f);
        }

        // "#.#" drops a trailing zero, so 3 shows +3 and 2.5 shows +2.5.
        desc.text = "+" + data.value.ToString("#.#");
    }

}
