/*
 * Replay version of the dino soul panel. It fills three slots from targetList and looks each dino
 * up in the given tribe's dinos, showing its skin icon, localized name, and the ability chosen by
 * the filter. It then re-enables the slot colliders and calls the base show().
 */
using System.Collections.Generic;
using UnityEngine;

public class PVPReplayDinoSoulDisplay : DinoSoulDisplay
{
    public void show(List<int> targetList, SoulEquipDialog.FilterType type, TribalInfoObject tribalInfoObject)
    {
        this.targetList = targetList;
        // targetList needs at least three entries; below -1 means a locked slot, -1 an empty
        // unlocked slot, and anything else a dino id.
        for (int i = 0; i < 3; ++i)
        {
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
                // An id not found in the tribe gives null from Find, and the next line then
                // throws.
                DinoDynamicInfoObject dinoObject = tribalInfoObject.dinos.Find(x => x.id == targetList[i]);
                DinoStaticInfoObject statObject = dbManager.dinoSettings[dinoObject.staticDataID];

                // The skin number is padded to five digits, so skin 42 loads DinoPick_No00042.
                slots[i].sprite = Resources.Load<Sprite>("Dino/Icons/DinoPick_No" + dinoObject.curSkin.ToString("00000"));
                infoTitles[i].setText(dbManager.localeString(new object[]{"dinos", dinoObject.staticDataID, "name"}));
                int abilityId = 0;
                switch (type)
                {
                    // Any filter other than dino or discover falls through to the defense ability.
                    case SoulEquipDialog.FilterType.dino:
                        abilityId = statObject.dinoAbilityId;
                        break;
                    case SoulEquipDialog.FilterType.discover:
                        abilityId = statObject.discoverAbilityId;
                        break;
                    default:
                        abilityId = statObject.defenseAbilityId;
                        break;
                }
                // The ability description is localized with the dino's soul level as its value.
                infoLabels[i].setText(dbManager.localeStringWithValue(
                    dinoObject.soulLevel, new object[]{"abilities", abilityId.ToString(), "desc"}));
                lockIcons[i].hide();
            }
        }

        isShowingBubble = false;
        for (int i = 0; i < 3; ++i)
        {
            slots[i].GetComponent<BoxCollider2D>().enabled = true;
        }
        show();
    }
}
