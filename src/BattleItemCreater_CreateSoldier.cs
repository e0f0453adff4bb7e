/*
 * Creator that asks the soldier manager to spawn soldiers of the chosen type, one on every seventh
 * createItem call, until the count is spent.
 */
using UnityEngine;

public class BattleItemCreater_CreateSoldier : BattleItemCreater
{
    private int soldierType;
    private int timer = 6;

    public override void setCreateItemType(enumCreation creation)
    {
        base.setCreateItemType(creation);

        // The enum value itself is passed to the manager as the soldier type.
        soldierType = (int)creation;
    }

    public override void createItem()
    {
        if (isCreateItemOver())
        {
            return;
        }

        // Starting from 6, six calls count down to 0 and the seventh spawns, then the timer
        // resets.
        if (timer == 0)
        {
            PVPGameManager.getRuntime().pvpSoldierCreateManager.battleIteamCreateSoldier(soldierType);
            timer = 6;
            base.createItem();
        }
        else
        {
            timer--;
        }
    }
}
