using UnityEngine;

public class AIstayAtZoo : AIidle
{
    private Vector3 targetZooPos;

    public AIstayAtZoo()
    {
    }

    public override void begin(float duration, params object[] param)
    {
        base.begin(duration, param);

        // The villager faces the zoo's origin; with no zoo (null) it faces where AIgoFavorate sent it.
        this.targetZooPos = param[0] != null ? (param[0] as Zoo).transform.position : new Vector3(ZooManager.getPositionX(1f), 0f, 0f);
    }

    public override string getGossipGroupName()
    {
        // The gossip group depends on whether the zoo currently holds a dino.
        if (param[0] != null && (param[0] as Zoo).dino != null)
            return "AIstayAtZoo(wDino)";
        else
            return "AIstayAtZoo(woDino)";
    }

    void Update()
    {
        if (slgPeople.isInAir() || slgPeople.isWalking())
            return;

        faceToTarget(targetZooPos);
    }
}
