/*
 * Plays a looping, scripted chase cutscene of four cuts, each placing, flipping and animating the
 * Spine skeleton actors and then running one action sequence on this object that calls the next
 * cut when it ends. Timing comes from the length of each actor's animation clip, not from fixed
 * seconds, so the sequence depends on how long those clips are. cut04 calls cut01 again, so the
 * scene repeats until stop cancels the sequences on this object and hides every actor. The Pair
 * class is a plain holder for two values and takes no part in the cutscene.
 */
using UnityEngine;

public class Pair<S, T>
{
	public S first;

	public T second;

	public Pair()
	{
	}

	public Pair(S first, T second)
	{
		this.first = first;
		this.second = second;
	}
}

/// <summary>
/// initialize, play and stop all dereference the seven actor fields without checks, so each must be
/// assigned before any of them is called.
/// </summary>
public class ChaseAnimation : MonoBehaviour {

	public SkeletonAnimation bigDino;
	public SkeletonAnimation littleDino;
	public SkeletonAnimation shieldMan;
	public SkeletonAnimation axeMan;
	public SkeletonAnimation spearMan;
	public SkeletonAnimation villager01;
	public SkeletonAnimation villager02;

	// Use this for initialization
	public void initialize () {
		bigDino.gameObject.SetActive(false);
		littleDino.gameObject.SetActive(false);
		shieldMan.gameObject.SetActive(false);
		axeMan.gameObject.SetActive(false);
		spearMan.gameObject.SetActive(false);
		villager01.gameObject.SetActive(false);
		villager02.gameObject.SetActive(false);
	}
	
	public void play () {
		cut01();
	}

	/// <summary>
	/// Every cut runs its sequence on this object, so stopping its actions stops the chain wherever
	/// it is; the actors are then hidden, since each cut leaves its own actors active.
	/// </summary>
	public void stop () {
		CocosAction.StopAllActions(gameObject);

		bigDino.gameObject.SetActive(false);
		littleDino.gameObject.SetActive(false);
		shieldMan.gameObject.SetActive(false);
		axeMan.gameObject.SetActive(false);
		spearMan.gameObject.SetActive(false);
		villager01.gameObject.SetActive(false);
		villager02.gameObject.SetActive(false);
	}

	/// <summary>
	/// A scale of -1 on x mirrors the actor, so villager01 faces left as it walks from x 6.3 to the
	/// origin.
	/// </summary>
	void cut01 () 
	{
		villager01.transform.localPosition = new Vector3(6.3f, 0, 0);
		villager01.transform.localScale = new Vector3(-1, 1, 1);
		villager01.gameObject.SetActive(true);

		// Clip lengths are read before any animation is set, and each movement or wait is sized
		// from them so that it spans whole loops of a clip.
		float walkDurartion = villager01.state.Data.skeletonData.FindAnimation("walk_village_slow").Duration;
		float scratchDurartion = villager01.state.Data.skeletonData.FindAnimation("action_scratch_ass").Duration;
		float scaredDurartion = villager01.state.Data.skeletonData.FindAnimation("scared").Duration;

		villager01.Reset();
		villager01.state.SetAnimation(0, "walk_village_slow", true);
		
		// The walk lasts five loops of the walk clip, for example 6 seconds if the clip is 1.2
		// seconds long. The wait after the callback equals the scratch clip plus the queued scared
		// clip, so cut02 begins only after both have played.
		CocosAction.RunAction(gameObject, CCSequence.Create(
			CCMoveTo.Create(villager01.gameObject, walkDurartion * 5, Vector3.zero, CCCoordinate.Local),
			CCCallFunc.Create(() =>
			{
				villager01.state.SetAnimation(0, "action_scratch_ass", false);
				villager01.state.AddAnimation(0, "scared", false, 0);

			}),
			CCDelayTime.Create(scratchDurartion + scaredDurartion),
			CCCallFunc.Create(cut02)
		));
	}

