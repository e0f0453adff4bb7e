/*
 * Attack pattern that strikes the SoldierPoint_LauncherCenter child of the house manager's scene
 * attack point and reports that point as its only effect target.
 */
using System.Collections.Generic;
using UnityEngine;

public class AttackPattern_HitLauncherCenter : AttackPattern
{
    private PVPHouseCreateManger pvpHouseCreateManger;

    private void Awake()
    {
        // Caches the house manager from the PVPManagers object when the component wakes.
        pvpHouseCreateManger = GameObject.Find("PVPManagers").GetComponent<PVPHouseCreateManger>();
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

        // Resolved by child name on every attack.
        Transform target = pvpHouseCreateManger.sceneAttackPoint.FindChild("SoldierPoint_LauncherCenter");

        if (target == null)
        {
            Debug.Log("Not Have GroundPoint_Near");
        }

        sendAttackMessage(target.gameObject);
    }

    public override List<Transform> getAttackActorTransform(PVPActor getTargetActor = null)
    {
        List<Transform> returnList = new List<Transform>();
        // A single entry, so one effect plays at the launcher center.
        Transform hitTarget = pvpHouseCreateManger.sceneAttackPoint.FindChild("SoldierPoint_LauncherCenter");
        returnList.Add(hitTarget);

        return returnList;
    }
}
