/*
 * Moves a thief right across the village, dropping coins as it runs and pausing briefly each time
 * the player taps it. curMovement is 0 during a short pause, 1 while running and 2 once arrested.
 * AIstopThief reads isStopping and calls underArrest and ending. Because moveTimer starts at zero,
 * the first Update starts the run.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;

using System.Net.Sockets;

public class AIthief : AIbase
{
	private const float coinDelay = .5f;
	
	private SLGwalker slgWalker;
	private SLGpeople eventIssuer;
	
	private Transform coinPrefab;
	private float coinTimer;
	
	private float moveTimer;
	private int curMovement;
	
	public override void begin(float duration, params object[] param)
	{
		base.begin(duration, param);
		
		slgWalker = slgPeople.slgWalker;
		eventIssuer = param[0] as SLGpeople;
		
		coinPrefab = Resources.Load<Transform>("Tribe/ThiefCoin");
		
		UIEventListener eListener = GetComponent<UIEventListener>();
		// Existing tap handlers are cleared so that taps on the thief reach only onTap.
		eListener.OnTapDelegateList.Clear();
		eListener.OnTapDelegateList += new VoidDelegate(onTap);
		
		slgPeople.slgDrager.dragLock = true;
		
		slgWalker.setTarget(500f, 2);
	}
	
	private void Update()
	{
		#region coins
		coinTimer -= Time.deltaTime;
		
		if (coinTimer < 0f)
		{
			if (curMovement == 1)
			{
				generateCoin();
			}
			
			// The next coin check comes 0.1 to 0.5 s later, and coins spawn only while running.
			coinTimer = Random.Range(.2f, 1f) * coinDelay;
		}
		#endregion
		
		switch (curMovement)
		{
			case 0:
			{
				moveTimer -= Time.deltaTime;
				
				if (moveTimer < 0f)
				{
					slgWalker.setTarget(500f, 2);
					
					curMovement = 1;
				}
				
				break;	
			}
		}
	}
	
	public void onTap(GameObject go)
	{
		// Taps are ignored once the thief is arrested.
		if (curMovement != 2)
		{
			slgWalker.stop();
			generateCoin();
			
			moveTimer = 0.90f;
			curMovement = 0;
			
			slgPeople.villager.sAnim.state.SetAnimation(0, "action_hitten", false);
			slgPeople.villager.sAnim.state.AddAnimation(0, "idle_village", true, 0f);
		}
	}
	
	private void generateCoin()
	{
		ThiefCoin coin = (Instantiate(
			coinPrefab, 
			slgPeople.villager.transform.position +
			new Vector3(0f, .5f, -.1f),
			Quaternion.identity) as Transform).GetComponent<ThiefCoin>();

		coin.ground = slgPeopleManager.ground;
		// Launch velocity has x in -1.5 to 0.8 and y in 1 to 4, so coins fly upward and mostly
		// drift left.
		coin.initialSpeed = new Vector3(Random.Range(-1.5f, .8f), Random.Range(1f, 4f));
	}
	
	public bool isStopping()
	{
		return curMovement == 0;
	}
	
	public void underArrest()
	{
		// Update has no case for state 2, so the run never resumes and no more coins appear.
		curMovement = 2;
		
		StartCoroutine(underArrestAnim());
	}
	
	private IEnumerator underArrestAnim()
	{
		// Walks to 0.6 units right of the issuer, later to 0.6 units left, then off to x = -100.
		slgWalker.setTarget(eventIssuer.transform.position.x + 0.6f, 2);
		
		faceToTarget(eventIssuer.transform.position);
									
		slgPeople.villager.sAnim.state.SetAnimation(0, "action_hitten", false);
		slgPeople.villager.sAnim.state.AddAnimation(0, "action_hitten", true, 0f);
		slgPeople.villager.sAnim.state.AddAnimation(0, "action_hitten", true, 0f);
		
		yield return new WaitForSeconds(2.55f);
		
		slgWalker.setTarget(eventIssuer.transform.position.x - 0.6f, 1);
		
		yield return new WaitForSeconds(0.8f);
		
		slgWalker.setTarget(-100f, 1);
	}
	
	public override void ending()
	{
		GetComponent<UIEventListener>().OnTapDelegateList -= new VoidDelegate(onTap);
		aiCtrl.addAI("AIfadeout", -1f, new object[]{});
		
		base.ending();
	}
}
