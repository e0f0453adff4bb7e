/*
 * Runs a merchant who walks through the village in one direction, stopping to call out offers
 * until the player taps them. startEvent picks a direction, places the merchant half a screen
 * outside the matching edge, and passes the direction and reward. The update coroutine alternates
 * walks of 5 to 15 units with 2.9 s pauses. A tap moves stage to selling, opens the merchant
 * dialog and waits for uiEventEnds. A positive result completes the event and sends the merchant
 * out of the village; any other result makes the merchant complain and keep walking. Reaching one
 * screen width past the far edge calls ending.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;

using System.Net.Sockets;

public class AItravelingSales : AIbase
{
	private enum TravelingSalesStages
	{
		enterTribe,
		selling,
		thanksPlayer,
		blamePlayer,
		leaveTribe
	};
	
	/// <summary>
	/// Seconds the merchant pauses after each walk before calling out again.
	/// </summary>
	private const float yellTime = 2.9f;
	/// <summary>
	/// Each walk covers walkBase times 0.5 to 1.5, which is 5 to 15 units.
	/// </summary>
	private const float walkBase = 10f;
	
	private TravelingSalesStages stage;
	
	private WindowManager windowManager;
	private TribalManager tribalManager;
	
	private Villager villager;
	private SLGtalker slgTalker;
	private SLGdrager slgDrager;
	private SLGwalker slgWalker;
	
	private SkeletonAnimation sAnim;
	
	/// <summary>
	/// 0 while pausing and counting down, 1 while walking to a target.
	/// </summary>
	private int currentMovement;
	
	private float movementTimer;
	
	private int uiResult;
	
	/// <summary>
	/// +1 travels right and -1 travels left; the value comes from param[0].
	/// </summary>
	private float direction;
	private OneShotMerchant reward;
	
	/// <summary>
	/// Stays true unless a sale completes, so ending gives the event up on any other exit.
	/// </summary>
	private bool giveUp = true;
	
	public override void begin(float duration, params object[] param)
	{
		base.begin(duration, param);
		
		windowManager = WindowManager.getRuntime();
		tribalManager = houseManager.GetComponent<TribalManager>();
		
		villager = slgPeople.villager;
		slgTalker = slgPeople.slgTalker;
		slgDrager = slgPeople.slgDrager;
		slgWalker = slgPeople.slgWalker;
		
		sAnim = villager.sAnim;
		
		UIEventListener eListener = GetComponent<UIEventListener>();
		eListener.OnTapDelegateList.Insert(0, new VoidDelegate(onTap));
		
		direction = (float)param[0];
		reward = param[1] as OneShotMerchant;
		
		aiCtrl.gossipParams = new string[]{
			DatabaseManager.getRuntime().getItemName(reward.itemID)
		};
		
		// Started by name so that ending can stop it with StopCoroutine("update").
		StartCoroutine("update");
	}
	
	protected override void applyMood()
	{
		// Lowers disgust by 4 before the moods are recomputed.
		aiCtrl.disgustLevel -= 4.0f;
		
		aiCtrl.updateMoods();
	}
	
	public override string getGossipGroupName()
	{
		switch (stage)
		{
			case TravelingSalesStages.enterTribe: return "AIsales(Hint)";
			case TravelingSalesStages.selling: return "AIsales(Selling)";
			case TravelingSalesStages.thanksPlayer: return "AIsales(Thanks)";
			case TravelingSalesStages.blamePlayer: return "AIsales(Blame)";
			case TravelingSalesStages.leaveTribe: return "AIsales(Leave)";
			default: return string.Empty;
		}
	}
	
	private IEnumerator update()
	{
		slgDrager.dragLock = true;
		
		stage = TravelingSalesStages.enterTribe;
		
		while (true)
		{
			switch (currentMovement)
			{
				case 1:
				{
					if (slgWalker.isReachTarget)
					{
						slgPeople.startGossiping(gameObject);
						// On arrival the merchant gossips, plays the drink animation and starts
						// the pause; the next walk begins once the timer drops below zero.
						movementTimer = yellTime;
						
						sAnim.state.SetAnimation(0, "action_drink", false);
						sAnim.state.AddAnimation(0, "idle_village", true, -0.033f);
						
						currentMovement = 0;
					};
					
					break;
				}
				default:
				{
					movementTimer -= Time.deltaTime;
					
					// movementTimer starts at 0, so on the first frame the merchant calls out and
					// starts walking.
					if (movementTimer < 0f)
					{
						slgTalker.say("Merchandise", -1f);
						
						slgWalker.setTarget(villager.transform.position.x + walkBase * Random.Range(.5f, 1.5f) * direction, 1);
						
						currentMovement = 1;
					}
					
					break;
				}
			}
			
			if (isOutOfTribe())
			{
				ending();
			}
			
			// Once onTap has set selling, the walker is stopped and the dialog opened on this pass
			// of the loop.
			if (stage == TravelingSalesStages.selling)
			{
				slgWalker.stop();
				sAnim.state.SetAnimation(0, "idle_village", true);
				
				windowManager.open("menuDialogs", new object[]{
					MenuDialogs.MenuDialogEntry.oneShotMerchant,
					slgPeople,
					aiCtrl.getCurrentGossip(),
					reward
				});
				
				yield return StartCoroutine(waitForUI());
				
				// A sale ends this loop. After a refusal, blamePlayer restores enterTribe and
				// wandering resumes.
				if (uiResult > 0)
				{
					yield return StartCoroutine(thanksPlayer());
					break;
				}
				else
				{
					yield return StartCoroutine(blamePlayer());
					
					currentMovement = 0;
				}
			}
			
			yield return null;
		}
		
		// A target 500 units in the travel direction lies past the village edge, so isOutOfTribe
		// trips on the way there.
		slgWalker.setTarget(500f * direction, 1);
		
		while (true)
		{
			if (isOutOfTribe())
			{
				ending();
			}
			
			yield return null;
		}
	}
	
	private bool isOutOfTribe()
	{
		bool result = false;
		
		if (direction > 0)
		{
			// Out means one full screen width past the edge on the travel side, while the merchant
			// spawns half a screen outside the opposite edge.
			if (villager.transform.position.x > tribalManager.tribalBoundary.xMax + CameraControl.screenBoundary.width)
			{
				result = true;
			}
		}
		else
		{
			if (villager.transform.position.x < tribalManager.tribalBoundary.xMin - CameraControl.screenBoundary.width * 1f)
			{
				result = true;
			}
		}
		
		return result;
	}
	
	private IEnumerator waitForUI()
	{
		// Reset first so that a stale result cannot end the wait; a closed window without a
		// positive result counts as a refusal.
		uiResult = -1;
		
		while (true)
		{
			if (uiResult > 0)
			{
				break;	
			}
			
			if (!windowManager.isShowing())
			{
				break;
			}
			
			yield return null;
		}
	}
	
	private IEnumerator thanksPlayer()
	{
		stage = TravelingSalesStages.thanksPlayer;
		
		giveUp = false;
		
		slgWalker.stop();
		
		sAnim.state.SetAnimation(0, "action_happy_01", false);
		sAnim.state.AddAnimation(0, "action_happy_05", false, -0.05f);
		sAnim.state.AddAnimation(0, "action_happy_05", false, 0f);
		sAnim.state.AddAnimation(0, "action_happy_05", false, 0f);
		sAnim.state.AddAnimation(0, "idle_village", true, 0f);
		
		yield return new WaitForSeconds(0.85f);
		
		slgPeople.startGossiping(gameObject);
		
		yield return new WaitForSeconds(2.5f);
		
		// Reports success with the dialog result before switching to leaveTribe.
		slgTribalManager.completeEvent(0, true, uiResult);
		
		stage = TravelingSalesStages.leaveTribe;
	}
	
	private IEnumerator blamePlayer()
	{
		stage = TravelingSalesStages.blamePlayer;
		
		slgWalker.stop();
		
		slgPeople.startGossiping(gameObject);
		
		sAnim.state.SetAnimation(0, "action_hello", false);
		sAnim.state.AddAnimation(0, "idle_village", true, 0f);
		
		yield return new WaitForSeconds(2.5f);
		
		// Returning to enterTribe lets the player tap again for another offer.
		stage = TravelingSalesStages.enterTribe;
	}
	
	public override void ending()
	{
		if (giveUp)
		{
			slgTribalManager.giveUpEvent();
		}
		
		GetComponent<UIEventListener>().OnTapDelegateList -= new VoidDelegate(onTap);
		
		StopCoroutine("update");
		
		aiCtrl.addAI("AIfadeout", -1f, new object[]{});
		
		base.ending();
	}
	
	public void onTap(GameObject go)
	{
		if (stage == TravelingSalesStages.enterTribe)
		{
			stage = TravelingSalesStages.selling;
		}
	}
	
	public override void uiEventEnds(int result)
	{
		// Results that arrive outside the selling stage are ignored.
		if (stage == TravelingSalesStages.selling)
		{
			uiResult = result;
		}
	}
	
	public static bool isBootable(OneShotMerchant reward, SLGpeopleManager slgPeopleManager, SocialHub socialHub)
	{
		// Accepts any reward except null or friendly points.
		if (reward == null || reward.itemID == (int)DatabaseManager.ItemType.friendlyPoint)
		{
			return false;	
		}
		else
		{
			return true;
		}
	}
	
	public static SLGpeople startEvent(DatabaseManager dbManager, SLGtribalManager slgTribalManager, SLGpeopleManager slgPeopleManager, OneShotMerchant reward)
	{
		People villager = new People();
		
		villager.rollAName();
		villager.rollAvatar();
		
		// Gives +1 or -1 with equal odds.
		float direction = (Random.Range(0f, 1f) > .5f) ? 1f : -1f;
		
		// Spawned at -500 and moved once the start point for the chosen direction is known.
		SLGpeople issuer = slgPeopleManager.instantiateSLGPeople(villager,
		                                                         -500f,
		                                                         Random.Range(1, 4)).slgPeople;
		issuer.villager.attachRandomBackpack();
		
		Vector3 position = issuer.villager.transform.position;
		if (direction > 0)
		{
			position.x = slgTribalManager.GetComponent<TribalManager>().tribalBoundary.xMin -
						CameraControl.screenBoundary.width / 2f;
		}
		else
		{
			position.x = slgTribalManager.GetComponent<TribalManager>().tribalBoundary.xMax +
						CameraControl.screenBoundary.width / 2f;
		}
		issuer.villager.transform.position = position;
		
		issuer.aiCtrl.setAI("AItravelingSales", -1f, new object[]{direction, reward});
		
		return issuer;
	}
}