	void cut02() 
	{
		// villager01 is flipped back to face right and flees to x 6.3, while littleDino comes on
		// from the left at x -7 and crosses to x 7.
		villager01.transform.localScale = new Vector3(1, 1, 1);
		villager01.gameObject.SetActive(true);

		littleDino.transform.localPosition = new Vector3(-7f, 0, 0);
		littleDino.transform.localScale = new Vector3(1, 1, 1);
		littleDino.gameObject.SetActive(true);

		float escapeDurartion = villager01.state.Data.skeletonData.FindAnimation("escape").Duration;
		float runDurartion = littleDino.state.Data.skeletonData.FindAnimation("run").Duration;

		villager01.state.SetAnimation(0, "escape", true);

		littleDino.Reset();
		littleDino.state.SetAnimation(0, "run", true);

		// The two moves run side by side and may have different lengths. The one-second wait after
		// them is timed from whichever move finishes last.
		CocosAction.RunAction(gameObject, CCSequence.Create(
			CCSpawn.Create(
                CCMoveTo.Create(villager01.gameObject, escapeDurartion * 4, new Vector3(6.3f, 0, 0), CCCoordinate.Local),
                CCMoveTo.Create(littleDino.gameObject, runDurartion * 1.5f, new Vector3(7f, 0, 0), CCCoordinate.Local)
			),
			CCDelayTime.Create(1),
			CCCallFunc.Create(cut03)
		));
	}

	void cut03()
	{
		// The soldiers start behind villager02, spaced along x at 6.3, 7.7, 8.4 and 9.1, and all
		// face left.
		villager01.gameObject.SetActive(false);

		villager02.transform.localPosition = new Vector3(6.3f, 0, 0);
		villager02.transform.localScale = new Vector3(-1, 1, 1);
		villager02.gameObject.SetActive(true);

		shieldMan.transform.localPosition = new Vector3(7.7f, 0, 0);
		shieldMan.transform.localScale = new Vector3(-1, 1, 1);
		shieldMan.gameObject.SetActive(true);

		axeMan.transform.localPosition = new Vector3(8.4f, 0, 0);
		axeMan.transform.localScale = new Vector3(-1, 1, 1);
		axeMan.gameObject.SetActive(true);

		spearMan.transform.localPosition = new Vector3(9.1f, 0, 0);
		spearMan.transform.localScale = new Vector3(-1, 1, 1);
		spearMan.gameObject.SetActive(true);

		littleDino.transform.localScale = new Vector3(-1, 1, 1);
		littleDino.gameObject.SetActive(true);

		float runDurartion = littleDino.state.Data.skeletonData.FindAnimation("run").Duration;
		float escapeDurartion = villager02.state.Data.skeletonData.FindAnimation("run_01").Duration;

		littleDino.Reset();
		littleDino.state.SetAnimation(0, "run", true);
		
		villager02.Reset();
		villager02.state.SetAnimation(0, "run_01", true);

		shieldMan.Reset();
		shieldMan.state.SetAnimation(0, "run", true);
		
		axeMan.Reset();
		axeMan.state.SetAnimation(0, "run", true);
		
		spearMan.Reset();
		spearMan.state.SetAnimation(0, "run", true);

		// littleDino runs back to x -7 first. After one second the group moves left for eight
		// loops of villager02's run_01 clip. Each actor lands at the mirror of a starting slot in
		// reversed order, so villager02 ends farthest left at -9.1.
		CocosAction.RunAction(gameObject, CCSequence.Create(
			CCSpawn.Create(
                CCMoveTo.Create(littleDino.gameObject, runDurartion * 1.5f, new Vector3(-7f, 0, 0), CCCoordinate.Local),
                CCSequence.Create(
                    CCDelayTime.Create(1),
                    CCSpawn.Create(
                        CCMoveTo.Create(villager02.gameObject, escapeDurartion * 8, new Vector3(-9.1f, 0, 0), CCCoordinate.Local),
                        CCMoveTo.Create(shieldMan.gameObject, escapeDurartion * 8, new Vector3(-7.7f, 0, 0), CCCoordinate.Local),
                        CCMoveTo.Create(axeMan.gameObject, escapeDurartion * 8, new Vector3(-7f, 0, 0), CCCoordinate.Local),
                        CCMoveTo.Create(spearMan.gameObject, escapeDurartion * 8, new Vector3(-6.3f, 0, 0), CCCoordinate.Local)
                    )
                )
                
			),
			CCDelayTime.Create(1),
			CCCallFunc.Create(cut04)
		));
	}
	
