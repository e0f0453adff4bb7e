/*
 * Runs a timed village event in which a resident calls out for help and, once the stranger is
 * found, offers the player a one-shot merchant deal. startEvent spawns the resident and the
 * stranger and gives each its AI. begin locks dragging and hooks taps, then waitForInit polls
 * until the stranger runs AIspy and registers this object as its master. From there each coroutine
 * starts the next, moving stage through eventHint, hooray, selling and thanks or blame, or to
 * aborted on timeout. Every path ends in ending(), which unlocks the resident and queues
 * AIhesitate.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;

using System.Net.Sockets;

public class AIstopSpy : AIbase
{
	/// <summary>
	/// Values follow the event's progress; getGossipGroupName embeds the current name, giving
	/// groups such as "AIstopSpy(selling)".
	/// </summary>
	private enum StopSpyStages
	{
		uninitialized = 0,
		eventHint	  = 1,
		hooray        = 2,
		selling       = 3,
		thanksPlayer  = 4,
		blamesPlayer  = 5,
		aborted       = 6
	}
	
	private WindowManager windowManager;
	private SLGdrager slgDrager;
	private SLGtalker slgTalker;
	
	private SkeletonAnimation sAnim;
	
	private SLGpeople spy;
	private AIspy spyAI;
	
	/// <summary>
	/// Time.time at which the hint stage gives up; it is checked only while duration is positive.
	/// </summary>
	private float endTime;
	private StopSpyStages stage;
	
	/// <summary>
	/// Seconds left before eventHintMovement picks the next idle or wave animation.
	/// </summary>
	private float movementTimer;
	
	/// <summary>
	/// Result reported by the dialog through uiEventEnds; it is -1 while waiting, and a positive
	/// value means the deal went through.
	/// </summary>
	private int uiResult;
	private OneShotMerchant reward;
	
	public override void begin(float duration, params object[] param)
	{
		base.begin(duration, param);
		
		windowManager = WindowManager.getRuntime();
		slgDrager = slgPeople.slgDrager;
		slgTalker = slgPeople.slgTalker;
		
		sAnim = slgPeople.villager.sAnim;
		
		// param[0] is the stranger and param[1] the reward, matching the array that startEvent
		// builds.
		spy = param[0] as SLGpeople;
		
		reward = param[1] as OneShotMerchant;
		
		// The reward's item name becomes the gossip parameter so dialog lines can mention it.
		aiCtrl.gossipParams = new string[]{
			DatabaseManager.getRuntime().getItemName(reward.itemID)
		};
		
		endTime = Time.time + duration;
		
		UIEventListener eListener = GetComponent<UIEventListener>();
		// Inserted at index 0 so this handler comes before handlers already in the list.
		eListener.OnTapDelegateList.Insert(0, new VoidDelegate(onTap));
		
		// Dragging stays locked for the whole event and is released in ending().
		slgDrager.dragLock = true;
		
		slgTalker.clear();
		
		StartCoroutine(waitForInit());
	}
	
	public override string getGossipGroupName()
	{
		return "AIstopSpy(" + stage + ")";
	}
	
	private IEnumerator waitForInit()
	{
		#region advance to spying stage
		// startEvent sets AIspy on the stranger after this AI is added, so this polls each frame
		// until that AI is active before calling into it.
		while (true)
		{
			if (spy.aiCtrl.getCurrentAIname() == "AIspy")
			{
				break;	
			}
			
			yield return null;
		}
		
		spyAI = spy.aiCtrl.getCurrentAI() as AIspy;
		
		spyAI.initByMaster(this);
		#endregion
		
		faceToTarget(spy.transform);
		
		StartCoroutine(eventHintMovement());
	}
	
	private IEnumerator eventHintMovement()
	{
		stage = StopSpyStages.eventHint;
		movementTimer = 0f;
		
		while (true)
		{
			#region display event issuer hint
			// Re-shows the hint bubble whenever the previous one is gone, keeping it up for the
			// whole hint stage.
			if (slgTalker.currentDialogBubble == null)
			{
				slgTalker.say("Merchandise", -1f);
			}
			#endregion
			
			#region abort clause
			// onTap sets duration to -1, which turns this timeout off once the player has tapped
			// the resident.
			if (duration > 0f && Time.time > endTime)
			{
				StartCoroutine(abortedMovement());
				break;
			}
			
			// foundSpy changes stage from outside this coroutine; the change is acted on here on
			// the next frame.
			if (stage == StopSpyStages.hooray)
			{
				StartCoroutine(hoorayMovement());
				break;
			}
			#endregion
			
			movementTimer -= Time.deltaTime;
			
			if (movementTimer > 0f)
			{
				yield return null;
				continue;	
			}
			
			// The integer Random.Range excludes its maximum, so r is 0 or 1 with equal odds.
			int r = Random.Range(0, 2);
			
			if (r == 1)
			{
				sAnim.state.SetAnimation(0, "action_hello", false);
				sAnim.state.AddAnimation(0, "idle_village", true, 0f);
				
				movementTimer = 1.83f;
			}
			else
			{
				sAnim.state.SetAnimation(0, "idle_village", true);	
				movementTimer = 0.86f;
			}
			
			// The pause grows by a random roll, the resident's neuroticism and half a second; with
			// a roll of 0 and neuroticism 0, an idle pick waits 0.86 + 0.5 = 1.36 s.
			movementTimer += AIcontroller.normalRoll(0, 0f, 1f, -3f) + slgPeople.aiCtrl.neuroticism + 0.5f;
			
			yield return null;
		}
	}
	
	public void onTap(GameObject go)
	{
		if (stage == StopSpyStages.eventHint)
		{
			duration = -1f;	
		}
	}
	
	public void foundSpy()
	{
		// Only takes effect during the hint stage, so a late or repeated call cannot restart the
		// celebration.
		if (stage == StopSpyStages.eventHint)
		{
			stage = StopSpyStages.hooray;
		}
	}
	
	private IEnumerator hoorayMovement()
	{
		faceToTarget(spy.transform);
		
		yield return new WaitForSeconds(1.5f);
		
		slgPeople.startGossiping(gameObject);
		
		sAnim.state.SetAnimation(0, "action_happy_01", false);
		sAnim.state.AddAnimation(0, "action_happy_05", false, -0.05f);
		sAnim.state.AddAnimation(0, "action_happy_05", false, 0f);
		sAnim.state.AddAnimation(0, "action_happy_05", false, 0f);
		sAnim.state.AddAnimation(0, "idle_village", true, 0f);
		
		yield return new WaitForSeconds(2.1f);
		
		StartCoroutine(sellingMovement());
	}
	
	private IEnumerator sellingMovement()
	{
		stage = StopSpyStages.selling;
		
		windowManager.open("menuDialogs", new object[]{
			MenuDialogs.MenuDialogEntry.oneShotMerchant,
			slgPeople,
			aiCtrl.getCurrentGossip(),
			reward
		});
		
		// Reset before polling so that a result left over from earlier cannot end the wait at
		// once.
		uiResult = -1;
		
		while (true)
		{
			if (uiResult > 0)
			{
				break;	
			}
			
			// Closing the window without a positive result counts as a refusal and leads to
			// blamesPlayerMovement.
			if (!windowManager.isShowing())
			{
				break;
			}
			
			yield return null;
		}
		
		if (uiResult > 0)
		{
			StartCoroutine(thanksPlayerMovement());
		}
		else
		{
			StartCoroutine(blamesPlayerMovement());
		}
	}
	
	public override void uiEventEnds(int result)
	{
		// Results that arrive outside the selling stage are ignored.
		if (stage == StopSpyStages.selling)
		{
			uiResult = result;
		}
	}
	
	private IEnumerator thanksPlayerMovement()
	{
		stage = StopSpyStages.thanksPlayer;
		
		sAnim.state.SetAnimation(0, "action_happy_01", false);
		sAnim.state.AddAnimation(0, "action_happy_05", false, -0.05f);
		sAnim.state.AddAnimation(0, "action_happy_05", false, 0f);
		sAnim.state.AddAnimation(0, "action_happy_05", false, 0f);
		sAnim.state.AddAnimation(0, "idle_village", true, 0f);
		
		yield return new WaitForSeconds(0.85f);
		
		slgPeople.startGossiping(gameObject);
		
		yield return new WaitForSeconds(2.5f);
		
		// Reports success along with the dialog result; the blame path reports failure with 1, and
		// the abort path gives the event up instead.
		slgTribalManager.completeEvent(0, true, uiResult);
		
		ending();
	}
	
	private IEnumerator blamesPlayerMovement()
	{
		stage = StopSpyStages.blamesPlayer;
		
		slgPeople.startGossiping(gameObject);
		
		yield return new WaitForSeconds(2.5f);
		
		slgTribalManager.completeEvent(0, false, 1);
		
		ending();
	}
	
	private IEnumerator abortedMovement()
	{
		stage = StopSpyStages.aborted;
		
		// The stranger's AI is notified before the resident gossips and the event is given up.
		spyAI.onAbort();
		
		slgPeople.startGossiping(gameObject);
		
		yield return new WaitForSeconds(2.5f);
		
		slgTribalManager.giveUpEvent();
		
		ending();
	}
	
	public override void ending()
	{
		GetComponent<UIEventListener>().OnTapDelegateList -= new VoidDelegate(onTap);
		
		slgDrager.dragLock = false;
		
		slgTalker.clear();

		// Once the event is over, the resident falls back to AIhesitate for 0.5 s.
		aiCtrl.addAI("AIhesitate", 0.5f, new object[0]);
		
		base.ending();
	}
	
	public static bool isBootable(OneShotMerchant reward, SLGpeopleManager slgPeopleManager, SocialHub socialHub)
	{
		// Friendly-point rewards are excluded here. At least one resident in a house is required
		// because startEvent picks the issuer from that list.
		if (reward == null || reward.itemID == (int)DatabaseManager.ItemType.friendlyPoint)
		{
			return false;	
		}
		
		if (slgPeopleManager.getPeopleInHouses().Count <= 0)
		{
			return false;
		}
		
		return true;
	}
	
	public static SLGpeople startEvent(DatabaseManager dbManager, SLGtribalManager slgTribalManager, SLGpeopleManager slgPeopleManager, OneShotMerchant reward)
	{
		List<int> localPeople = slgPeopleManager.getPeopleInHouses();
		
		if (localPeople.Count <= 0)
		{
			return null;	
		}
		
		// posX lies left of the origin and scales with the number of houses. With 5 houses,
		// Random.Range gives 3.4 to 10.2, so posX falls between -8.4 and -15.2.
		float posX = -5 - Random.Range(3.4f, (dbManager.tribeInfo.houses.Count - 2) * 3.4f);
		
		Vector3 position = new Vector3(posX,
		                               slgPeopleManager.ground,
		                               slgPeopleManager.layer);
		
		// This offscreen point is only the base for the stranger's spot; the issuer itself is
		// spawned at posX.
		position = CameraControl.nearestOffscreenPosition(position);
		
		int id = localPeople[Random.Range(0, localPeople.Count)];
		
		SLGpeople issuer = slgPeopleManager.instantiateTribePeople(id, posX).slgPeople;
		
		People villager = new People();
		
		villager.rollAName();
		villager.rollAvatar();
		
		// The stranger starts 5 to 12 units to the right of that point and is pushed offscreen
		// again.
		position = CameraControl.nearestOffscreenPosition(position +
		                                                  Vector3.right * Random.Range(5f, 12f));
		
		SLGpeople spy = slgPeopleManager.instantiateSLGPeople(
			villager,
			position.x,
			4
			).slgPeople;
		
		// The resident gets this AI for 30 s, which becomes the hint timeout, and the stranger
		// gets AIspy pointing back at the resident.
		issuer.aiCtrl.addAI("AIstopSpy", 30f, new object[]{spy, reward});
		
		spy.aiCtrl.setAI("AIspy", -1f, new object[]{issuer});
		
		return issuer;
	}
}
