/*
 * Attack pattern that strikes the SoldierPoint_AirCenter child of the house manager's scene attack
 * point, reached through the PVP game manager, and reports that point once for effects.
 */
using System.Collections.Generic;
using UnityEngine;

public class AttackPattern_HitSoliderAirCenter : AttackPattern
{
    public override void onPatternAttack()
    {
        base.onPatternAttack();

        if (attackTimes < 0)
        {
            return;
        }

        Transform target = PVPGameManager.getRuntime().pvpHouseCreateManger.sceneAttackPoint.FindChild("SoldierPoint_AirCenter");

        // A missing point is only logged here.
        if (target == null)
        {
            Debug.Log("Not Have SoldierPoint_AirCenter");
        }

        sendAttackMessage(target.gameObject);
    }

    public override List<Transform> getAttackActorTransform(PVPActor getTargetActor = null)
    {
        List<Transform> returnList = new List<Transform>();

        // Looked up again by name, so effects and attack use the same child.
        Transform hitTarget = PVPGameManager.getRuntime().pvpHouseCreateManger.sceneAttackPoint.FindChild("SoldierPoint_AirCenter");

        returnList.Add(hitTarget);

        return returnList;
    }
}
