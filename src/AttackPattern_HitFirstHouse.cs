/*
 * Attack pattern aimed at PVPEnvironment's first attack-target house. It attacks while that house
 * is not dead, optionally only when the house is within attRange on the x axis, and reports the
 * same house as the effect target.
 */
using System.Collections.Generic;
using UnityEngine;

public class AttackPattern_HitFirstHouse : AttackPattern
{
    /// <summary>
    /// When true, the house must be no more than attRange units ahead on x before the attack is
    /// sent.
    /// </summary>
    public bool checkAttackRange = false;
    public float attRange = 3.5f;

    private void Start()
    {

    }

    private void Update()
    {
    }

    public override void onPatternAttack()
    {
        base.onPatternAttack();

        if (attackTimes < 0)
        {
            return;
        }

        PVPActor firstHouse = PVPEnvironment.getFirstAttackTargetHouse();

        // The actor is cast to PVPHouse to read its defender state.
        if (firstHouse != null && ((PVPHouse)firstHouse).state != PVPHouse.DefenserState.dead)
        {
            if (checkAttackRange)
            {
                float hp = firstHouse.transform.position.x;
                float d = transform.position.x;
                // Signed x distance: a house at 10 and this object at 7.5 give 2.5, which is
                // within the default 3.5. A house behind this object gives a negative value, which
                // also passes.
                float range = hp - d;
                if (range <= attRange)
                {
                    sendAttackMessage(firstHouse.gameObject);
                }
            }
            else
            {
                sendAttackMessage(firstHouse.gameObject);
            }
        }
    }

    public override List<Transform> getAttackActorTransform(PVPActor getTargetActor = null)
    {
        List<Transform> returnList = new List<Transform>();

        PVPActor targetHouse = PVPEnvironment.getFirstAttackTargetHouse();
        // No house yields an empty list, so no effect is spawned.
        if (targetHouse != null)
        {
            returnList.Add(PVPEnvironment.getFirstAttackTargetHouse().transform);
        }

        return returnList;
    }
}
