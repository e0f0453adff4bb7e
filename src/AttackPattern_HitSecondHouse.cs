/*
 * Attack pattern aimed at PVPEnvironment's second house. It attacks that house while its state is
 * not dead and reports its transform for effects, or nothing when there is no second house.
 */
using System.Collections.Generic;
using UnityEngine;

public class AttackPattern_HitSecondHouse : AttackPattern
{
    public override void onPatternAttack()
    {
        base.onPatternAttack();

        if (attackTimes < 0)
        {
            return;
        }

        PVPActor secondHouse = PVPEnvironment.getSecondHouse();

        // The actor is cast to PVPHouse to read the defender state. A dead house is skipped after
        // a use is spent.
        if (secondHouse != null && ((PVPHouse)secondHouse).state != PVPHouse.DefenserState.dead)
        {
            sendAttackMessage(secondHouse.gameObject);
        }
    }

    public override List<Transform> getAttackActorTransform(PVPActor getTargetActor = null)
    {
        List<Transform> returnList = new List<Transform>();

        PVPActor targetHouse = PVPEnvironment.getSecondHouse();
        if (targetHouse != null)
        {
            returnList.Add(targetHouse.transform);
        }

        return returnList;
    }
}
