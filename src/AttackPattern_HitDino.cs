/*
 * Attack pattern that targets the dino held by the PVP game manager and skips it once it is dead
 * or failed. It reports the dino from PVPEnvironment as the effect target.
 */
using System.Collections.Generic;
using UnityEngine;

public class AttackPattern_HitDino : AttackPattern
{
    private PVPDino dino;

    private void Awake()
    {
    }

    private void Start()
    {
        
    }

    private void Update()
    {

    }

    public override void onPatternAttack()
    {
        // Refreshed on every call, so the state checked below is the current dino's.
        dino = PVPGameManager.getRuntime().pvpDinoCreateManager.pvpDino;
        base.onPatternAttack();

        // A value below zero means the uses are spent.
        if (attackTimes < 0)
        {
            return;
        }

        if (dino.state == PVPDino.AttackerState.dead || dino.state == PVPDino.AttackerState.fail)
        {
            return;
        }

            sendAttackMessage(dino.gameObject);
    }

    public override List<Transform> getAttackActorTransform(PVPActor getTargetActor = null)
    {
        List<Transform> returnList = new List<Transform>();
        returnList.Add(PVPEnvironment.getDino().transform);

        return returnList;
    }

}
