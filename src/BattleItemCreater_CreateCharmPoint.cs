/*
 * Creator that releases charm points forward through the CreatCharmPointController on the same
 * object, all in one call. It does nothing in replay mode or when the count is zero.
 */
using UnityEngine;

public class BattleItemCreater_CreateCharmPoint : BattleItemCreater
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
        // Type 2, with the count rounded up and divided by oneCharmPointGetPoint. With 5 per
        // point, a count of 9.1 rounds to 10 and gives 2. The count is then zeroed.
        creatCharmPointController.eruptPoint(2, Mathf.CeilToInt(createItemCount) / PVPGameManager.getRuntime().oneCharmPointGetPoint);
        createItemCount = 0;
    }
}
