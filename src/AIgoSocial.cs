/*
 * Starts a conversation by picking a resting villager, telling it to wait, walking beside it, and
 * on arrival switching both to AIsocial for the same rolled time. If no partner is found, or the
 * partner stopped waiting, this AI ends without a conversation.
 */
using UnityEngine;
using System.Collections.Generic;

public class AIgoSocial : AIbase {
	private const float peopleWidth = 0.6f;
	
	private Villager villager;
	private SLGwalker slgWalker;
	private Villager targetVillager;
	private AIcontroller targetPeopleAI;
	private float targetX;

	public AIgoSocial() {}

	public override void begin(float duration, params object[] param) {
		base.begin(duration, param);
		this.villager = slgPeople.villager;
		this.slgWalker = slgPeople.slgWalker;
		// With no candidate the AI ends at once, before any walk target is set.
		if(!getTargetPeople()) {
			ending();
			return;
		}
		informTargetPeopleWait();
		this.slgWalker.setTarget(this.targetX);
	}

	public override string getGossipGroupName() {
		return "AIsocial";
	}

	void Update () {
		if(this.aiCtrl == null)
			return;
		if(slgPeople.isInAir()) {
			return;
		}
		
		if(this.slgWalker.isReachTarget) {
			informTargetPeopleStartSocial();
			ending();
		}
	}
	
	private bool getTargetPeople() {
		List <Villager> list = new List<Villager>();
		
		foreach(Villager p in slgPeopleManager.peopleInTribe) {
			if(p == this.villager) {
				continue;
			}
			SLGpeople sp = p.slgPeople;
			
			string ai = sp.aiCtrl.getCurrentAIname();
			// Candidates must be idle, staying at home or totem, or socialising, and standing at
			// their own target.
			if(ai == "AIidle" || ai == "AIstayAtHome" || ai == "AIstayAtTotem" || ai == "AIstayAtTotem" || ai == "AIsocial") {
				if(sp.slgWalker.isReachTarget) {
					list.Add(p);
				}
			}
		}			
		if(list.Count < 1)
			return false;
		
		this.targetVillager = list[Random.Range(0, list.Count)];
		this.targetPeopleAI = targetVillager.slgPeople.aiCtrl;
		targetX = slgPeopleManager.getNearestAvailablePosition(targetVillager.transform.position.x, this.villager.transform.position.x);
		
		return true;
	}

	private void informTargetPeopleWait() {
		// The partner holds for up to 20 s; if its AI has changed by arrival, the invitation
		// counts as refused.
		targetPeopleAI.setAI("AIwaitSocial", 20f);
	}

	private void informTargetPeopleStartSocial() {
		if(targetPeopleAI.getCurrentAIname() != "AIwaitSocial") {	// AIwaitSocial이 아니면 거절당한것임.
			aiCtrl.addAI("AIhesitate", 0.1f);
			return;
		}
		float spent = AIcontroller.normalRoll(aiCtrl.neuroticism, 8f, 1.5f, 1f);	//normal distribution 평균 8초, 표준편차 1.5초
		aiCtrl.addAI("AIsocial", spent);
		// Both sides get the same duration, and the partner's AIsocial is told who it talks to.
		targetPeopleAI.setAI("AIsocial", spent);
		(targetPeopleAI.getCurrentAI() as AIsocial).setTargetPeople(slgPeople);
	}
}
