/*
 * Attack pattern that attacks every melee soldier listed by PVPEnvironment and reports their
 * transforms for effects.
 */
using System.Collections.Generic;
using UnityEngine;

public class AttackPattern_HitMeleeSoliders : AttackPattern
{
    public override void onPatternAttack()
    {
        base.onPatternAttack();

        if (attackTimes < 0)
        {
            return;
        }

        List<PVPActor> allList = PVPEnvironment.getMeleeSoldiers();

        // One sendAttackMessage per soldier, while attackTimes drops only once for the whole
        // volley.
        for (int i = 0; i < allList.Count; i++)
        {
            GameObject go = allList[i].gameObject;

            if (go != null)
            {
                sendAttackMessage(go);
            }
        }
    }

    public override List<Transform> getAttackActorTransform(PVPActor getTargetActor = null)
    {
        List<Transform> returnList = new List<Transform>();
        List<PVPActor> allList = PVPEnvironment.getMeleeSoldiers();

        // With no melee soldiers, the launcher-center point is listed five times, so five effects
        // spawn there. With three soldiers, their three transforms are returned.
        if (allList.Count == 0)
        {
            Transform hitTarget = PVPGameManager.getRuntime().pvpHouseCreateManger.sceneAttackPoint.FindChild("SoldierPoint_LauncherCenter");

            for (int i = 0; i < 5; i++)
            {
                returnList.Add(hitTarget);
            }
        }
        else
        {
            for (int i = 0; i < allList.Count; i++)
            {
                returnList.Add(allList[i].transform);
            }
        }
        return returnList;
    }
}
