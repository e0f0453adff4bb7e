/*
 * Attack pattern that strikes the GroundPoint_Near child of the house manager's scene attack point
 * and reports that point as the effect target. The house manager is taken from the PVPManagers
 * object at Awake.
 */
using System.Collections.Generic;
using UnityEngine;

public class AttackPattern_HitGroundPointNear : AttackPattern
{
    private PVPHouseCreateManger pvpHouseCreateManger;

    private void Awake()
    {
        GameObject go = GameObject.Find("PVPManagers");

        // The manager is cached only if the PVPManagers object exists at Awake.
        if (go != null)
        {
            pvpHouseCreateManger = GameObject.Find("PVPManagers").GetComponent<PVPHouseCreateManger>();
        }
    }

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

        // The point is looked up by child name on every attack, so the scene's child naming
        // decides what is hit.
        Transform target = pvpHouseCreateManger.sceneAttackPoint.FindChild("GroundPoint_Near");

        // A missing point is only logged here.
        if (target == null)
        {
            Debug.Log("Not Have GroundPoint_Near");
        }

        sendAttackMessage(target.gameObject);
    }

    public override List<Transform> getAttackActorTransform(PVPActor getTargetActor = null)
    {
        List<Transform> returnList = new List<Transform>();
        // The same named child is returned once, giving a single effect.
        Transform hitTarget = pvpHouseCreateManger.sceneAttackPoint.FindChild("GroundPoint_Near");
        returnList.Add(hitTarget);

        return returnList;
    }
}
