/*
 * Fills and positions a speech-bubble panel describing a soldier: a profession name, floored
 * attack and hit point values, a description and, where relevant, ability text. initialize must
 * run first; it finds the child transforms and labels by name and hides the panel. Both setData
 * overloads fill content only for attacker-type people. The overload that takes a dino id also
 * appends the avatar's ability description when the soldier is compatible with that dino.
 * setItemData instead describes the soldier tied to an item type, and setPosition points the quote
 * at a launch point and shifts the bubble and its labels with it.
 */
using System;
using UnityEngine;

public class SoldierInfoBubble : UIIcon
{
    DatabaseManager dbManager;

    Transform bubble;
    Transform quote;

    Transform iconATK;
    Transform iconHP;

    TextMeshEx nameLabel;
    TextMeshEx desc;

    UILabel dps;
    UILabel hp;

    public void initialize()
    {
        dbManager = DatabaseManager.getRuntime();

        bubble = transform.Find("Bubble");
        quote = transform.Find("Quote");

        iconATK = transform.Find("icon_ATK");
        iconHP = transform.Find("icon_HP");

        nameLabel = transform.Find("Name").GetComponent<TextMeshEx>();
        desc = transform.Find("Desc").GetComponent<TextMeshEx>();
        // DPS and HP labels are optional in the prefab, and setData and setPosition skip them
        // when absent.
        if (transform.Find("DPS"))
        {
            dps = transform.Find("DPS").GetComponent<UILabel>();
        }
        if (transform.Find("HP"))
        {
            hp = transform.Find("HP").GetComponent<UILabel>();
        }

        hide();
    }

    public void setData(People peopleData)
    {
        if (peopleData == null)
        {
            return;
        }
        if (peopleData.type == People.Type.attacker)
        {
            nameLabel.setText(dbManager.localeString("profession", peopleData.profession.ToString(), "name"));
            // Values are floored before display, so 12.9 shows as 12.
            if (dps != null) dps.text = Mathf.FloorToInt((float)peopleData.dps).ToString();
            if (hp != null) hp.text = Mathf.FloorToInt((float)peopleData.hp).ToString();
            desc.setText(dbManager.localeString("profession", peopleData.profession.ToString(), "desc") + getSpecialAvatarHint(peopleData));
        }
    }

    public void setData(People peopleData, int dinoStaticDataID)
    {
        if (peopleData == null)
        {
            return;
        }
        if (peopleData.type == People.Type.attacker)
        {
            nameLabel.setText(dbManager.localeString("profession", peopleData.profession.ToString(), "name"));
            if (dps != null) dps.text = Mathf.FloorToInt((float)peopleData.dps).ToString();
            if (hp != null) hp.text = Mathf.FloorToInt((float)peopleData.hp).ToString();

            String descText = dbManager.localeString("profession", peopleData.profession.ToString(), "desc") + getSpecialAvatarHint(peopleData);

            if (peopleData.isCompatibleWith(dinoStaticDataID))
            {
                int avatarID = peopleData.avatar.getAvatarID();
                if (dbManager.abilitySettings.ContainsKey(avatarID))
                {
                    var ability = dbManager.abilitySettings[avatarID];
                    // The ability's locale description is a format string filled with its first
                    // three parameters and appended after a paragraph tag.
                    descText += "<p>" + string.Format(dbManager.localeString("abilities", ability.id, "desc"),
                        ability.parameters[0],
                        ability.parameters[1],
                        ability.parameters[2]);
                }
            }

            desc.setText(descText);
        }
    }

    private string getSpecialAvatarHint(People p)
    {
        // Ordinary soldiers add no hint text.
        if (!p.hasSpecialAvatarAbility)
        {
            return String.Empty;
        }

        String hintText = "<p><p>" + dbManager.localeString("dialogs", "dinoInfo", "specialSoldierHint");

        // This is indexed without a check, so every soldier flagged with a special ability needs
        // an entry under its avatar id.
        SpecialAvatarSetting setting = dbManager.specialAvatarSettings[p.avatar.getAvatarID()];

        // Bonus abilities are listed only when the soldier is equipped by a compatible dino.
        // Otherwise the hint names the dino that the soldier's avatar setting refers to.
        if (p.isEquippedByDino && p.isCompatibleWith(p.getDino().staticDataID))
        {
            for (int i = 0; i < setting.abilityIDs.Length; i++)
            {                
                hintText += dbManager.localeString("abilities", setting.abilityIDs[i], "desc");
                // A separator goes between entries but not after the last one.
                if (i != setting.abilityIDs.Length - 1)
                {
                    hintText += dbManager.localeString("dialogs", "symbol", "dayton");
                }
            }
        }
        else
        {
            hintText += string.Format(dbManager.localeString("dialogs", "dinoInfo", "specialSoldierNoBonus"), dbManager.localeString("dinos", setting.dinoStaticID, "name"));
        }
        return hintText;
    }

    public void setItemData(int type)
    {
        int peopleStaticID = dbManager.getItemSoldierID(type);
        // An id of 0 or below leaves both labels unchanged.
        if (peopleStaticID > 0)
        {
            nameLabel.setText(dbManager.getItemDesc(type));
            desc.setText(dbManager.localeString("soldiers", peopleStaticID, "desc"));
        }
    }

    public void setPosition(Vector3 launchPosition)
    {
        const float border_X1 = -3.0F;
        const float border_X2 = 3.0F;

        const float x_Min = -5.0F;
        float x_Max = 5.0F;

        float deltaX;
        float deltaY = launchPosition.y - transform.position.y;
        // Maps the launch point's x offset from the range −5..5 onto 0..1, without clamping. An
        // offset of 2 gives (2 + 5) / 10 = 0.7.
        float rate = (launchPosition.x - transform.position.x - x_Min) / (x_Max - x_Min);

        Vector3 p;

        p = quote.transform.localPosition;
        // The quote pointer is placed directly at the launch point, relative to this panel.
        p.x = launchPosition.x - transform.position.x;
        p.y = deltaY;
        quote.transform.localPosition = p;

        p = bubble.transform.localPosition;
        // The bubble's x follows rate across −3..3, so 0.7 gives 1.2. deltaX records how far the
        // bubble moved and is added to each label and icon below so they move with it.
        p.x = (border_X2 - border_X1) * rate + border_X1;
        deltaX = p.x - bubble.transform.localPosition.x;
        // Each element's height is a fixed offset above the launch point's y difference.
        p.y = deltaY + 0.16f;
        bubble.transform.localPosition = p;

        p = desc.transform.localPosition;
        p.x += deltaX;
        p.y = deltaY + 0.65f;
        desc.transform.localPosition = p;

        p = nameLabel.transform.localPosition;
        p.x += deltaX;
        p.y = deltaY + 1.42f;
        nameLabel.transform.localPosition = p;

        if (dps != null)
        {
            // Optional labels are moved only if initialize found them.
            p = dps.transform.localPosition;
            p.x += deltaX;
            p.y = deltaY + 1.19f;
            dps.transform.localPosition = p;
        }

        if (hp != null)
        {
            p = hp.transform.localPosition;
            p.x += deltaX;
            p.y = deltaY + 1.19f;
            hp.transform.localPosition = p;
        }

        p = iconATK.transform.localPosition;
        p.x += deltaX;
        p.y = deltaY + 1.19f;
        iconATK.transform.localPosition = p;

        p = iconHP.transform.localPosition;
        p.x += deltaX;
        p.y = deltaY + 1.19f;
        iconHP.transform.localPosition = p;
    }
}
