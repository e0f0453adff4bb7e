/*
 * Keeps an idle villager turned toward its house door whenever it stands still on the ground.
 */
using UnityEngine;

public class AIstayAtHome : AIidle
{
    private Vector3 targetHousePos;

    public AIstayAtHome()
    {
    }

    public override void begin(float duration, params object[] param)
    {
        base.begin(duration, param);

        var house = param[0] as House;
        // Only x shifts to the door, so the target keeps the house's y and z.
        var offset = new Vector3(house.getDoorPosition().x - house.transform.position.x, 0f, 0f);
        this.targetHousePos = house.transform.position + offset;
    }

    public override string getGossipGroupName()
    {
        return "AIstayAtHome";
    }

    void Update()
    {
        if (slgPeople.isInAir() || slgPeople.isWalking())
            return;

        faceToTarget(this.targetHousePos);
    }
}
