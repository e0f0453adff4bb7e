/*
 * Creator that releases one dino point per createItem call forward through the
 * CreatCharmPointController. It is skipped in replay mode or when the count is zero.
 */
using UnityEngine;

public class BattleItemCreater_CreateDinoPoint : BattleItemCreater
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
        // RedBall maps to type 1, and every other creation type maps to 2.
        int type = (createItemType == enumCreation.RedBall) ? 1 : 2;
        creatCharmPointController.eruptPoint(type, 1);

        // The base decrement means a count of 3 takes three calls.
        base.createItem();
    }
}
