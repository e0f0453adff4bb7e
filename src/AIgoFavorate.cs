/*
 * Sends a villager to a chosen place (home, totem or a zoo) and queues the matching stay AI to run
 * after arrival. begin picks the target type, setTarget chooses the spot and queues the next AI,
 * and Update ends this AI once the walker reaches the target. setTarget stores the chosen house,
 * totem or zoo in param[1], which getGossipGroupName reads.
 */
using UnityEngine;

public class AIgoFavorate : AIbase {
	private ZooManager zooManager;
	private Villager villager;
	private SLGwalker slgWalker;
	private SLGtalker slgTalker;
	int targetType;	// 각 값들의 의미는 AIcontroller.favorite를 참조할 것.
	float targetX;
	
	

	public AIgoFavorate() {}

	public override void begin(float duration, params object[] param) {
		// True picks 0, 1 or 2 at random; otherwise the controller's favourite is used, fetched
		// here because base.begin has not yet run.
		if((bool)param[0]) {
			this.targetType = Random.Range(0, 3);
		} else {
			this.aiCtrl = GetComponent<AIcontroller>();
			this.targetType = this.aiCtrl.favorite;
		}
		
		base.begin(duration, param);
		this.zooManager = GameObject.Find("Managers").GetComponent<ZooManager>();
		this.villager = slgPeople.villager;
		this.slgWalker = slgPeople.slgWalker;
		this.slgTalker = slgPeople.slgTalker;
		this.setTarget();
	}

	/// <summary>
	/// Lowers disgust by how much the villager likes its favourite target type, and tension by a
	/// tenth of neuroticism.
	/// </summary>
	protected override void applyMood() {
		float favorate = aiCtrl.likeableLevel((AIcontroller.EmotionTargetType)aiCtrl.favorite);
		aiCtrl.disgustLevel -= favorate;
		aiCtrl.tensionLevel -= 1f * aiCtrl.neuroticism * 0.1f;
		aiCtrl.updateMoods();
	}

	public override string getGossipGroupName() {
		if(this.targetType == 0) {
			return "AIstayAtHome";
		} else if(this.targetType == 1) {
			return "AIstayAtTotem";
		} else {
			// A null param[1] here means no zoo existed when the target was chosen.
			if(param[1] == null ||(param[1] as Zoo).dino == null) {
				return "AIstayAtZoo(woDino)";
			} else {
				return "AIstayAtZoo(wDino)";
			}
		}
	}
	
	private void Update () {
		if(aiCtrl == null)
			return;
		if(slgPeople.isInAir()) {
			return;
		}
		if(slgWalker.isReachTarget) {
			ending();
		}
	}
	
	private void setTarget() {
		float spent = AIcontroller.normalRoll(aiCtrl.neuroticism, 8f, 1.5f, 1f);	//normal distribution 평균 8초, 표준편차 1.5초

		float targetBaseX;
		float eps;	// 허용 오차

		bool orgParameter = (bool)param[0];
		// param is rebuilt with two slots, keeping the original flag and holding the chosen target
		// in param[1].
		param = new object[2];
		param[0] = orgParameter;

		switch(targetType) {
		case 0:	// 마을 집
			House house = houseManager.getHouseByPeople(slgPeople.villager.data.id);
			if(house != null) {
				targetBaseX = house.getDoorPosition().x;
				eps = 1.4f;
				param[1] = house;
				aiCtrl.addAI("AIstayAtHome", spent, this.param[1]);
			} else {	// 집이 없으면 밖에 나가버린다. 떠남.
				// Without a house the target is 15 units left of the tribe boundary with no
				// jitter, and AIfadeout is queued instead of a stay.
				targetBaseX = slgTribalManager.GetComponent<TribalManager>().tribalBoundary.xMin - 15f;
				eps = 0f;
				aiCtrl.addAI("AIfadeout");
			}
			slgTalker.say("emote:HomeBubble", 1.5f);
			break;
		case 1:	// 토템
			Totem totem = GameObject.Find("Totem(Clone)").GetComponent<Totem>();
			targetBaseX = 0f;	// tribal manager에 의해 clamp된다.
			eps = 1.6f;
			param[1] = totem;
			slgTalker.say("emote:TotemBubble", 1.5f);
			aiCtrl.addAI("AIstayAtTotem", spent, this.param[1]);
			break;
		default:	// 동물원
			if(zooManager.zoos.Count == 0) {	// 동물원이 없으면 그냥 undefined
				param[1] = null;
				targetBaseX = ZooManager.getPositionX(1f);
			} else {
				Zoo zoo = zooManager.zoos[Random.Range(0, zooManager.zoos.Count)];
				param[1] = zoo;
				targetBaseX = ZooManager.getPositionX(zoo.positionID);
			}
			eps = 4.7f;
			slgTalker.say("emote:DinoZooBubble", 1.5f);
			aiCtrl.addAI("AIstayAtZoo", spent, this.param[1]);
			break;
		}

		// Sum of three uniform rolls lies in [-3, 3] and clusters near 0; delta 1.5, eps 1.4,
		// extraversion 5 gives an offset of 1.5*1.4*5/10 = 1.05.
		float delta = Random.Range(-1f, 1f) + Random.Range(-1f, 1f) + Random.Range(-1f, 1f);
		targetX = slgPeopleManager.getNearestAvailablePosition(targetBaseX + delta * eps * this.aiCtrl.extraversion/ 10f,
		                                                       this.villager.transform.position.x);
		slgWalker.setTarget(targetX);
		
	}
}
