/*
 * Places a floating item bubble over the guild building that holds the currently recommended guild
 * skill, or hides the bubble when no skill is recommended. initialize caches the database manager
 * and must run before updateInfo. updateInfo finds the recommended skill in the guild detail, maps
 * it to a building category through the static skill settings, and then calls showRally with the
 * matching house or calls hideRally.
 */
using UnityEngine;
using System.Collections.Generic;

public class GuildRallyBuilding : MonoBehaviour
{   
    private DatabaseManager dbManager;
    public Transform itemBubble;

    public UIGeneralHouse guildSkill;
    public UIGeneralHouse dinoCombat;
    public UIGeneralHouse tribalCombat;
    public UIGeneralHouse tribalSkill;
    
    private int groupId;

    public void initialize()
    {
        dbManager = DatabaseManager.getRuntime();
        updateInfo();
    }

    public void updateInfo()
    {
        GuildDetailSkillInfoObject recommandSkillInfo = dbManager.guildDetail.skillInfo.Find(item => item.recommend);

        if(recommandSkillInfo == null)
        {
            hideRally();
            return;
        }

        List<List<GuildStaticSkillInfoObject>> skillSettingsList = dbManager.guildSettings.skillInfo;
        // The recommended skill's id indexes the outer settings list, and the groupId of its first
        // level entry is cast to the building category. A groupId outside the four handled cases
        // matches no case, so the bubble keeps whatever state it already had.
        GuildBuildingClassify buildingClassify = (GuildBuildingClassify)skillSettingsList[recommandSkillInfo.id][0].groupId;

        switch(buildingClassify)
        {
            case GuildBuildingClassify.GuildSkill:
                showRally(guildSkill);
                break;
            case GuildBuildingClassify.DinoCombatSkill:
                showRally(dinoCombat);
                break;
            case GuildBuildingClassify.TribalCombatSkill:
                showRally(tribalCombat);
                break;
            case GuildBuildingClassify.TribalSkill:
                showRally(tribalSkill);
                break;
        }
        
    }

    public void showRally(UIGeneralHouse rallyHouse)
    {
        itemBubble.gameObject.SetActive(true);

        Vector3 rallyPos = rallyHouse.transform.localPosition;
        // y and z are overwritten with fixed values, so only the house's local x carries over to
        // the bubble.
        rallyPos.y = 4f;
        rallyPos.z = -3f;

        itemBubble.localPosition = rallyPos;
    }

    public void hideRally()
    {
        itemBubble.gameObject.SetActive(false);
    }
}
