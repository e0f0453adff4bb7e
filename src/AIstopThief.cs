/*
 * Drives a resident who chases a thief running right through the village, ending either in a catch
 * or in the thief's escape. startEvent spawns both off the left edge, giving the thief AIthief and
 * the resident this AI. Update treats curMovement as a state machine: 0 pauses to wave, 1 runs
 * toward a target, 2 is the catch sequence, and 3 walks away and ends once far offscreen. The
 * thief is caught when the two are less than 0.8 units apart, and escapes past rightBound, the
 * village's right edge plus half a screen width plus one unit.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;

using System.Net.Sockets;

public class AIstopThief : AIbase
{
	private SLGwalker slgWalker;
	private SLGtalker slgTalker;
	private SLGpeople thief;
	private FriendInfoObject friend;
	private float rightBound;
	
	/// <summary>
	/// Countdown for the wave pause in state 0.
	/// </summary>
	private float moveTimer;
	private int curMovement;
	
	public override void begin(float duration, params object[] param)
	{
		base.begin(duration, param);
		
		slgWalker = slgPeople.slgWalker;
		slgTalker = slgPeople.slgTalker;
		
		thief = param[0] as SLGpeople;
		
		friend = param[1] as FriendInfoObject;
		
		rightBound = slgTribalManager.GetComponent<TribalManager>().tribalBoundary.xMax +
			CameraControl.screenBoundary.width / 2f + 1f;
		
		aiCtrl.gossipParams = new string[]{
			friend.name
		};
		
		slgPeople.slgDrager.dragLock = true;
		
		pickRunMovement(15f);
	}
	
	public override string getGossipGroupName()
	{
		// States 0 and 1 share the hint gossip group.
		switch (curMovement)
		{
			case 0:
			case 1: return "AIstopThief(Hint)";
			case 2: return "AIstopThief(Thanks)";
			case 3: return "AIstopThief(Leave)";
			default: return string.Empty;
		}
	}
	
	private void Update()
	{
		// Does nothing while no controller is assigned.
		if (aiCtrl == null)
		{
			return;	
		}
		
		#region display event issuer hint
		// The hint bubble is kept up only while running.
		if (curMovement == 1 &&
		    slgTalker.currentDialogBubble == null)
		{
			slgTalker.say("EventIssuer", -1f);
		}
		#endregion
		
		#region abort clause
		// The escape and catch checks run only before a catch, so each can fire only once.
		if (curMovement < 2)
		{
			if (thief.villager.transform.position.x > rightBound)
			{
				// On escape, the event is given up and the resident walks far right; state 3 then
				// ends the AI once the resident is offscreen.
				slgTribalManager.giveUpEvent();
				slgWalker.setTarget(500f, -1);
				curMovement = 3;
			}
			else if (Mathf.Abs(slgPeople.villager.transform.position.x - thief.villager.transform.position.x) < 0.8f)
			{
				curMovement = 2;
				
				StartCoroutine(thanksPlayer());
			}
		}
		#endregion
		
		switch (curMovement)
		{
			case 0:
			{
				moveTimer -= Time.deltaTime;
				
				if (moveTimer < 0f)
				{
					pickRunMovement(6f);
				}
				
				break;	
			}
			case 1:
			{
				// On arrival, if a player tap has paused the thief, the resident keeps chasing;
				// otherwise it may stop to wave.
				if (slgWalker.isReachTarget)
				{
					if ((thief.aiCtrl.getCurrentAI() as AIthief).isStopping())
					{
						pickRunMovement(6f);
					}
					else
					{
						pickStopMovement();	
					}
				}
				
				break;	
			}
			case 2:
			{
				break;	
			}
			case 3:
			{
				// 10 is the margin passed to isInScreen; ending runs once the resident is beyond
				// it.
				if (!CameraControl.isInScreen(transform.position, 10f))
				{
					ending();
				}
				
				break;	
			}
		}
	}
	
	private void pickStopMovement()
	{
		// leftSide is true when potentialWalk returns a point left of the resident's current x;
		// the resident then waves and pauses 2.5 s instead of running.
		bool leftSide = AIcontroller.potentialWalk(slgPeople.villager.transform.position.x,
		                                           thief.villager.transform.position.x,
		                                           1f,
		                                           2f) < slgPeople.villager.transform.position.x;
		
		if (leftSide)
		{
			slgPeople.villager.sAnim.state.SetAnimation(0, "action_hello", false);
			slgPeople.villager.sAnim.state.AddAnimation(0, "idle_village", true, 0f);
			
			slgPeople.startGossiping(gameObject);
			
			moveTimer = 2.5f;
			
			curMovement = 0;
		}
		else
		{
			pickRunMovement(6f);	
		}
	}
	
	private void pickRunMovement(float range)
	{
		// Targets always lie to the right. A range of 6 gives 4.8 to 7.2 units ahead, and the
		// opening call with 15 gives 12 to 18.
		float target = slgPeople.villager.transform.position.x +
					   Random.Range(.8f, 1.2f) * range;
			
		slgWalker.setTarget(target, 2);
			
		curMovement = 1;
	}
	
	private IEnumerator thanksPlayer()
	{
		(thief.aiCtrl.getCurrentAI() as AIthief).underArrest();
		
		// The thief is arrested first, which stops its coins and makes it ignore taps, before the
		// resident halts.
		slgWalker.stop();
		
		faceToTarget(thief.transform.position);
		
		slgPeople.startGossiping(gameObject);
		
		slgPeople.villager.sAnim.state.SetAnimation(0, "action_happy_01", false);
		slgPeople.villager.sAnim.state.AddAnimation(0, "action_happy_05", false, -0.05f);
		slgPeople.villager.sAnim.state.AddAnimation(0, "action_happy_05", false, 0f);
		slgPeople.villager.sAnim.state.AddAnimation(0, "action_happy_05", false, 0f);
		slgPeople.villager.sAnim.state.AddAnimation(0, "idle_village", true, 0f);
		
		yield return new WaitForSeconds(0.85f);
		
		// Switching to 3 here lets Update end the AI once the resident walks offscreen.
		curMovement = 3;
		
		slgPeople.startGossiping(gameObject);
		
		// Completes the event under the friend's member id, passing false and 1 as the other
		// arguments.
		slgTribalManager.completeEvent(friend.memberId, false, 1);
		
		yield return new WaitForSeconds(2.5f);
		
		// x = -100 sends the resident back off the left side.
		slgWalker.setTarget(-100f, 1);
	}
	
	public override void ending()
	{
		// Fades this resident out and ends the thief's AI along with it.
		aiCtrl.addAI("AIfadeout", -1f, new object[]{});
		(thief.aiCtrl.getCurrentAI() as AIthief).ending();
		
		base.ending();
	}
	
	public static bool isBootable(OneShotMerchant reward, SLGpeopleManager slgPeopleManager, SocialHub socialHub)
	{
		// Only free friendly-point rewards start this event, and only when there is a friend to
		// name.
		if (reward != null && reward.itemID == (int)DatabaseManager.ItemType.friendlyPoint && reward.cost == 0)
		{
			if (socialHub.myFriendList.Count <= 0)
			{
				return false;	
			}
			
			return true;
		}
		else
		{
			return false;
		}
	}
	
	public static SLGpeople startEvent(DatabaseManager dbManager, SLGtribalManager slgTribalManager, SLGpeopleManager slgPeopleManager, OneShotMerchant reward)
	{
		// The index is valid only when isBootable has confirmed that the friend list is not empty.
		FriendInfoObject friendInfo = dbManager.socialHub.myFriendList[Random.Range(0, dbManager.socialHub.myFriendList.Count)];
		
		People villager = new People();
		
		villager.rollAName();
		villager.rollAvatar();
		
		// Spawned far away at -500 and moved into place once the thief exists; the third argument
		// is the friend's country.
		SLGpeople issuer = slgPeopleManager.instantiateSLGPeople(villager,
		                                                         -500f,
		                                                         friendInfo.country).slgPeople;
		issuer.villager.attachRandomBackpack();
		
		Vector3 position = issuer.villager.transform.position;
		// This places the resident left of the village by half a screen plus 4 units. The thief
		// starts 3 units to the right of it, giving the thief a 3-unit lead.
		position.x = slgTribalManager.GetComponent<TribalManager>().tribalBoundary.xMin -
						CameraControl.screenBoundary.width / 2f - 4f;

		People thieveVillager = new People();
		thieveVillager.rollAName();
		thieveVillager.rollAvatar();
		
		SLGpeople thief = slgPeopleManager.instantiateSLGPeople(
			thieveVillager,
			position.x + 3f,
			Random.Range(1, 4)
			).slgPeople;
		thief.villager.attachRandomBackpack();
		
		thief.aiCtrl.setAI("AIthief", -1f, new object[]{issuer});
		issuer.villager.transform.position = position;
		issuer.aiCtrl.setAI("AIstopThief", -1f, new object[]{thief, friendInfo});
		
		return issuer;
	}
}
