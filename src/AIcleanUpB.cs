/*
 * Drives a villager that waits to be cleaned up under an AIcleanUpA master. begin locks dragging
 * and polls until initByMaster supplies the master, which also attaches a Flys object to the
 * villager. The villager then idles in the eventHint stage until cleaned or aborted moves it to
 * hooray or aborted, and only the first such call made during eventHint has any effect. Either
 * branch ends by releasing the drag lock and queueing AIhesitate for half a second.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AIcleanUpB : AIbase
{
	private enum CleanUpSlaveStages
	{
		uninitialized,
		eventHint,
		hooray,
		aborted
	}

	private SLGdrager	slgDrager;
	private SLGwalker	slgWalker;
	private SkeletonAnimation	sAnim;

	private AIcleanUpA	masterAI;
	private Flys		 flys;

	private CleanUpSlaveStages		 stage;

	public	AIcleanUpB() : base() { }

	public override void begin(float duration, params object[] param)
	{
		base.begin(duration, param);

		slgDrager = slgPeople.slgDrager;
		slgWalker = slgPeople.slgWalker;
		sAnim = slgPeople.villager.sAnim;

		slgDrager.dragLock = true;

		StartCoroutine(waitForInit());
	}

	public override string getGossipGroupName()
	{
		return "AIcleanUpB(" + stage.ToString() + ")";
	}

	/// <summary>
	/// Checks once per frame, so eventHintMovement does not start until initByMaster has run; until
	/// then the villager stays drag-locked in this loop.
	/// </summary>
	private IEnumerator waitForInit()
	{
		while (true)
		{
			if (masterAI != null)
				break;

			yield return null;
		}

		StartCoroutine(eventHintMovement());
	}

	public void initByMaster(AIcleanUpA aiCleanUpA)
	{
		masterAI = aiCleanUpA;
		faceToTarget(masterAI.transform);

		var	flysPrefab	=	Resources.Load<Transform>("Tribe/Flys");
		flys = ((Transform)Instantiate(flysPrefab)).GetComponent<Flys>();
		flys.transform.parent = slgPeople.villager.transform;
		flys.transform.localPosition = new Vector3(0, 0, -0.1f);
		flys.initialize(slgPeople);
	}

	private IEnumerator eventHintMovement()
	{
		stage = CleanUpSlaveStages.eventHint;
		StartCoroutine(AIidle.idleAnim(slgPeople, new string[0], -1));

		while (true)
		{
			if (stage == CleanUpSlaveStages.hooray)
			{
				StartCoroutine(hoorayMovement());
				break;
			}

			if (stage == CleanUpSlaveStages.aborted)
			{
				StartCoroutine(abortedMovement());
				break;
			}

			yield return null;
		}

		// Runs after the follow-up coroutine is started and sets a walk target 0.01 units to the
		// right of the villager's current x.
		slgWalker.setTarget(slgPeople.villager.transform.position.x + 0.01f, 3);
	}


	public void		cleaned()
	{
		// The stage check makes repeat calls, calls after aborted, and calls before initialization
		// do nothing, so masterAI.cleaned is notified at most once.
		if (stage == CleanUpSlaveStages.eventHint)
		{
			stage = CleanUpSlaveStages.hooray;

			masterAI.cleaned();
		}
	}

	public void		aborted()
	{
		if (stage == CleanUpSlaveStages.eventHint)
			stage = CleanUpSlaveStages.aborted;
	}
	
	private IEnumerator hoorayMovement()
	{
		stage = CleanUpSlaveStages.hooray;

		yield return new WaitForSeconds(0.1f);
		// Loops action_hitten on track 0 for the four seconds before ending.
		sAnim.state.SetAnimation(0, "action_hitten", true);

		yield return new WaitForSeconds(4);

		ending();
	}

	private IEnumerator abortedMovement()
	{
		stage = CleanUpSlaveStages.aborted;

		yield return null;

		ending();
	}

	public override void ending()
	{
		// Releases the drag lock taken in begin, and queues AIhesitate for 0.5 seconds before
		// base.ending runs.
		slgDrager.dragLock = false;

		aiCtrl.addAI("AIhesitate", 0.5f);

		base.ending();
	}
}
