/*
 * Attack pattern that strikes the object two levels up this transform's hierarchy and reports no
 * effect targets.
 */
using UnityEngine;

public class AttackPattern_HitSelf : AttackPattern
{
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

        sendAttackMessage(transform.parent.parent.gameObject);
    }
}
