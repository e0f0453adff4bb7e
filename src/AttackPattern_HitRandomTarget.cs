/*
 * Attack pattern whose use count comes from the damage time. setArrackDamageTime stores the
 * absolute value, truncated to an int, in attackTimes. Each attack strikes whatever
 * PVPEnvironment.getAttackTargetToHouse returns for 1.
 */
using System.Collections.Generic;
using UnityEngine;

public class AttackPattern_HitRandomTarget : AttackPattern
{
    public override void setArrackDamageTime(float time)
    {
        // For example, -2.7 becomes 2, allowing two attacks. A time of 0.5 becomes 0, so the first
        // call already drops to -1 and does not attack.
        if (time < 0)
        {
            time = Mathf.Abs(time);
        }

        attackTimes = (int)time;
    }

    public override void onPatternAttack()
    {
        base.onPatternAttack();

        if (attackTimes < 0)
        {
            return;
        }
        
        PVPActor target = PVPEnvironment.getAttackTargetToHouse(1);

        if (target != null)
        {
            sendAttackMessage(target.gameObject);
        }
    }

    public override List<Transform> getAttackActorTransform(PVPActor getTargetActor = null)
    {
        List<Transform> returnList = new List<Transform>();
        // Passes the given actor, 1 and the current attackTimes; null entries in the result are
        // dropped.
        List<PVPActor> actorList = PVPEnvironment.getAttackTargetListToHouse(getTargetActor, 1, attackTimes);

        for (int i = 0; i < actorList.Count; i++)
        {
            if (actorList[i] != null)
            {
                returnList.Add(actorList[i].transform);
            }
        }

        return returnList;
    }
}
