/*
 * Attack pattern aimed at PVPEnvironment's next house. It attacks that house while its state is
 * not dead and reports its transform for effects, or nothing when there is no next house.
 */
using System.Collections.Generic;
using UnityEngine;

public class AttackPattern_HitNextHouse : AttackPattern
{
    public override void onPatternAttack()
    {
        base.onPatternAttack();

        if (attackTimes < 0)
        {
            return;
        }

        PVPActor nextHouse = PVPEnvironment.getNextHouse();

        // The actor is cast to PVPHouse to read the defender state. A dead house is skipped even
        // though a use was spent.
        if (nextHouse != null && ((PVPHouse)nextHouse).state != PVPHouse.DefenserState.dead)
        {
            sendAttackMessage(nextHouse.gameObject);
        }
    }

    public override List<Transform> getAttackActorTransform(PVPActor getTargetActor = null)
    {
        List<Transform> returnList = new List<Transform>();

        PVPActor targetHouse = PVPEnvironment.getNextHouse();
        if (targetHouse != null)
        {
            returnList.Add(targetHouse.transform);
        }

        return returnList;
    }
}
