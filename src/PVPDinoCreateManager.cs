/*
 * Builds the PvP dinosaur and feeds it frames. creatDino is a coroutine: it waits for the dinosaur
 * asset to load, initialises it, then attaches and wires the PVPDino, attack, animation and HP
 * components. It places the UI anchors and the element icon, and only then passes the PVPDino to
 * the callback. Frames then reach pvpDino from Update on its own counter when useUpdate is set, or
 * from an external onGamePlayUpDate call when it is not. The HP getters also read pvpDino, so they
 * need creatDino to have finished.
 */
using UnityEngine;
using System.Collections;
public class PVPDinoCreateManager : MonoBehaviour
{
	public delegate void SetPVPDino(PVPDino pvpDino);
	public DatabaseManager dbManager;
	public PVPDino pvpDino;
	public PVPHouseCreateManger pvpHouseCreatManager;
	public PVPSoldierCreateManager pvpSldierCreatManager;
	public DinoDynamicInfoObject dinoInfo;
	public bool useUpdate = false;
	/// <summary>
	/// Frame counter shared by both update paths; onGamePlayUpDate copies the external frame into
	/// it, so switching to Update continues from that frame.
	/// </summary>
	int fameInt = 0;
	public bool counteractShow = true;
	void Update()
	{
		if (useUpdate)
		{
			pvpDino.onGamePlayUpDate(fameInt);
			fameInt++;
		}
	}

