/*
 * Attack pattern that strikes one soldier chosen by the soldier manager found at Awake, and takes
 * its effect targets from PVPEnvironment. getAttackActorTransform returns one entry per existing
 * soldier, each from a separate getOneSoldier call. When no soldier exists, it returns five
 * launcher-center entries.
 */
using System.Collections.Generic;
using UnityEngine;

public class AttackPattern_HitOneSolider : AttackPattern
{
    private PVPSoldierCreateManager pvpSoldierCreateManager;

    private void Awake()
    {
        GameObject go = GameObject.Find("PVPManagers");

        // The manager is cached only when the PVPManagers object exists at Awake.
        if (go != null)
        {
            pvpSoldierCreateManager = GameObject.Find("PVPManagers").GetComponent<PVPSoldierCreateManager>();
        }
    }


    public override void onPatternAttack()
    {
        base.onPatternAttack();

        if (attackTimes < 0)
        {
            return;
        }

        // A null pick skips the attack.
        PVPActor target = pvpSoldierCreateManager.getOneSoldier();

        if (target != null)
        {
            sendAttackMessage(target.gameObject);
        }
    }

    public override List<Transform> getAttackActorTransform(PVPActor getTargetActor = null)
    {
        List<Transform> returnList = new List<Transform>();
        List<PVPActor> allList = PVPEnvironment.getAllSoldier();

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
            // getOneSoldier is called once per entry, so with four soldiers the list holds four
            // results of that call, each taken at the time of the call.
            for (int i = 0; i < allList.Count; i++)
            {
                returnList.Add(PVPEnvironment.getOneSoldier().transform);
            }
        }
        return returnList;
    }
}
