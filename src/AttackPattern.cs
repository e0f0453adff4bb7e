/*
 * Base component for choosing what an attack hits. Subclasses override onPatternAttack to spend a
 * use from attackTimes, pick a target and call sendAttackMessage. They override
 * getAttackActorTransform to report target transforms for effects. sendAttackMessage forwards the
 * strike to a launcher controller on the same object, highlights the target for a skill actor,
 * then removes this component unless keepAttackPattern is set.
 */
using System.Collections.Generic;
using UnityEngine;

public class AttackPattern : MonoBehaviour
{
    public int attackTimes = 1;
    public bool keepAttackPattern;
    public bool unaffectedAttackTimes;
    public Transform abilityTransform;
    public float attackTime;
    public CreatHitFloatTextController.FloatTextType floatTextType;
    public BuffStaticInfoObject.Order buffEventOrder;

    protected bool setDamage = false;
    public bool setDamageOneTime = true;

    protected AttackController_Launcher launcher;
    protected DinoSkillActor skillActor;

    protected bool getSender;

    /// <summary>
    /// Looks up the sibling components once and caches them; getSender stops later calls from
    /// repeating GetComponent even when a lookup found nothing.
    /// </summary>
    protected void setSender()
    {
        if (!getSender)
        {
            launcher = this.gameObject.GetComponent<AttackController_Launcher>();
            skillActor = this.gameObject.GetComponent<DinoSkillActor>();
            getSender = true;
        }
    }

    protected void sendAttackMessage(GameObject go)
    {
        setSender();

        // A null target skips the attack and the highlight, but the pattern can still destroy
        // itself below.
        if (go != null)
        {
            if (launcher != null)
            {
                launcher.onAttackerToAttack();
            }

            if (skillActor != null)
            {
                skillActor.hightLightSet(go.transform);
            }
        }

        if (!keepAttackPattern)
        {
            Destroy(this);
        }
    }

    /// <summary>
    /// Subclasses call this first and stop once attackTimes drops below zero. With the default of
    /// 1, the first call leaves 0 and still attacks, while the second leaves -1 and does nothing.
    /// </summary>
    public virtual void onPatternAttack()
    {
        if(!unaffectedAttackTimes)
            attackTimes -= 1;
    }

    /// <summary>
    /// The base returns an empty list, so a pattern that does not override this adds no effects.
    /// </summary>
    public virtual List<Transform> getAttackActorTransform(PVPActor getTargetActor = null)
    {
        return new List<Transform>();
    }

    public virtual void setArrackDamageTime(float time)
    {
        attackTime = time;
    }

    public void setFloatTextType(CreatHitFloatTextController.FloatTextType type)
    {
        floatTextType = type;
    }

    public virtual void onAttack(Transform _attackTarget)
    {

    }

    public virtual void onAttackList(List<Transform> _attackTargetList)
    {

    }
}
