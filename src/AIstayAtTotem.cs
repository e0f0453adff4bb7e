/*
 * Keeps an idle villager turned toward a point one unit right of its totem whenever it stands
 * still on the ground.
 */
using UnityEngine;

public class AIstayAtTotem : AIidle
{
    private Vector3 targetHousePos;

    public AIstayAtTotem()
    {
    }

    public override void begin(float duration, params object[] param)
    {
        base.begin(duration, param);

        var totem = param[0] as Totem;
        this.targetHousePos = totem.transform.position + Vector3.right;
    }

    public override string getGossipGroupName()
    {
        return "AIstayAtTotem";
    }

    void Update()
    {
        if (slgPeople.isInAir() || slgPeople.isWalking())
            return;

        faceToTarget(this.targetHousePos);
    }
}
