/*
 * Bundles what is needed to spawn a soldier: its id, stats, prefab and element. One constructor
 * uses a numeric id plus tribal, dino and guild data; the other uses a People record. An id left
 * at -1 means no soldier.
 */
using UnityEngine;

public class SoldierCreateInfoObject
{
    public int creatSoldierID  = -1;
    public SoldierInfoObject soldierInfo;
    public Transform soldierPrefab;
    public Element element;

    public SoldierCreateInfoObject(int id, TribalInfoObject tribalInfo, DinoDynamicInfoObject dinoInfo, GuildSummaryInfoObject guildSummaryInfoObject)
    {
        // An id of -1 leaves every field at its default.
        if (id != -1)
        {
            this.creatSoldierID = id;
            // The id is zero-padded to three digits, so 7 becomes "007".
            this.soldierPrefab = AssetBundleResources.getSoldierPrefab(id.ToString("000"));
            this.soldierInfo = PVPSoldierCreateManager.getSoldierInfoWithBonus(tribalInfo, dinoInfo, id, guildSummaryInfoObject);
        }
    }

    public SoldierCreateInfoObject(People people)
    {
        // Only professions 1–25 or 1001 and above count as soldiers; any other value leaves the id
        // at -1. Only this constructor sets the element.
        if (((int) people.profession >= 1 && (int) people.profession <= 25 ) || (int) people.profession >= 1001 )
        {
            this.creatSoldierID = (int) people.profession;
            this.soldierPrefab = AssetBundleResources.getSoldierPrefab(((int) people.profession).ToString("000"));
            this.soldierInfo = PVPSoldierCreateManager.getSoldierInfoWithPeople(people);
            this.element = people.element;
        }
    }
}