	public IEnumerator creatDino(TribalInfoObject tribe, DinoDynamicInfoObject info, Vector2 startPoint, GuildSummaryInfoObject guildSummary, SetPVPDino setPVPDino)
	{
		dbManager = DatabaseManager.getRuntime();
		dinoInfo = info;
		GameObject dinoObj = null;

		Vector3 dinoPoint = new Vector3(startPoint.x, 0.02075195F, 0);
		// The skin number is padded to five digits for the asset name, so 42 becomes "00042".
		// Yielding on the inner coroutine means dinoObj is set before the next line runs.
		yield return StartCoroutine(AssetBundleResources.createDinoObject(dinoInfo.curSkin.ToString("00000"), dinoPoint, Quaternion.identity, (GameObject obj) =>
		{
			dinoObj = obj;
		}));
		Dino dino = dinoObj.GetComponent<Dino>();

		dino.initialize(tribe, dinoInfo, guildSummary);

		pvpDino = dino.gameObject.AddComponent<PVPDino>();
		pvpDino.pvpHouseCreateManger = pvpHouseCreatManager;
		pvpDino.atkSpeed = dino.atkSpeed;
		// Attack is divided by attack speed, so atk 30 at atkSpeed 1.5 gives 20.
		pvpDino.setATK(dino.atk / dino.atkSpeed);
		pvpDino.setStartElement(info.element);
		pvpDino.attackerMark = new AttackerMark(ActorType.Dino, pvpDino);
		int abilityID = dbManager.dinoSettings[dinoInfo.staticDataID].abilityID;


		dino.gameObject.AddComponent<AnimationC_Dino>();
		SpecialAttackController_Dino specialAttackController = dino.gameObject.AddComponent<SpecialAttackController_Dino>();
		pvpDino.specialAttackController = specialAttackController;
		specialAttackController.setPVPActor(pvpDino.attackerMark);
		specialAttackController.pvpHouseCreatManager = pvpHouseCreatManager;
		specialAttackController.pvpSoldierCreateManager = pvpSldierCreatManager;
		// The ability id from the dinosaur's settings is cast straight to DinoSpecialAttackType,
		// so ability ids and enum values must line up.
		specialAttackController.setSpecialType((DinoSpecialAttackType)abilityID);

		Transform floatxt = dino.transform.Find("FloatTxt");
		CreatHitFloatTextController floatText = floatxt.GetComponent<CreatHitFloatTextController>();
		HealthBar hpBar = pvpDino.transform.Find("HPBar").GetComponent<HealthBar>();
		HPController hpController = dino.GetComponent<HPController>();
		pvpDino.hpController = hpController;
		hpController.targetActor = pvpDino;
		hpController.healthBar = hpBar;
		hpController.setMaxHP(dino.maxHP);
		hpController.floatTextController = floatText;

		// Three empty child objects are placed relative to the HP bar as anchors for battle item
		// effects, item hits and charm points. Because they are parented to pvpDino, they move
		// with it.
		GameObject battleIteamPoint = new GameObject();
		battleIteamPoint.transform.position = hpBar.transform.position + new Vector3(0.425F, 0.5F, 0);
		battleIteamPoint.transform.parent = pvpDino.transform;
		battleIteamPoint.transform.name = "BattleIteamPoint";
		battleIteamPoint.AddComponent<BattleIteamEffectShowController>();

		GameObject battleItemHitPoint = new GameObject();
		battleItemHitPoint.transform.position = hpBar.transform.position + new Vector3(0.425F, -0.5F, -0.01F);
		battleItemHitPoint.transform.parent = pvpDino.transform;
		battleItemHitPoint.transform.name = "BattleItemHitPoint";
		pvpDino.battleItemShowPosition = battleItemHitPoint.transform;

		GameObject dinoCharmPointCreater = new GameObject();
		dinoCharmPointCreater.transform.position = hpBar.transform.position + new Vector3(0.425F, 0.8F, 1F);
		dinoCharmPointCreater.transform.name = "DinoCharmPointCreater";
		dinoCharmPointCreater.transform.parent = pvpDino.transform;

		GameObject hitFloatTextController = pvpDino.transform.FindChild("FloatTxt").gameObject;


		setAbility(abilityID, pvpDino.dps);

		dino.GetComponent<PVPDinoLayerSet>().setDinoLayer();
		pvpDino.state = PVPDino.AttackerState.idle;
		pvpDino.init(ActorType.Dino);
		pvpDino.counteractShowTraget = hitFloatTextController;

		if (counteractShow == true)
			pvpDino.counteractShow = hitFloatTextController.GetComponent<CreatHitFloatTextController>();

		// Entry 50 of the ability table is read whatever this dinosaur's ability is. A buff entry
		// becomes the attack damage buff; otherwise that buff's orders are copied into a new list.
		AbilityInfoObject abilityInfo = dbManager.abilitySettings[50];
		if (abilityInfo.isBuff == true)
		{
			pvpDino.attackDamageBuff = new BtBuff(abilityInfo.buffId, 1);
		}
		else
			pvpDino.attackOrderList = new System.Collections.Generic.List<BuffStaticInfoObject.Order>(dbManager.buffDataTable[abilityInfo.buffId].orders);

		//修正UI位置

		Transform centerPoint = pvpDino.transform.Find("CenterPoint");
		Transform statusEffectPoint = pvpDino.transform.Find("StatusEffectPoint");

		Vector3 centerPointPosition = centerPoint.localPosition;

		// The HP bar position is clamped: x is forced to -60 when the centre point lies left of
		// -60, and y is capped at 81. For example, centre x -75 and bar y 95 give a bar at (-60,
		// 81).
		float hpBarX = centerPointPosition.x < -60F ? -60F : hpBar.transform.localPosition.x;
		float hpBarY = hpBar.transform.localPosition.y > 81F ? 81F : hpBar.transform.localPosition.y;

		hpBar.transform.localPosition = new Vector3(hpBarX, hpBarY, hpBar.transform.localPosition.z - 1.01F);

		hpBar.threshold2 = 0.5F;
		hpBar.threshold1 = 0.25F;

		Vector3 hpBarLocalPosition = hpBar.transform.localPosition;
		floatxt.localPosition = new Vector3(hpBarLocalPosition.x + 12, hpBarLocalPosition.y + 10, 0);

		// Ability ids 122 to 124 keep the status effect point where the prefab placed it; all
		// others move it above the clamped bar.
		if (dino.abilityID < 122 || dino.abilityID > 124)
		{
			statusEffectPoint.localPosition = new Vector3(hpBarLocalPosition.x + 12, hpBarLocalPosition.y + 20, 0);
		}

		Transform elementHPIcon = Resources.Load<Transform>("PVP/ElementHPIocn");

		Transform hpIcon = Instantiate(elementHPIcon, hpBar.transform.position, Quaternion.identity) as Transform;
		hpIcon.parent = hpBar.transform;

		HPElementIcon elementIcon = hpIcon.GetComponent<HPElementIcon>();
		elementIcon.init(info.element);
		pvpDino.hpElementIcon = elementIcon;

		setPVPDino(pvpDino);
	}

	public void onGamePlayUpDate(int frame)
	{
		if (useUpdate == false)
		{
			pvpDino.onGamePlayUpDate(frame);
			fameInt = frame;
		}
	}

	public float getDinoHp()
	{
		return pvpDino.GetComponent<HPController>().HP;
	}

	public int getDinoMaxHp()
	{
		return (int)pvpDino.GetComponent<HPController>().MaxHP;
	}


	void setAbility(int abilityID, float atk)
	{
		AbilityInfoObject abilityInfo = dbManager.abilitySettings[abilityID];
		pvpDino.specialAttack = (DinoSpecialAttackType)abilityID;
		pvpDino.angerPointMax = abilityInfo.cost;

	}
}
