/*
 * Turns one strike into game effects. When the attacker fires, it works out the acting actor and
 * its element, queues one behaviour-tree event per pending order, and applies pending buffs to the
 * attacker. It then spawns hit effects on the targets of the configured attack patterns and hands
 * off to the base controller. The order and buff lists are cleared after each strike, so anything
 * queued fires once.
 */
using System.Collections.Generic;
using UnityEngine;

public class AttackController_Striker : AttackController
{
    /// <summary>
    /// Each entry pairs an effect prefab with attack patterns, and one effect instance is spawned
    /// per target transform those patterns report.
    /// </summary>
    public List<EffectMakeInfo> effectMakeInfoList = new List<EffectMakeInfo>();

    public override void onAttackerToAttack()
    {
        PVPActor actor = null;
        string element = "ElementNone";
        // For a projectile, events are credited to its launcher when one is set, otherwise to the
        // projectile itself, while the element always comes from the projectile.
        if (pvpActor.attackerType == ActorType.Projectile)
        {
            Projectile castActor = (Projectile)pvpActor.attackerActor;
            actor = castActor.projectileLauncher != null ? castActor.projectileLauncher : castActor;
            element = castActor.getCurrentElement();
        }
        else
        {
            actor = pvpActor.attackerActor;
            element = actor.getCurrentElement();
        }
        
        if (actor == null)
        {
            return;
        }
        for (int i = 0; i < passOrderList.Count; i++)
        {
            BtEvent newEvent = BtEventManager.getRuntime().createEvent(actor, passOrderList[i]);
            // Each event targets only the attacker's current attack target, or gets an empty array
            // when there is none.
            newEvent.currentTargets = pvpActor.attackerActor.attackTarget == null ? new BtEvent.ISender[0] : new BtEvent.ISender[] { pvpActor.attackerActor.attackTarget };
            
            newEvent.originElement = element;
            BtEventManager.getRuntime().addEventCache(newEvent);
        }
        passOrderList.Clear();

        for (int i = 0; i < buffList.Count; i++)
        {
            if(pvpActor != null)
                pvpActor.attackerActor.buffKeeper.addBuff(buffList[i]);
        }
        buffList.Clear();

        if (effectMakeInfoList.Count != 0)
        {
            for (int i = 0; i < effectMakeInfoList.Count; i++)
            {
                List<AttackPattern> patternList = effectMakeInfoList[i].attackPatternList;
                List<Transform> targetTransList = new List<Transform>();
           
                for (int p = 0; p < patternList.Count; p++)
                {
                    targetTransList.AddRange(patternList[p].getAttackActorTransform());
                }
                for (int p = 0; p < targetTransList.Count; p++)
                {
                    // Spawned at the origin, the effect is then told which transform to hit. For
                    // example, two patterns reporting 3 and 2 transforms yield 5 effects.
                    Transform newEffect = (Instantiate(effectMakeInfoList[i].abilityEffect, new Vector3(), Quaternion.identity)) as Transform;
                    AbilityEffectController effectController = newEffect.GetComponent<AbilityEffectController>();
                    effectController.setHitTarget(targetTransList[p]);
                }
            }
        }

        // Base behaviour runs last, after the event cache and buffs have been updated.
        base.onAttackerToAttack();
    }
}