	void cut04() 
	{
		// villager01 takes villager02's place at x -9.1, where villager02 ended cut03. The group
		// now faces right and goes back to the slots it started from in cut03.
		littleDino.gameObject.SetActive(false);
		villager02.gameObject.SetActive(false);

		villager01.transform.localPosition = new Vector3(-9.1f, 0, 0);
		villager01.transform.localScale = new Vector3(1, 1, 1);
		villager01.gameObject.SetActive(true);
		
		shieldMan.transform.localPosition = new Vector3(-7.7f, 0, 0);
		shieldMan.transform.localScale = new Vector3(1, 1, 1);
		shieldMan.gameObject.SetActive(true);
		
		axeMan.transform.localPosition = new Vector3(-7f, 0, 0);
		axeMan.transform.localScale = new Vector3(1, 1, 1);
		axeMan.gameObject.SetActive(true);
		
		spearMan.transform.localPosition = new Vector3(-6.3f, 0, 0);
		spearMan.transform.localScale = new Vector3(1, 1, 1);
		spearMan.gameObject.SetActive(true);

		bigDino.transform.localPosition = new Vector3(-9.8f, 0, 0);
		bigDino.transform.localScale = new Vector3(1, 1, 1);
		bigDino.gameObject.SetActive(true);
		// The dino's move controller is halted before the dino is placed back on stage, so the
		// movement from the previous loop does not carry over.
		bigDino.GetComponent<MoveController_Dino>().moveStop();

		float runDurartion = villager01.state.Data.skeletonData.FindAnimation("escape").Duration;
		// Dividing by the dino's timeScale turns the clip length into real seconds at its playback
		// speed. For example, a 1.0 second clip at timeScale 2 gives 0.5, so the tween lasts 3
		// seconds.
		float walkDurartion = bigDino.state.Data.skeletonData.FindAnimation("run").Duration / bigDino.timeScale;
		
		villager01.state.SetAnimation(0, "escape", true);
		shieldMan.state.SetAnimation(0, "escape", true);
		axeMan.state.SetAnimation(0, "escape", true);
		spearMan.state.SetAnimation(0, "escape", true);
		
		CocosAction.RunAction(gameObject, CCSequence.Create(
			CCSpawn.Create(
                CCSpawn.Create(
                    CCMoveTo.Create(villager01.gameObject, runDurartion * 8, new Vector3(6.3f, 0, 0), CCCoordinate.Local),
                    CCMoveTo.Create(shieldMan.gameObject, runDurartion * 8, new Vector3(7.7f, 0, 0), CCCoordinate.Local),
                    CCMoveTo.Create(axeMan.gameObject, runDurartion * 8, new Vector3(8.4f, 0, 0), CCCoordinate.Local),
                    CCMoveTo.Create(spearMan.gameObject, runDurartion * 8, new Vector3(9.1f, 0, 0), CCCoordinate.Local)
                ),
                CCSequence.Create(
                    CCDelayTime.Create(1),
                    CCCallFunc.Create(() => 
                    {
                        bigDino.Reset();
                        bigDino.state.SetAnimation(0, "run", true);

                    }),
                    CCActionTween.Create(walkDurartion * 6, delegate(double value)
                    {
                        bigDino.GetComponent<MoveController_Dino>().moveToPostion(new Vector3(14, 0, 0));

                    }, 0.0, 1.0)
                )
            ),
			CCSetActive.Create(villager01.gameObject, false),
			CCSetActive.Create(shieldMan.gameObject, false),
			CCSetActive.Create(axeMan.gameObject, false),
			CCSetActive.Create(spearMan.gameObject, false),
			CCSetActive.Create(bigDino.gameObject, false),
			CCDelayTime.Create(1),
			CCCallFunc.Create(cut01)
		));
	}
}
