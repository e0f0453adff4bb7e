/*
 * Attack pattern that attacks every soldier from PVPEnvironment.getAllSoldier and reports all
 * their transforms for effects. An empty list means no attack and no effects.
 */
using System.Collections.Generic;
using UnityEngine;

public class AttackPattern_HitSoliders : AttackPattern
{
    public bool setAttackForType;

    public override void onPatternAttack()
    {
        base.onPatternAttack();

        if (attackTimes < 0)
        {
            return;
        }

        List<PVPActor> allList = PVPEnvironment.getAllSoldier();

        // One attack message per soldier for a single spent use.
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
        // Effects follow the same soldier list, so three soldiers give three effects.
        List<PVPActor> allList = PVPEnvironment.getAllSoldier();

        for (int i = 0; i < allList.Count; i++)
        {
            returnList.Add(allList[i].transform);
        }

        return returnList;
    }
}
