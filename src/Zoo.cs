/*
 * Drives one dino house in the village: it spawns the resident dino, picks the normal or aqua
 * model from the dino's zoo type, and runs a three-state explore machine (Idle, Processing,
 * Collecting) that Update ticks each frame. initialize has to finish before anything else, because
 * it creates the dino, builds the state machine and then calls initState to choose the starting
 * state from the dino's discoverId and the explore end time. Explore timing shares buffedEffect,
 * discoverySetting and exploreEndTime, which initState, startExplore and onProducing fill before
 * the Processing state reads them. Moving a dino in or out updates tribe data and starts a
 * database coroutine without waiting for it.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class Zoo : UIIcon {
	public enum Type{
		normal,
		aqua,
	};
	
	private const float offset 		= 3;
	
	private DatabaseManager dbManager;
	private TribalManager tribalManager;
	private WindowManager windowManager;
	
	public TextMesh zone;
	public TextMeshEx dinoName;
	public TextMeshEx dinoNickName;
	public UIIcon 	timeHint;
	public TextMesh timeLabel;
	public UIIcon 	speedupHint;
	public TextMesh speedupText;
	public UIIcon	treasure;
	public UILabel dinoLv;
	public UIButton speedUpBtn;
	
	/// <summary>
	/// One sprite per discovery level; onCollecting picks treasures[level - 1], so levels 1 to 4
	/// map to indices 0 to 3.
	/// </summary>
	public Sprite[] treasures = new Sprite[4];
	
	private ExploreDisplay curExploreDisplay;
	
	public Dino dino;
	public SpriteRenderer[] feeds;
	public UIIcon staminaPanel;
	public HealthBar staminaBar;
	
	public DinoZooInfoObject data {
		get;
		private set;
	}
	
	public int id {
		get { return data.id; }
		set { data.id = value; }
	}
	public int positionID {
		get { return data.positionID; }
		set { data.positionID = value; }
	}
	public long profitStartTime {
		get { return data.profitStartTime; }
		set { data.profitStartTime = value; }
	}

	public bool isBuilding {
		get { return data.isBuilding; }
		set { data.isBuilding = value; }
	}
	
	/// <summary>
	/// Ribbon hint for a freshly built house; it stays disabled until Update sees newConstructed,
	/// and the first tap fires the cached "go" trigger.
	/// </summary>
	private Renderer newConstructedHint;
	private Animator newConstructedAnim;
	private int ribbonGoHash;
	public bool newConstructed {get;set;}
	
	private FSMSystem exploreFSM;
	
	public Discovery discovery;
	/// <summary>
	/// Millisecond timestamp on the DatabaseManager.now clock at which the current trip ends;
	/// updateTimeBar and checkIfProducingEnding compare against it.
	/// </summary>
	private long exploreEndTime;
	private DiscoveryStaticInfoObject discoverySetting;
	
	public Type type;
	public Transform normalZoo;
	public Transform aquaZoo;
		
	/// <summary>
	/// Summed explore buff values keyed by buff id string; getBuffedEffect looks entries up by a
	/// DiscoverBuffSet name, and applyExploreBuffedEffect rebuilds the table from scratch.
	/// </summary>
	private Dictionary<string, float> buffedEffect = new Dictionary<string, float>();
	
	/// <summary>
	/// The order matters: the dino must exist before the zoo type is chosen, and the state machine
	/// must be built before initState switches into a state. Processing gets onProducing in two
	/// action slots, updateTimeBar in the third, and checkIfProducingEnding as its transition, so
	/// it moves to Collecting by itself once time runs out.
	/// </summary>
	public IEnumerator initialize(TribalManager tribalManager, DinoZooInfoObject zio){
		dbManager = DatabaseManager.getRuntime();
		windowManager = WindowManager.getRuntime();
		this.tribalManager = tribalManager;
		this.data = zio;
		newConstructed = false;
		newConstructedHint = transform.Find("NewBuildingHint/NewBuildingHint").GetComponent<Renderer>();
		newConstructedAnim = transform.Find("NewBuildingHint").GetComponent<Animator>();
		ribbonGoHash = Animator.StringToHash("go");
		newConstructedHint.enabled = false;
		
		// dino
		yield return StartCoroutine(instantiateDino(data.dinoInZoo));
		// A dinoZooType of 4 selects the aqua model; an empty house stays normal.
		switchZooType(dino != null && dino.dinoZooType == 4 ? Type.aqua : Type.normal);
		
		// house bumber
		GetComponent<HouseBumper>().initialize(transform);
		
		// exploreFSM
		exploreFSM = new FSMSystem();
		exploreFSM.addState(new UIDisplayState(FSMStateID.Idle,
												new Action(onIdle),
												null, 
												null));
		UIDisplayState processingState = new UIDisplayState(FSMStateID.Processing,
															new Action(onProducing),
															new Action(onProducing),
															new Action(updateTimeBar));
		processingState.setTransition(new Action(checkIfProducingEnding));
		exploreFSM.addState(processingState);
		exploreFSM.addState(new UIDisplayState(FSMStateID.Collecting,
												new Action(onCollecting),
												null,
												null));
		
		staminaBar.initialize(1.0f);
		hideDinoPlate();
		
		UIEventListener uie = GetComponent<UIEventListener>();
		uie.OnTapDelegateList += openZooDlg;
		uie.OnDeepPressDelegateList += onDeepPress;
		uie = speedUpBtn.GetComponent<UIEventListener>();
		uie.OnTapDelegateList += onSpeedUpBtnPressed;
		uie.OnPressEndDelegateList += onSpeedUpBtnPressed;
		initState();
	}
	
	/// <summary>
	/// The null checks keep the machine still until initialize has built it and initState has
	/// entered a state.
	/// </summary>
	void Update(){
		updateDinoPlate();
		if (newConstructed && !newConstructedHint.enabled)
			newConstructedHint.enabled = true;
		if (exploreFSM != null && exploreFSM.currentState != null)
			exploreFSM.update();
	}
	

//===========================DinoPlate function=============================
	private void showDinoPlate(){
		// Only the feed icon matching the zoo type is lit: type 1 shows feeds[0], type 4 shows
		// feeds[3], and other values show none.
		for (int i = 0; i < 4; i++){
			feeds[i].enabled = i + 1 == dino.dinoZooType;	
		}
		staminaBar.setHPimmed(dino.stamina / dino.maxStamina);
		staminaPanel.show();
		staminaBar.show();
	}
	
	/// <summary>
	/// The plate shows only while the dino is below the database's max stamina and not exploring
	/// (discoverId below zero). The first frame that qualifies calls showDinoPlate, later frames
	/// just update the bar, and the plate hides again once any condition fails.
	/// </summary>
	private void updateDinoPlate(){
		if (dino != null && dino.stamina < dbManager.dinoMaxStamina 
			&& dino.discoverId < 0){
			if (staminaPanel.isHiding()){
				showDinoPlate();
			}
			else{
				staminaBar.setHP(dino.stamina / dino.maxStamina);
			}
		}
		else if (!staminaPanel.isHiding()){
			hideDinoPlate();
		}
	}
	
	private void hideDinoPlate(){
		for (int i = 0; i < 4; i++){
			feeds[i].enabled = false;	
		}
		staminaPanel.hide();
		staminaBar.hide();
	}
	

//=======================================================================
//=============================State Machine Related=======================
//=======================================================================
	public void initState(){
		if (dino == null){
			exploreFSM.switchState(FSMStateID.Idle);
			return;
		}
		
		applyExploreBuffedEffect();
		if (dino.discoverId > 0){
			discovery = dbManager.tribeInfo.discovery.Find(delegate(Discovery discoveryInfo) {
				return dino.discoverId == discoveryInfo.id;
			});
			discoverySetting = dbManager.discoverStaticInfoObject[discovery.id][discovery.level];
			exploreEndTime   = getExploreEndTime();
			if (exploreEndTime < DatabaseManager.now){
				exploreFSM.switchState(FSMStateID.Collecting);
			}
			else{
				exploreFSM.switchState(FSMStateID.Processing);
			}
		}
		else{
			exploreFSM.switchState(FSMStateID.Idle);
		}
	}
	

	public void updateTimeBar(){
		// The millisecond gap is turned into ticks, and days fold into hours, so 1 day 2 h 5 min 3
		// s shows as 26:05:03; the soul gem cost comes from the same span.
		TimeSpan remain = new TimeSpan((exploreEndTime - DatabaseManager.now) * TimeSpan.TicksPerMillisecond);
		timeLabel.text = (remain.Hours + remain.Days * 24).ToString("0") + ":" 
						+ remain.Minutes.ToString("00") + ":" 
						+ remain.Seconds.ToString("00");
		speedupText.text = string.Format("{0}",DatabaseManager.speedUpSoulGemRate(remain));
		speedupText.color = dbManager.getCurrencyColor(DatabaseManager.ItemType.soulGem, Color.white);
	}

	public void checkIfProducingEnding(){
		// Strictly earlier than now, so the switch happens on the first check after the end time
		// has passed.
		if (exploreEndTime < DatabaseManager.now){
			exploreFSM.switchState(FSMStateID.Collecting);
		}
	}

	public void destroy(){
		if (dino != null){
			Destroy(dino.gameObject);
		}
		Destroy(gameObject);
	}
	
	/// <summary>
	/// Returns the time left until profitStartTime in ticks, not milliseconds, and turns negative
	/// once that moment has passed; a start time 5000 ms ahead gives 5000 × 10000 = 50,000,000
	/// ticks.
	/// </summary>
	public static long getConstructionTime(DinoZooInfoObject dynamicData, DatabaseManager dbManager){
		long startTime = dynamicData.profitStartTime;
		TimeSpan remain = new TimeSpan((startTime - DatabaseManager.now) * TimeSpan.TicksPerMillisecond);
		return remain.Ticks;
	}

	
	/// <summary>
	/// The first tap on a newly built house only plays the ribbon animation and clears the flag;
	/// later taps open the house dialog.
	/// </summary>
	public void openZooDlg(GameObject go){
		if (newConstructed){
			newConstructed = false;
			newConstructedAnim.SetTrigger(ribbonGoHash);
		}
		else{
			windowManager.open("houseDialogs", this);
		}
	}
	
	/// <summary>
	/// Plays the victory clip once and then queues the looping idle clip on the same track;
	/// mutation dinos use the village variants of both.
	/// </summary>
	public void onDeepPress(GameObject go, float pressure){
		if (dino == null){
			return;
		}
		if (dino.dinoZooType == (int)Constant.Dinos.DINO_TYPE.MUTATION){
			dino.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "victory_village", false);
			dino.GetComponent<SkeletonAnimation>().state.AddAnimation(0, "idle_village", true, -0.1f);
		}
		else{
			dino.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "victory", false);
			dino.GetComponent<SkeletonAnimation>().state.AddAnimation(0, "idle", true, -0.1f);
		}
	}
	
	/// <summary>
	/// Restarts healing from now, spawns the dino, picks the model for its zoo type, then starts
	/// the database save without waiting for it.
	/// </summary>
	public IEnumerator moveInDino(int dinoID){
		DinoDynamicInfoObject dinoData = tribalManager.tribe.dinos.Find(x=>x.id == dinoID);
		dinoData.startHealingTime = DatabaseManager.now; 
		yield return StartCoroutine(createDino(dinoID));
		
		// Asign zooType.
		switchZooType(dino.dinoZooType == 4 ? Type.aqua : Type.normal);
		
		StartCoroutine(DBCdinoSetDinoZooExt.dinoSetDinoZoo(dbManager, this.id, dinoID));
		yield break;
	}
	
	public IEnumerator createDino(int dinoID){
		yield return StartCoroutine(instantiateDino(dinoID));
		this.dino.dinoZooID = this.id;
		data.dinoInZoo = dinoID;
		yield break;
	}
	
	private IEnumerator instantiateDino(int dinoID){
		DinoDynamicInfoObject dinoData = tribalManager.tribe.dinos.Find(x=>x.id == dinoID);
		// Does nothing if the id is not in the tribe or a dino already lives here.
		if (dinoData != null && dino == null){
			GameObject dinoObj = null;
			// The skin number is padded to five digits, so skin 42 loads "00042".
			yield return StartCoroutine(AssetBundleResources.createDinoObject(
				dinoData.curSkin.ToString("00000"),
				new Vector3 (20, -120f, -9.5f),
				Quaternion.identity,
				delegate(GameObject obj) {
				dinoObj = obj;	
			}));
			dino = dinoObj.GetComponent<Dino>();
			dino.initialize(tribalManager.tribe, dinoData, tribalManager.guildsummaryInfo);
			dino.gameObject.AddComponent<SLGDino>().initialize();
			Vector3 center = DinoUIDisplay.getDinoCenter(dino);
			// Shifting left by the dino's center x lines that center up with the house position.
			dino.transform.position = transform.position - new Vector3(center.x, 0, 0);
			if (dino.discoverId > 0){
				hideDino();
			}
		}
		yield break;
	}
	
	/// <summary>
	/// Needs a resident dino: it clears the dino's house link in tribe data, saves -1 for this
	/// house, then destroys the dino.
	/// </summary>
	public void moveOutDino(){
		DinoDynamicInfoObject dinoData = dbManager.tribeInfo.dinos.Find(x=>x.id == dino.id);
		dinoData.dinoZooID = -1;
		StartCoroutine(DBCdinoSetDinoZooExt.dinoSetDinoZoo(dbManager, this.id, -1));
		removeDino();
	}
	
	void onSpeedUpBtnPressed(GameObject go){
		windowManager.open("houseDialogs", this, "SpeedUp");
	}
	
	public void removeDino(){
		data.dinoInZoo = -1;
		Destroy(dino.gameObject);
		dino = null;
	}

	public void hideDino(){
		if (dino == null){
			return;
		}
		else{
			dino.gameObject.SetActive(false);
		}
	}

	public void showDino(){
		if (dino == null){
			return;
		}
		else{
			dino.gameObject.SetActive(true);
		}
	}
	
	/// <summary>
	/// Entering Idle marks the dino as not exploring, hides treasure and speed-up hint, and shows
	/// the dino again.
	/// </summary>
	public void onIdle(){
		if (dino != null){
			dino.discoverId = -1;
		}
		treasure.hide();
		speedupHint.hide();
		showDino();
	}

	/// <summary>
	/// Reads discoverySetting and startDiscoverTime, so callers set those before switching here.
	/// discovery is looked up again only after it has been cleared, as startExplore does for a new
	/// trip.
	/// </summary>
	public void onProducing(){
		applyExploreBuffedEffect();
		exploreEndTime = getExploreEndTime();
		if (discovery == null){
			discovery = dbManager.tribeInfo.discovery.Find(delegate(Discovery discoveryInfo) {
				return dino.discoverId == discoveryInfo.id;
			});
		}
		zone.text = string.Format("zone {0} (lv {1})", discovery.id, discovery.level);
		dinoName.setText(dbManager.localeString("dinos", dino.staticDataID, "name"));
		dinoNickName.setText('"' + dino.nickname + '"');
		dinoLv.text = "lv " + dino.level;
		treasure.hide();
		speedupHint.show();
		hideDino();
	}

	public void onCollecting(){
		Debug.Log("onCollecting");
		treasure.GetComponent<SpriteRenderer>().sprite = treasures[discovery.level - 1];
		treasure.show();
		showDino();
		speedupHint.hide();
	}

	/// <summary>
	/// Rebuilds the table from the dino's equipped dinos, skipping ids of zero or less and dinos
	/// whose static data has a negative discoverAbilityId. Each one adds baseEffect + soulLevel ×
	/// addEffect to its buff id, summed in decimal and stored as float: base 0.05, add 0.01 and
	/// soul level 3 give 0.08, and two such dinos give 0.16.
	/// </summary>
	public void applyExploreBuffedEffect(){
		buffedEffect.Clear();
		foreach(int eqDinoId in dino.equipDinoIds){
			if (eqDinoId > 0){
				DinoDynamicInfoObject eqDinoInfo = dbManager.tribeInfo.dinos.Find(delegate(DinoDynamicInfoObject x) {
					return x.id == eqDinoId;
				});
				int dataId 	   = eqDinoInfo.staticDataID;
				int soulLevel  = eqDinoInfo.soulLevel;
				int discoverAbilityId = dbManager.dinoSettings[dataId].discoverAbilityId;
				if (discoverAbilityId < 0){
					continue;
				}
				string buffId = dbManager.abilitySettings[discoverAbilityId].discoverBuffId;
				
				float baseEffect = dbManager.staticDiscoverBuff[buffId].baseEffect;
				float addEffect  = dbManager.staticDiscoverBuff[buffId].addEffect;
				decimal newEffect = (decimal)baseEffect + (decimal)(soulLevel * addEffect);
				if (buffedEffect.ContainsKey(buffId)){
					buffedEffect[buffId] = (float)((decimal)buffedEffect[buffId] + newEffect);
				}
				else{
					buffedEffect.Add(buffId, (float)newEffect);
				}
			}
		}
	}

	private long getExploreEndTime(){
		return dino.startDiscoverTime + getExploreDuration();
	}

	/// <summary>
	/// Shortens productTime by the time-down buff and the guild exploring skill effect: 3,600,000
	/// ms with 0.1 and 0.05 gives 3,600,000 × 0.85 = 3,060,000 ms.
	/// </summary>
	private long getExploreDuration(){
		return Convert.ToInt64(discoverySetting.productTime * (1 - getBuffedEffect(DiscoverBuffSet.TimeDown) 
			- GuildStaticSkillInfoObject.getGuildStaticSkillInfo(GuildSkillList.Exploring, dbManager, dbManager.guildSummary).effect));
	}

	public float getBuffedEffect(DiscoverBuffSet buffId){
		// Stays 0 when no equipped dino grants this buff.
		float effect = 0;
		if (buffedEffect.ContainsKey(buffId.ToString())){
			effect = buffedEffect[buffId.ToString()];
		}
		return effect;
	}
		
	public Dictionary<string, float> getAllBuffedEffect(){
		// Hands out the live table, so later rebuilds show up in it.
		return buffedEffect;
	}

	/// <summary>
	/// The setting, discoverId, cleared discovery and start time must all be in place before
	/// Processing is entered, because onProducing reads them.
	/// </summary>
	public void startExplore(ExploreDisplay display){
		curExploreDisplay = display;
		discoverySetting = curExploreDisplay.discoverySetting;
		dino.discoverId  = curExploreDisplay.discovery.id;
		discovery = null;
		dino.startDiscoverTime = DatabaseManager.now;
		switchToProcessing();
	}
	
	public void setExploreDisplay(ExploreDisplay display)
	{
		curExploreDisplay = display;
	}

	public void switchZooType(Type newType){
		// Returns early when the type is unchanged; otherwise exactly one of the two models is
		// left active.
		if (type == newType){
			return;
		}
		type = newType;
		if (type == Type.normal){
			normalZoo.gameObject.SetActive(true);
			aquaZoo.gameObject.SetActive(false);
		}
		else{
			normalZoo.gameObject.SetActive(false);
			aquaZoo.gameObject.SetActive(true);
		}
	}

	public bool isCollecting(){
		// These read currentState, so initState must have run first.
		return exploreFSM.currentState.ID == FSMStateID.Collecting;
	}

	public bool isProcessing(){
		return exploreFSM.currentState.ID == FSMStateID.Processing;
	}

	public bool isIdling(){
		return exploreFSM.currentState.ID == FSMStateID.Idle;
	}
	
	public void switchToIdle(){
		exploreFSM.switchState(FSMStateID.Idle);
	}
	
	void switchToProcessing(){
		exploreFSM.switchState(FSMStateID.Processing);
	}
}
