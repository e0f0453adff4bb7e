/*
 * Tracks the workshop's evo item production and mirrors it in its harvest bubble, animation and
 * smoke. Start caches the database, builds the bubble and registers a tap that opens the house
 * dialog. Each frame, Update scans the production entries and keeps only those in production whose
 * keys this workshop handles. For each, it compares the start time plus the item's production time
 * with the current time to count finished and running items. Those counts drive the bubble,
 * isSomethingDone and the choice of working or idle animation.
 */
using UnityEngine;
using System.Collections.Generic;

public class EvoWorkshop : UIGeneralHouse {
    private DatabaseManager dbManager;
    public HarvestItemBubble harvestBubble;
    public SkeletonAnimation evoWorkshopAnim;
    public ParticleSystem smoke;

    public bool isSomethingDone {
        get;
        private set;
    }

	// Use this for initialization
	void Start () {
        dbManager = DatabaseManager.getRuntime();
        // Five extra slots plus the prefab itself make six, the bubble's default display cap.
        harvestBubble.initialize(5);
        base.initialize(() =>
        {
            WindowManager.getRuntime().open("houseDialogs", this);
        });
	}
	
	// Update is called once per frame
	void Update () {
        int itemDoneCnt = 0;
        int itemWorkingCnt = 0;
        foreach (KeyValuePair<int, EvoItemProductionInfo> infoPair in dbManager.tribeInfo.evoItemProductionInfos)
        {
            if (!infoPair.Value.isInProduction || !isOurProduction(infoPair.Key))
            {
                // do nothing
                continue;
            }

            EvoItemStaticInfoObject infoObj = dbManager.evoItemSettings[infoPair.Value.id];
            if (infoPair.Value.startProductionTime + infoObj.productTime > DatabaseManager.now)
            {
                // This is set rather than incremented, so at most one working slot is reported
                // however many items are running.
                itemWorkingCnt = 1;
            }
            else
            {
                itemDoneCnt++;
            }
        }

        isSomethingDone = itemDoneCnt > 0;
        if (itemDoneCnt > 0 || itemWorkingCnt > 0)
        {
            harvestBubble.updateInfo(itemDoneCnt, itemWorkingCnt, false, dbManager.evoItemUnlock);
        }

        updateAnim(itemWorkingCnt > 0);
    }

    private bool isOurProduction(int itemType)
    {
        // Only keys 11 to 15 and 3001 to 3003 count; for example 12 and 3002 pass, while 16 and
        // 3000 do not.
        if (11 <= itemType && itemType <= 15)
        {
            return true;
        }
        if (3001 <= itemType && itemType <= 3003)
        {
            return true;
        }
        return false;
    }

    private void updateAnim(bool isWorking)
    {
        if (isWorking)
        {
            // The animation is switched only when the current track is not already the wanted one,
            // so the loop is not restarted every frame; smoke emission follows the same switch.
            if ((evoWorkshopAnim.state.GetCurrent(0) == null) || (evoWorkshopAnim.state.GetCurrent(0).ToString() != "working"))
            {
                evoWorkshopAnim.state.SetAnimation(0, "working", true);
                ParticleSystem.EmissionModule emission = smoke.emission;
                emission.enabled = true;
            }
        }
        else
        {
            if ((evoWorkshopAnim.state.GetCurrent(0) == null || evoWorkshopAnim.state.GetCurrent(0).ToString() != "idle"))
            {
                evoWorkshopAnim.state.SetAnimation(0, "idle", true);
                ParticleSystem.EmissionModule emission = smoke.emission;
                emission.enabled = false;
            }
        }
    }
}
