/*
 * Root of a villager's game logic. initialize parents it to the villager, finds the walker,
 * drager, talker and AI controller on the same object and initializes them, and hooks taps to
 * gossip and a voice clip. Update advances the skeleton animation and a cooldown that allows at
 * most one voice clip per 1.5 seconds.
 */
using UnityEngine;


public class SLGpeople : MonoBehaviour {

	SkeletonAnimation	sAnim;
	float				gossipTimer;

	public PeopleManager	peopleManager			{get; private set;}
	public SLGpeopleManager	slgPeopleManager		{get; private set;}
	public Villager			villager				{get; private set;}
	public SLGwalker		slgWalker				{get; private set;}
	public SLGdrager		slgDrager				{get; private set;}
	public SLGtalker		slgTalker				{get; private set;}
	public AIcontroller		aiCtrl					{get; private set;}

	public bool				gossipLock;
	public string			gossipOverride_happy;
	public string			gossipOverride_angry;
	public string			gossipOverride_sad;
	public string			gossipOverride_fulfilled;


	public void initialize(Villager parent, TribalManager tribalManager){
		peopleManager = tribalManager.peopleManager;
		slgPeopleManager = tribalManager.GetComponent<SLGpeopleManager>();
		transform.parent = parent.transform;
		// function scripts
		villager = parent;
		villager.slgPeople = this;
		slgWalker = GetComponent<SLGwalker>();
		slgDrager = GetComponent<SLGdrager>();
		slgTalker = GetComponent<SLGtalker>();
		aiCtrl = GetComponent<AIcontroller>();
		// The talker goes before the drager, because the drager reads slgTalker.head, which the
		// talker's initialize sets.
		slgTalker.initialize(this);
		slgWalker.initialize(this);
		slgDrager.initialize(this);
		aiCtrl.initialize(this);
		sAnim = villager.sAnim;
		UIEventListener listener = GetComponent<UIEventListener>();
		listener.OnTapDelegateList += startGossiping;
		listener.OnTapDelegateList += playGossipingSound;
	}

	void Update(){
		if(gossipTimer>0) gossipTimer -= Time.deltaTime;
		sAnim.Update(Time.deltaTime);
	}

	public void destroy(){
		aiCtrl.destroy();
		Destroy(gameObject);
	}

	public bool isInAir(){
		// A villager on the ground still counts as in the air while a landing animation from the
		// drager plays, which keeps SLGwalker from moving it.
		if(villager.transform.position.y!=peopleManager.ground){
			return true;
		}
		string state = sAnim.state.GetCurrent(0)!=null? sAnim.state.GetCurrent(0).ToString(): "none";
		if(state=="put_player_high" || state=="put_player_low"){
			return true;
		}
		return false;
	}

	public bool isWalking(){
		if(!slgWalker.isReachTarget){
			return true;
		}
		string state = sAnim.state.GetCurrent(0)!=null? sAnim.state.GetCurrent(0).ToString(): "none";
		if(state=="run_village" || state=="walk_village_fast" || state=="walk_village_slow"){
			return true;
		}
		return false;
	}

	public void startGossiping(GameObject go){
		if(!gossipLock){
			slgPeopleManager.startGossiping(this, aiCtrl.getCurrentGossip());
		}
	}

	public void playGossipingSound(GameObject go){
		if(gossipLock || gossipTimer>0f) return;
		string gossipType;
		// Tension and disgust pick the voice: tension 2 with disgust -1 gives type 1, played as
		// talk_<gender>_1. An override replaces the number, and any override longer than one
		// character is played as a clip name of its own.
		if(aiCtrl.tensionLevel>=0){
			if(aiCtrl.disgustLevel<0){
				gossipType = "1";
				if(!string.IsNullOrEmpty(gossipOverride_happy)) gossipType = gossipOverride_happy;
			}else{
				gossipType = "2";
				if(!string.IsNullOrEmpty(gossipOverride_angry)) gossipType = gossipOverride_angry;
			}
		}else{
			if(aiCtrl.disgustLevel>=0){
				gossipType = "3";
				if(!string.IsNullOrEmpty(gossipOverride_sad)) gossipType = gossipOverride_sad;
			}else{
				gossipType = "4";
				if(!string.IsNullOrEmpty(gossipOverride_fulfilled)) gossipType = gossipOverride_fulfilled;
			}
		}
		if(gossipType.Length==1){
			SFXspeaker.play(gameObject, "talk_"+villager.data.gender.ToString()+"_"+gossipType, 1f);
		}else{
			SFXspeaker.play(gameObject, gossipType, 1f);
		}
		gossipTimer = 1.5f;
	}
}
