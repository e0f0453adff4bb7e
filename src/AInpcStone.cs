/*
 * Runs an NPC from Update as a two-stage machine: idle counts down a timer, and wander waits for
 * the walker to arrive. Each time a timer runs out or a walk ends, checkEnding may end the AI;
 * otherwise the next movement is picked, and every pick adds to the count that checkEnding uses.
 */
using UnityEngine;

public class AInpcStone : AIbase
{
    enum NPCstoneStages
    {
        idle,
        wander
    }

    Villager villager;
    SLGwalker slgWalker;
    SkeletonAnimation sAnim;
    NPCstoneStages stage;
    int movementCnt;
    float movementTimer;
    
    public override void begin(float duration, params object[] param)
    {
        base.begin(duration, param);
        villager = slgPeople.villager;
        slgWalker = slgPeople.slgWalker;
        sAnim = villager.sAnim;

        slgPeople.slgDrager.dragLock = true;
        stage = NPCstoneStages.idle;
        movementCnt = 0;
        // A zero timer makes the first Update with elapsed time choose a movement at once.
        movementTimer = 0;
        aiCtrl.disgustLevel = AIcontroller.normalRoll(0, 0.5f, 2f, -5f);
        aiCtrl.tensionLevel = AIcontroller.normalRoll(0, -2.5f, 3f, -5f);
    }

    public override string getGossipGroupName()
    {
        aiCtrl.disgustLevel *= Random.Range(0, 2) < 1 ? 1 : -1;
        aiCtrl.tensionLevel *= Random.Range(0, 2) < 1 ? 1 : -1;
        return "AIhint(TotemEditDialog)";
    }

    private void Update()
    {
        if (aiCtrl == null)
        {
            return;
        }
        switch (stage)
        {
            case NPCstoneStages.idle:
                movementTimer -= Time.deltaTime;
                if (movementTimer < 0f)
                {
                    if (checkEnding())
                    {
                        // checkEnding has already called ending when it returns true, so nothing
                        // more is picked.
                        return;
                    }
                    // Range(0, 5) gives 0 to 4; values 0 to 3 choose a walk, so walking wins four
                    // times in five.
                    if (Random.Range(0, 5) < 4)
                    {
                        pickWanderMovement();
                    }
                    else
                    {
                        pickIdleMovement();
                    }
                }
                break;
            case NPCstoneStages.wander:
                if (slgWalker.isReachTarget)
                {
                    if (checkEnding())
                    {
                        return;
                    }
                    pickIdleMovement();
                }
                break;
        }
    }

    private void pickIdleMovement()
    {
        slgWalker.stop();
        // Weights 30, 5, 5, 5: the first entry only waits 2.5 to 6 seconds, and each of the others
        // plays one happy animation three times before looping idle, then waits 2.5 to 9 seconds.
        int[] weights = new int[]
        {
            30,
            5,
            5,
            5
        };
        int index = AIcontroller.selectFromWeights(weights);
        switch (index)
        {
            case 0:
                movementTimer = Random.Range(2.5f, 6f);
                break;
            case 1:
                sAnim.state.SetAnimation(0, "action_happy_01", false);
                sAnim.state.AddAnimation(0, "action_happy_01", false, 0f);
                sAnim.state.AddAnimation(0, "action_happy_01", false, 0f);
                sAnim.state.AddAnimation(0, "idle_village", true, 0f);
                movementTimer = Random.Range(2.5f, 9f);
                break;
            case 2:
                sAnim.state.SetAnimation(0, "action_happy_02", false);
                sAnim.state.AddAnimation(0, "action_happy_02", false, 0f);
                sAnim.state.AddAnimation(0, "action_happy_02", false, 0f);
                sAnim.state.AddAnimation(0, "idle_village", true, 0f);
                movementTimer = Random.Range(2.5f, 9f);
                break;
            case 3:
                sAnim.state.SetAnimation(0, "action_happy_03", false);
                sAnim.state.AddAnimation(0, "action_happy_03", false, 0f);
                sAnim.state.AddAnimation(0, "action_happy_03", false, 0f);
                sAnim.state.AddAnimation(0, "idle_village", true, 0f);
                movementTimer = Random.Range(2.5f, 9f);
                break;
        }
        // Setting idle here lets a finished walk return to the timer stage.
        stage = NPCstoneStages.idle;
        movementCnt++;
    }

    private void pickWanderMovement()
    {
        slgWalker.setTarget(AIcontroller.potentialWalk(villager.transform.position.x, 0f, 2.5f, 4f), 1);
        stage = NPCstoneStages.wander;
        movementCnt++;
    }

    private bool checkEnding()
    {
        // Passes the number of picks so far along with 2 and 5.
        bool isTossingResult = AIcontroller.normalTossing(movementCnt, 2f, 5);
        if (isTossingResult)
        {
            ending();
        }
        return isTossingResult;
    }    
}
