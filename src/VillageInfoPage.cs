/*
 * Shows the tribe's level, its experience toward the next level, and its counts of dinos, zoos and
 * houses. initialize caches the labels by child name and starts hidden. show rereads the runtime
 * database before every display.
 */
using UnityEngine;

public class VillageInfoPage : UIIcon
{
    private DatabaseManager dbManager;

    private UILabel level;
    private UILabel exp;
    private UILabel dinoCount;
    private UILabel zooCount;
    private UILabel houseCount;

    public void initialize()
    {
        dbManager = DatabaseManager.getRuntime();

        level = transform.Find("Level").GetComponent<UILabel>();
        exp = transform.Find("Exp").GetComponent<UILabel>();
        dinoCount = transform.Find("DinoCount").GetComponent<UILabel>();
        zooCount = transform.Find("ZooCount").GetComponent<UILabel>();
        houseCount = transform.Find("HouseCount").GetComponent<UILabel>();

        hide();
    }

    public void updateInfo()
    {
        // expLimit[level + 1] is the experience needed for the next level. A value of 0 or less is
        // treated as the top level, which shows the current level's limit as full, for example
        // "500/500". The array needs an entry at level + 1 even at the top level.
        int maxLevelExp = dbManager.expLimit[dbManager.tribeInfo.tribalLevel+1];

        level.text = dbManager.tribeInfo.tribalLevel.ToString();
        if (maxLevelExp > 0)
        {
            exp.text = dbManager.tribeInfo.tribalExp + "/" + maxLevelExp;
        }
        else
        {
            maxLevelExp = dbManager.expLimit[dbManager.tribeInfo.tribalLevel];
            exp.text = maxLevelExp + "/" + maxLevelExp;
        }
        dinoCount.text = "X" + dbManager.tribeInfo.dinos.Count;
        zooCount.text = "X" + dbManager.tribeInfo.dinoZoos.Count;
        houseCount.text = TribalInfoObject.houseCount(dbManager.tribeInfo).ToString();
    }

    public override void show()
    {
        updateInfo();
        base.show();
    }
}
