/*
 * Holds a tutorial resident in place, locked from dragging and gossip, waving and showing a speech
 * bubble. A tap or a press end turns on the tutor's mission acceptance, and ending releases the
 * locks and clears the bubble.
 */
using UnityEngine;


using System.Net.Sockets;

public class AItutorialNPC : AIbase
{
	public override void begin(float duration, params object[] param)
	{
		base.begin(duration, param);
		
		slgPeople.slgDrager.dragLock = true;
		slgPeople.gossipLock = true;
		
		TutorialTutor tutor = param[0] as TutorialTutor;
		
		UIEventListener eListener = GetComponent<UIEventListener>();
		eListener.OnTapDelegateList += new VoidDelegate(tutor.acceptTutorialMission.turnOn);
		eListener.OnPressEndDelegateList += new VoidDelegate(tutor.acceptTutorialMission.turnOn);
		
		//AI
		StartCoroutine(AIidle.idleAnim(slgPeople, new string[]{"action_hello"}, -1f));
		
		//dialog box
		slgPeople.slgTalker.say("EventIssuerEx", -1f);
	}
	
	public override void ending()
	{
		slgPeople.slgDrager.dragLock = false;
		slgPeople.gossipLock = false;
		
		slgPeople.slgTalker.clear();
		
		base.ending();
	}
}
