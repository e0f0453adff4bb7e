/*
 * Schedules local reminders for timers in the player's tribe. initialize cancels pending
 * notifications. generateNotifications then asks six check methods for the seconds left until the
 * nearest event of each kind, and registers one reminder for each kind whose result is positive.
 * registerNotification drops reminders due in 60 seconds or less or landing in a quiet window, and
 * uses the enum value as the id. The checks read dbManager.tribeInfo against DatabaseManager.now;
 * the PVP check also writes caught-up counts back into tribeInfo.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Notifier : MonoBehaviour
{
    #region Field Variables
    /// <summary>
    /// Values start at 1, so the seven kinds before EOL get ids 1 to 7, the same ids
    /// cancelAllNotification clears; generateNotifications registers no dinoReady reminder.
    /// </summary>
    public enum NotificationType
    {
        dinoReady = 1,
        constructionComplete,
        productionComplete,
        noLongerBeBlessed,
        pvpTimesRecovery,
        villagerProductionComplete,
        villagerHealingComplete,
        EOL
    };

    DatabaseManager dbManager;
    #endregion

    #region Methos
    public void initialize(DatabaseManager dbManager)
    {
        this.dbManager = dbManager;
        clearAllNotifications();
    }

    public void generateNotifications()
    {
        long remaining_time = checkConstructionTime();
        if (remaining_time > 0)
        {
            registerNotification(remaining_time, NotificationType.constructionComplete);
        }

        remaining_time = checkProductionTime();
        if (remaining_time > 0)
        {
            registerNotification(remaining_time, NotificationType.productionComplete);
        }

        remaining_time = checkBlessingTime();
        if (remaining_time > 0)
        {
            registerNotification(remaining_time, NotificationType.noLongerBeBlessed);
        }

        remaining_time = checkPVPTimesRecoveryTime();
        if (remaining_time > 0)
        {
            registerNotification(remaining_time, NotificationType.pvpTimesRecovery);
        }

        remaining_time = checkVillagerProductionComplete();
        if (remaining_time > 0)
        {
            registerNotification(remaining_time, NotificationType.villagerProductionComplete);
        }

        remaining_time = checkVillagerHealingComplete();
        if (remaining_time > 0)
        {
            registerNotification(remaining_time, NotificationType.villagerHealingComplete);
        }
    }

    void registerNotification(long eta, NotificationType type)
    {
        // The push time is today plus eta seconds, shifted by 8 hours. Reminders whose shifted
        // hour is 1 to 5 are skipped, while hour 0 still passes; for example, a shifted time of
        // 03:20 is dropped.
        DateTime timeToPush = DatabaseManager.today.AddSeconds(eta).AddHours(8);
        if (timeToPush.Hour > 0 && timeToPush.Hour < 6)
            return;
        // 最小單位分鐘
        if (eta > 60)
        {
            // The id is the enum value, the title is gameTitle and the body is looked up by the
            // enum name.
            LocalNotification.sendNotification((int)type, eta, dbManager.localeString("dialogs", "gameTitle"), dbManager.localeString("notifications", type.ToString()));
        }
	}
	
	public void clearAllNotifications ()
	{
		LocalNotification.cancelAllNotification ();
	}
	
	#region Specific Notification Items
    long checkConstructionTime()
    {
        // Despite its name, maxGap ends up holding the smallest gap; it stays long.MaxValue when
        // no house or zoo qualifies.
        long maxGap = long.MaxValue;
        long gap;

        foreach (HouseDynamicInfoObject house in dbManager.tribeInfo.houses)
        {
            // Only houses whose profitType is 6, and zoos that are still building, take part.
            if (house.profitType == 6)
            {
                gap = Tower.getConstructionTime(house, dbManager);
                if (gap < maxGap)
                {
                    maxGap = gap;
                }
            }
        }

        foreach (DinoZooInfoObject zoo in dbManager.tribeInfo.dinoZoos)
        {
            if (zoo.isBuilding)
            {
                gap = Zoo.getConstructionTime(zoo, dbManager);
                if (gap < maxGap)
                {
                    maxGap = gap;
                }
            }
        }

        if (maxGap != long.MaxValue)
        {
            // Divides by 10,000,000 to give the seconds that registerNotification expects.
            // Example: 36,000,000,000 becomes 3600. The -1 below means nothing is pending.
            return Mathf.FloorToInt(maxGap / 10000000);
        }
        else
        {
            return -1; // no time left
        }
	}
	
    long checkProductionTime()
    {
        long maxGap = long.MaxValue;
        long gap;

        foreach (KeyValuePair<int, EvoItemProductionInfo> pair in dbManager.tribeInfo.evoItemProductionInfos)
        {
            // Only items in production count; the minimum and scaling work as in
            // checkConstructionTime.
            if (pair.Value.isInProduction)
            {
                gap = EvoItemDisplay.getProductionTime(pair.Value, dbManager);
                if (gap < maxGap)
                {
                    maxGap = gap;
                }
            }
        }

        if (maxGap != long.MaxValue)
        {
            return Mathf.FloorToInt(maxGap / 10000000);
        }
        else
        {
            return -1; // no time left
        }
    }

    long checkBlessingTime()
    {
        long maxGap = long.MaxValue;
        long gap;
        foreach (BlessingDynamicInfoObject blessing in dbManager.tribeInfo.blessings)
        {
            // Gaps are in the same units as DatabaseManager.now and are divided by 1000 below.
            // Blessings with a gap of 0 or less are skipped.
            gap = blessing.endTime - DatabaseManager.now;
            if (gap < maxGap && gap > 0)
            {
                maxGap = gap;
            }
        }
        if (maxGap != long.MaxValue)
        {
            // Example: a blessing ending in 600,000 gives 600 - 180 = 420 seconds. One ending
            // within 180 seconds gives 0, which generateNotifications ignores, just as it ignores
            // the 0 returned when there are no blessings.
            maxGap = Mathf.FloorToInt(maxGap / 1000) - 180; // Cut 3 mins due to sudden death
            return maxGap > 0 ? maxGap : 0;
        }
        return 0;
    }

    long checkPVPTimesRecoveryTime()
    {
        // First catches up on recoveries that already elapsed. Each pass adds one to pvpRaidTimes
        // and advances pvpRaidLastAddTime by one cycle in tribeInfo itself, until the next
        // recovery is in the future or the limit is reached.
        long raidGap = 0;
        while (dbManager.tribeInfo.pvpRaidTimes < dbManager.pvpRaidLimit)
        {
            raidGap = dbManager.tribeInfo.pvpRaidLastAddTime + dbManager.pvpNumAddCycle - DatabaseManager.now;
            if (raidGap < 0)
            {
                ++dbManager.tribeInfo.pvpRaidTimes;
                dbManager.tribeInfo.pvpRaidLastAddTime += dbManager.pvpNumAddCycle;
                raidGap = 0;
            }
            else
            {
                break;
            }
        }
        // Adds the cycles still needed after the next one, giving the time until the count is
        // full. Example: limit 5, count 3 and next recovery in 1000 give 1000 + 1 cycle. At the
        // limit the result is one cycle below zero, meaning nothing to wait for.
        raidGap += (dbManager.pvpRaidLimit - dbManager.tribeInfo.pvpRaidTimes - 1) * dbManager.pvpNumAddCycle;

        long rankGap = 0;
        // Rank counts go through the same steps against pvpRankLimit, sharing pvpNumAddCycle.
        while (dbManager.tribeInfo.pvpRankTimes < dbManager.pvpRankLimit)
        {
            rankGap = dbManager.tribeInfo.pvpRankLastAddTime + dbManager.pvpNumAddCycle - DatabaseManager.now;
            if (rankGap < 0)
            {
                ++dbManager.tribeInfo.pvpRankTimes;
                dbManager.tribeInfo.pvpRankLastAddTime += dbManager.pvpNumAddCycle;
                rankGap = 0;
            }
            else
            {
                break;
            }
        }
        rankGap += (dbManager.pvpRankLimit - dbManager.tribeInfo.pvpRankTimes - 1) * dbManager.pvpNumAddCycle;

        // Returns the smaller positive gap divided by 1000, or 0 when both counts are already
        // full.
        if (raidGap <= 0 && rankGap <= 0)
        {
            return 0;
        }
        else if (raidGap <= 0)
        {
            return rankGap / 1000;
        }
        else if (rankGap <= 0)
        {
            return raidGap / 1000;
        }
        else
        {
            long minTime = raidGap < rankGap ? raidGap : rankGap;
            return minTime / 1000;
        }
    }

    long checkVillagerProductionComplete()
    {
        long minGap = -1;
        foreach (int produceID in dbManager.tribeInfo.produceDataList.Keys)
        {
            ProduceData produceData = dbManager.tribeInfo.produceDataList[produceID];
            // Entries in the healing shrine are left to checkVillagerHealingComplete.
            if (TribalInfoObject.isInHealingShrine(produceData.produceID))
            {
                continue;
            }
            // Remaining time is the start time plus the configured produceTime minus now. Only
            // gaps over 60,000 count, matching registerNotification's minimum once divided by
            // 1000.
            long gap = produceData.startProduceTime + dbManager.produceSetting[produceData.produceID].produceTime - DatabaseManager.now;
            if (gap > 60000)
            {
                if (minGap == -1 || gap < minGap)
                    minGap = gap;
            }
        }

        // With no qualifying entry, minGap stays -1, and -1 / 1000 is 0 in integer division, so no
        // reminder is registered.
        return minGap / 1000;
    }

    long checkVillagerHealingComplete()
    {
        long minGap = -1;
        foreach (int produceID in dbManager.tribeInfo.produceDataList.Keys)
        {
            ProduceData produceData = dbManager.tribeInfo.produceDataList[produceID];
            // Only produce ids whose value divided by 10 is 14, such as 140 to 149, count here.
            if (produceData.produceID / 10 != 14)
                continue;
            long gap = produceData.startProduceTime + dbManager.produceSetting[produceData.produceID].produceTime - DatabaseManager.now;
            if (gap > 60000)
            {
                if (minGap == -1 || gap < minGap)
                    minGap = gap;
            }
        }

        return minGap / 1000;
    }
    #endregion
    #endregion
}
