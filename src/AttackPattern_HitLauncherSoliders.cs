/*
 * Attack pattern that sends one attack per launcher soldier listed by PVPEnvironment, while its
 * effect targets are ten copies of the launcher-center point. A private helper asks the launcher
 * controller for an empty projectile. Like sendAttackMessage, the helper destroys the pattern
 * unless keepAttackPattern is set.
 */
using System.Collections.Generic;
using UnityEngine;

public class AttackPattern_HitLauncherSoliders : AttackPattern
{
    public override void onPatternAttack()
    {
        base.onPatternAttack();

        if (attackTimes < 0)
        {
            return;
        }

        List<PVPActor> allList = PVPEnvironment.getLauncherSoldiers();

        // The launcher fires once per soldier for a single spent use. Unity defers Destroy, so the
        // loop finishes even if the first call marks this component for removal.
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

        Transform hitTarget = PVPGameManager.getRuntime().pvpHouseCreateManger.sceneAttackPoint.FindChild("SoldierPoint_LauncherCenter");

        // The count of ten is fixed regardless of how many soldiers exist, so ten effect instances
        // spawn at one point.
        for (int i = 0; i < 10; i++)
        {
            returnList.Add(hitTarget);
        }

        return returnList;
    }

    private void sendCreateEmptyProjectileMessage()
    {
        setSender();

        if (launcher != null)
        {
            launcher.createEmptyProjectile();
        }

        if (!keepAttackPattern)
        {
            Destroy(this);
        }
    }
}
