/*
 * Attack pattern that strikes the soldier returned by the soldier manager's getOneHpLowerSoldier.
 * Its effect target comes instead from PVPEnvironment's method of the same name.
 */
using System.Collections.Generic;
using UnityEngine;

public class AttackPattern_HitLowerHPSolider : AttackPattern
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

        PVPActor target = pvpSoldierCreateManager.getOneHpLowerSoldier();

        // A null pick means no attack, although a use has already been spent above.
        if (target != null)
        {
            sendAttackMessage(target.gameObject);
        }
    }

    public override List<Transform> getAttackActorTransform(PVPActor getTargetActor = null)
    {
        List<Transform> returnList = new List<Transform>();

        PVPActor target = PVPEnvironment.getOneHpLowerSoldier();

        // Returns an empty list, and so no effect, when no soldier is found.
        if (target != null)
        {
            returnList.Add(target.transform);
        }

        return returnList;
    }
}
