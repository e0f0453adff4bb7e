/*
 * Creator that releases anger points forward through the CreatCharmPointController on the same
 * object, all in one call. It does nothing in replay mode or when the count is zero.
 */
using UnityEngine;

public class BattleItemCreater_CreateAngerPoint : BattleItemCreater
{
    private CreatCharmPointController creatCharmPointController;
    
    private void Awake()
    {
        creatCharmPointController = this.gameObject.GetComponent<CreatCharmPointController>();
    }

    public override void createItem()
    {
        if (isCreateItemOver() || DatabaseManager.getRuntime().pvpSetInfoObject.pvpMode == PvpModeSet.replay)
        {
            return;
        }

        creatCharmPointController.setEruptDirction(CreatCharmPointController.DirectionType.Forth);
        // Type 1, with the count rounded up and divided by oneAngryPointGetPoint. With 4 per
        // point, a count of 7.2 rounds to 8 and gives 2. The count is then zeroed.
        creatCharmPointController.eruptPoint(1, Mathf.CeilToInt(createItemCount) / PVPGameManager.getRuntime().oneAngryPointGetPoint);
        createItemCount = 0;
    }
}
