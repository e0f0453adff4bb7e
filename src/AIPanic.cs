/*
 * Makes a villager panic: after a panic bubble it walks short hops, counting each arrival until
 * the count passes repeatMax, then clears its bubble and ends.
 */
using UnityEngine;

public class AIpanic : AIbase
{
    private Villager villager;
    private SLGwalker slgWalker;
    private SLGtalker slgTalker;
    private float targetX;
    private int repeatMax;
    private int repeat;

    public override void begin(float duration, params object[] param)
    {
        base.begin(duration, param);
        villager = slgPeople.villager;
        slgWalker = slgPeople.slgWalker;
        slgTalker = slgPeople.slgTalker;
        // Random.Range with ints excludes the top, so the jitter is -1, 0 or 1; neuroticism 5
        // gives 1 + 2 + jitter, so 2 to 4.
        repeatMax = 1 + aiCtrl.neuroticism / 2 + Random.Range(-1, 2);
        repeat = 0;
        slgTalker.clear();
        slgTalker.say("emote:PanicBubble");
        setTargetX();//walk
    }

    protected override void applyMood()
    {
        float likeableLevel = aiCtrl.likeableLevel(AIcontroller.EmotionTargetType.excite);
        aiCtrl.disgustLevel -= likeableLevel;
        aiCtrl.tensionLevel += 2f + 1f * (float)aiCtrl.neuroticism * 0.1f;
        aiCtrl.updateMoods();
    }

    private void Update()
    {
        if (aiCtrl == null)
        {
            return;
        }
        if (slgPeople.isInAir())
        {
            // -1 marks the hop as spoiled, so landing counts as an arrival and a new hop is
            // picked.
            targetX = -1f;
            return;
        }

        if (slgWalker.isReachTarget || targetX == -1f)
        {
            repeat++;
            if (repeat > repeatMax)
            {
                slgTalker.say(string.Empty);//speak an empty string
                ending();
                return;
            }
            setTargetX();//walk again
        }
    }

    private void setTargetX()
    {
        // Three summed offsets of -1 to 1, times 0.5, give a hop of 0 to 3, most often near 1.5;
        // the sign of the x scale picks the direction.
        float distance = 1.5f + (Random.Range(-1f, 1f) + Random.Range(-1f, 1f) + Random.Range(-1f, 1f)) * 0.5f;
        targetX = villager.transform.position.x;
        if (villager.transform.localScale.x < 0f)
            targetX += distance;
        else
            targetX -= distance;
        slgWalker.setTarget(targetX, 3);
    }

}
