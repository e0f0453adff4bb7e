/*
 * Drives an NPC through a loop of walking, waiting and acting near the post office passed as
 * param[0]. The update coroutine waits for arrival, plays the current state's animation, waits a
 * random time, then either goes home or picks the next state by weight and sets its walk target.
 * The move count grows each round and feeds the ending toss, and ending stops every coroutine and
 * the walker.
 */
using System.Collections;
using UnityEngine;

public class AInpcJohn : AIbase
{
    enum States
    {
        stayWithKarl,
        stayWithMailbox,
        wander
    }

    Villager villager;
    SLGwalker slgWalker;
    SkeletonAnimation sAnim;
    PostOffice postOffice;
    States state;
    int movementCnt;

    public override void begin(float duration, params object[] param)
    {
        base.begin(duration, param);
        villager = slgPeople.villager;
        slgWalker = slgPeople.slgWalker;
        sAnim = villager.sAnim;
        postOffice = param[0] as PostOffice;

        slgPeople.slgDrager.dragLock = true;
        state = States.wander;
        movementCnt = 0;
        aiCtrl.disgustLevel = AIcontroller.normalRoll(0, 0.5f, 2f, -5f);
        aiCtrl.tensionLevel = AIcontroller.normalRoll(0, -2.5f, 3f, -5f);

        StartCoroutine(update());
    }

    public override string getGossipGroupName()
    {
        // Random.Range(0, 2) on ints gives 0 or 1, so on each call each mood value keeps or flips
        // its sign with one chance in two.
        aiCtrl.disgustLevel *= Random.Range(0, 2) < 1 ? 1 : -1;
        aiCtrl.tensionLevel *= Random.Range(0, 2) < 1 ? 1 : -1;
        return "AIhint(MailboxDialog)";
    }

    private IEnumerator update()
    {
        slgWalker.setTarget(postOffice.door.position.x + Random.Range(-3f, 3f), 0);
        float timer = 0;
        while (true)
        {
            yield return StartCoroutine(waitUntilInPosition());

            switch (state)
            {
                case States.stayWithKarl:
                    faceToTarget(postOffice.door);
                    sAnim.state.SetAnimation(0, "delivery", false);
                    sAnim.state.AddAnimation(0, "delivery", false, 0f);
                    sAnim.state.AddAnimation(0, "delivery", false, 0f);
                    sAnim.state.AddAnimation(0, "idle_village", true, 0f);
                    timer = Random.Range(7f, 15f);
                    break;
                case States.stayWithMailbox:
                    faceToTarget(postOffice.door);
                    sAnim.state.SetAnimation(0, "delivery", false);
                    sAnim.state.SetAnimation(0, "idle_village", true);
                    timer = Random.Range(5f, 10f);
                    break;
                case States.wander:
                    sAnim.state.SetAnimation(0, "idle_village", true);
                    timer = Random.Range(10f, 20f);
                    break;
            }
            yield return new WaitForSeconds(timer);
            if (checkEnding())
            {
                StartCoroutine(goHome());
                yield break;
            }
            // The weights follow the enum order: 3 for stayWithKarl, 2 for stayWithMailbox, 4 for
            // wander.
            state = (States)AIcontroller.selectFromWeights(new int[]
            {
                3,
                2,
                4
            });
            switch (state)
            {
                case States.stayWithKarl:
                    slgWalker.setTarget(postOffice.door.position.x + 2f, 0);
                    break;
                case States.stayWithMailbox:
                    slgWalker.setTarget(postOffice.mailboxPoint.position.x, 0);
                    break;
                case States.wander:
                    slgWalker.setTarget(postOffice.door.position.x + Random.Range(-3f, 3f), 0);
                    break;
            }
            movementCnt++;
        }
    }

    private IEnumerator waitUntilInPosition()
    {
        while (!slgWalker.isReachTarget)
        {
            yield return null;
        }
    }

    private bool checkEnding()
    {
        // Passes the number of rounds so far along with 2 and 8; a true result sends the NPC to
        // the door and ends the AI.
        return AIcontroller.normalTossing(movementCnt, 2f, 8);
    }

    private IEnumerator goHome()
    {
        // Going home means walking to the door itself and ending on arrival.
        slgWalker.setTarget(postOffice.door.position.x, 0);
        yield return StartCoroutine(waitUntilInPosition());
        ending();
    }

    public override void ending()
    {
        // Stops update and goHome alike, then halts the walker so the NPC does not keep moving
        // after the AI ends.
        StopAllCoroutines();
        slgWalker.stop();
        base.ending();
    }
}
