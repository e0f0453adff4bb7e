/*
 * Draws one villager slot in two layouts, a compact one (index 0) and a full one (index 1),
 * through parallel arrays indexed by the Type value. The slot is either a person or one of four
 * placeholder views: empty, next unlock, cost unlock or direct unlock. Create builds the prefab,
 * runs initialize, stores the arguments and calls show, which redraws through updateInfo. After
 * that, the setters change the arguments and redraw, and Update watches the person's stamina each
 * frame to animate the bar and the avatar. initialize must run before any redraw, because
 * updateInfo and setCutoff do nothing while dbManager is null.
 */
using UnityEngine;
using UnityEngine.UI;
using Prime31;
using Spine;

public class PeopleInfoDisplay : UIIcon
{
	public enum Type: int{ Simple = 0, Complete = 1 }
	public enum DataType: int{ People = 0, Empty, NextUnlock, CostUnlock, DirectUnlock }
	/// <summary>
	/// Holds the values last passed to setUnlockInfo; updateInfo reads needSoulgem from it to
	/// choose between the soulgem block and the wood/stone blocks.
	/// </summary>
	public class UnlockInfo
	{
		public int unlockLevel;
		public int haveWood;
		public int needWood;
		public int haveStone;
		public int needStone;
        public int needSoulgem;
	}

	private const int SIMPLE = (int)Type.Simple;
	private const int COMPLETE = (int)Type.Complete;
	private const int STAMINA_YELLOW = 0;
	private const int STAMINA_RED = 1;
	private const int STAMINA_GRAY = 2;
	private const int PART_HEAD = 0;
	private const int PART_BODY = 1;
	private const int PART_FOOT = 2;

	public const int STAMINA_DANGER_LINE = 1;

	public Sprite[] staminaSprites;
	public Sprite[] rankSprites;
	public Sprite[] elementSprites;
	public Sprite[] equipmentStarLVSprites;
    public Sprite[] equipmentLV1Sprites;
    public Sprite[] equipmentLV2Sprites;
    public Sprite[] equipmentLV3Sprites;
    public Sprite[] equipmentLV4Sprites;
    public Sprite[] equipmentLV5Sprites;
	/// <summary>
	/// Indexed as [iLv - 1][part], where part is PART_HEAD, PART_BODY or PART_FOOT; it is filled
	/// from the five LV arrays in initialize.
	/// </summary>
	private Sprite[][] equipmentSprites;

	/// <summary>
	/// One entry per layout; setStamina moves the stamina bar to the normal position when stamina
	/// is above zero and to the danger position at zero.
	/// </summary>
	public Vector3[] staminaNormalPositions;
	public Vector3[] staminaDangerPositions;

	/// <summary>
	/// Each of these arrays holds one root per layout; updateInfo shows exactly one root, chosen by
	/// dataType, after hiding every child.
	/// </summary>
	public UIIcon[] versions;
	public UIIcon[] emptys;
	public UIIcon[] nextUnlocks;
	public UIIcon[] costUnlocks;
	public UIIcon[] directUnlocks;

	public UIEventListener[] _panelEventListeners;
	public UIEventListener simplePanelEventListener { get { return _panelEventListeners[ (int)Type.Simple]; } }
	public UIEventListener completePanelEventListener { get { return _panelEventListeners[ (int)Type.Complete]; } }

	public UIEventListener[] _addStaminaBtnEventListeners;
	public UIEventListener simpleAddStaminaBtnEventListener { get { return _addStaminaBtnEventListeners[ (int)Type.Simple]; } }
	public UIEventListener completeAddStaminaBtnEventListener { get { return _addStaminaBtnEventListeners[ (int)Type.Complete]; } }

	public UIIcon[] staminas;
	public SpriteRenderer[] simpleStaminaRenderers;
	public SpriteRenderer[] completeStaminaRenderers;
	/// <summary>
	/// Built in initialize from the two public arrays so the layout index can select a set of
	/// stamina pips.
	/// </summary>
	private SpriteRenderer[][] staminaRenderers;

	public UIIcon[] battleTexts;
	public UIIcon[] produceTexts;

	public TextMeshEx[] hpTexts;
	public TextMeshEx[] atkTexts;
	public TextMeshEx[] laborTexts;
    public TextMeshEx[] luckTexts;

	public SpriteRenderer[] rankRenderers;
	public SpriteRenderer[] elementRenderers;

	public Villager[] peopleAvatars;

	public UIEventListener[] _villagerEventListeners;
	public UIEventListener simpleVillagerEventListener { get { return _villagerEventListeners[ (int)Type.Simple]; } }
	public UIEventListener completeVillagerEventListener { get {	return _villagerEventListeners[ (int)Type.Complete]; } }

	public UIIcon[] normals;
	public UIIcon[] dangers;
	public UIIcon[] healings;
	public TextMeshEx[] deathCountDowns;
	public TextMeshEx[] healingTexts;

	public SpriteRenderer[] professionIconRenderers;
	public UIEventListener[] _professionIconEventListeners;
	public UIEventListener simpleProfessionIconEventListener{ get{ return _professionIconEventListeners[ (int)Type.Simple];} }
	public UIEventListener completeProfessionIconEventListener{ get{ return _professionIconEventListeners[ (int)Type.Complete];} }

	public UIIcon[] simpleEquipmentStars;
	public UIIcon[] completeEquipmentStars;
	private UIIcon[][] equipmentStars;

	public TextMeshEx[] unlockTexts;
	public TextMeshEx[] costUnlockTexts;

	public UIEventListener[] _costTapUnlockEventListeners;
	/// <summary>
	/// The literal indices 0 and 1 match Type.Simple and Type.Complete.
	/// </summary>
	public UIEventListener simpleCostTapUnlockEventListener { get { return _costTapUnlockEventListeners[0]; } }
	public UIEventListener completeCostTapUnlockEventListener { get { return _costTapUnlockEventListeners[1]; } }
	public TextMeshEx[] costTapUnlockTexts;

	public UIIcon[] costHaveResources;
	public TextMeshEx[] costHaveTexts;
	public TextMeshEx[] costHaveWoodTexts;
	public TextMeshEx[] costHaveStoneTexts;

	public UIIcon[] costNeedResources;
	public TextMeshEx[] costNeedTexts;
	public TextMeshEx[] costNeedWoodTexts;
	public TextMeshEx[] costNeedStoneTexts;


    public UIIcon[] costSoulgemResource;
    public TextMeshEx[] costSoulgemTexts;

	public UIEventListener[] _directTapUnlockEventListeners;
	public UIEventListener simpleDirectTapUnlockEventListener { get { return _directTapUnlockEventListeners[0]; } }
	public UIEventListener completeDirectTapUnlockEventListener { get { return _directTapUnlockEventListeners[1]; } }
	public TextMeshEx[] directUnlockTexts;
	public TextMeshEx[] directTexts;
	public TextMeshEx[] directTapUnlockTexts;
    public TextMeshEx[] directSoulgemTexts;


	public UIEventListener _functionBtnEventListener;
	public UIEventListener _equipBtnEventListener;
	public UIEventListener functionBtnEventListener { get { return _functionBtnEventListener; } }
	public UIEventListener equipBtnEventListener { get { return _equipBtnEventListener; } }
	public TextMeshEx functionBtnText;
	public TextMeshEx peopleNameText;
	public TextMeshEx professionNameText;

	public UIIcon equipmentHead;
	public UIIcon equipmentBody;
	public UIIcon equipmentFoot;

	public Color enoughResColor;
	public Color notEnoughResColor;



	private DatabaseManager dbManager;
	private People people;
	private Type showType;
	private DataType dataType;
	/// <summary>
	/// A single instance reused for the lifetime of the display, so the object returned by
	/// getUnlockInfo reflects any later setUnlockInfo call.
	/// </summary>
	private UnlockInfo unlockInfoPack = new UnlockInfo();



	/// <summary>
	/// The order matters: initialize sets dbManager, which setAllArgs needs to initialize the
	/// avatars, and show redraws once the arguments are in place. With a null person the avatars
	/// are left uninitialized.
	/// </summary>
	public static PeopleInfoDisplay Create(People people = null, Type type = Type.Simple, DataType dataType = DataType.People)
	{
		GameObject obj = (GameObject)GameObject.Instantiate(Resources.Load("UI/HouseDialog/PeopleInfoDisplay"));
		PeopleInfoDisplay infoDisplay = obj.GetComponent<PeopleInfoDisplay>();
		infoDisplay.initialize();
		infoDisplay.setAllArgs(people, type, dataType);
		infoDisplay.show();

		return infoDisplay;
	}

	/// <summary>
	/// Always redraws, even for the same person; setAllArgs re-initializes the avatars only when
	/// the reference changes.
	/// </summary>
	public void setPeople(People people)
	{
		setAllArgs(people, showType, dataType);
		updateInfo();
	}

	public void setType(Type type)
	{
		bool needUpdateInfo = type != showType;
		setAllArgs(people, type, dataType);
		if(needUpdateInfo)
			updateInfo();
	}

	public void setDataType(DataType dataType)
	{
		bool needUpdateInfo = dataType != this.dataType;
		setAllArgs(people, showType, dataType);
		if(needUpdateInfo)
			updateInfo();
	}

	/// <summary>
	/// The flag is kept even in the Simple layout, and setStamina writes it to the button again on
	/// every Complete-layout redraw.
	/// </summary>
	public void setFunctionBtnEnabled(bool enabled)
	{		
		functionBtnEnabled = enabled;
		if(showType == Type.Complete)
			_functionBtnEventListener.GetComponent<UIButton>().enabled = functionBtnEnabled;
	}

	public void setEquipBtnEnabled(bool enabled)
	{		
		equipBtnEnabled = enabled;
		// At zero stamina the button is not touched here, but the stored flag still reaches it on
		// the next Complete-layout setStamina.
		if(people == null || people.stamina > 0)
		{
			if(showType == Type.Complete)
				_equipBtnEventListener.GetComponent<UIButton>().enabled = equipBtnEnabled;
		}
	}

	public void setAddStaminaBtnEnabled(bool enabled)
	{
		addStaminaBtnEnabled = enabled;
		if(people == null)
			_addStaminaBtnEventListeners[(int)showType].GetComponent<UIButton>().enabled = addStaminaBtnEnabled;
		else
			_addStaminaBtnEventListeners[(int)showType].GetComponent<UIButton>().enabled = people.stamina > 0 && people.stamina < people.maxStamina && addStaminaBtnEnabled;
	}

	public void setFunctionBtnText(string text)
	{
		functionBtnText.setText(text);
	}

	/// <summary>
	/// Writes the texts of both layouts, so switching layouts later needs no further call, then
	/// redraws so the soulgem/resource choice follows needSoulgem.
	/// </summary>
	public void setUnlockInfo(int unlockLevel, int haveWood, int needWood, int haveStone, int needStone, int needSoulgem)
	{
        
		unlockInfoPack.unlockLevel = unlockLevel;
		unlockInfoPack.haveWood = haveWood;
		unlockInfoPack.needWood = needWood;
		unlockInfoPack.haveStone = haveStone;
		unlockInfoPack.needStone = needStone;
        unlockInfoPack.needSoulgem = needSoulgem;

		// The locale entry is a format string that receives unlockLevel as {0}; dbManager must
		// already be set by initialize.
		string unlockLevelStr = string.Format(dbManager.localeString("dialogs", "peopleInfo", "unlockLevel"), unlockLevel);
		for(int i = 0; i < 2; i++)
		{
			unlockTexts[i].setText(unlockLevelStr);
			directUnlockTexts[i].setText(unlockLevelStr);

			costHaveWoodTexts[i].setText(haveWood.ToString());
			costHaveStoneTexts[i].setText(haveStone.ToString());

			costNeedWoodTexts[i].setText(needWood.ToString());
			// The need figure turns red or green by comparison with what is owned; for example,
			// haveWood 50 and needWood 80 gives notEnoughResColor, while 80 and 80 gives
			// enoughResColor.
			costNeedWoodTexts[i].color = (haveWood >= needWood)? enoughResColor: notEnoughResColor;

			costNeedStoneTexts[i].setText(needStone.ToString());
			costNeedStoneTexts[i].color = (haveStone >= needStone)? enoughResColor: notEnoughResColor;

			costSoulgemTexts[i].setText(needSoulgem.ToString());
			directSoulgemTexts[i].setText(needSoulgem.ToString());
		}
		updateInfo();
	}

	public People getPeople()
	{
		return this.people;
	}

	public Type getType()
	{
		return this.showType;
	}

	public DataType getDataType()
	{
		return this.dataType;
	}

	public UnlockInfo getUnlockInfo()
	{
		return unlockInfoPack;
	}

	public void showVillager()
	{
		peopleAvatars[(int)showType].gameObject.SetActive(true);
	}

	public void hideVillager()
	{
		peopleAvatars[(int)Type.Simple].gameObject.SetActive(false);
		peopleAvatars[(int)Type.Complete].gameObject.SetActive(false);
	}

	public float getDisplayWidth()
	{
		// The size comes from the BoxCollider2D on the current layout's panel, so the value
		// changes with setType.
		return _panelEventListeners[(int)showType].GetComponent<BoxCollider2D>().size.x;
	}

	public float getDisplayHeight()
	{
		return _panelEventListeners[(int)showType].GetComponent<BoxCollider2D>().size.y;
	}

	/// <summary>
	/// Each placeholder view returns before any person field is read, so people may be null for
	/// those views; only the People view reaches the person drawing below.
	/// </summary>
	public void updateInfo()
	{
		if(dbManager == null)
			return;

		foreach (UIComponent child in children)
			child.hide();

		peopleAvatars[(int)Type.Simple].gameObject.SetActive(false);
		peopleAvatars[(int)Type.Complete].gameObject.SetActive(false);
		// Only the collider of the visible layout stays enabled, so taps reach just that panel.
		_panelEventListeners[(int)Type.Simple].GetComponent<BoxCollider2D>().enabled = showType == Type.Simple;
		_panelEventListeners[(int)Type.Complete].GetComponent<BoxCollider2D>().enabled = showType == Type.Complete;

		if(dataType == DataType.NextUnlock)
		{
			nextUnlocks[(int)showType].show();
			return;
		}
		else if(dataType == DataType.CostUnlock)
		{
			costUnlocks[(int)showType].show();
            // A positive soulgem cost hides the owned and needed wood/stone blocks; a cost of 0
            // hides the soulgem block instead.
            if (unlockInfoPack.needSoulgem > 0)
            {
                costHaveResources[(int)showType].hide();
                costNeedResources[(int)showType].hide();
            }
            else
			     costSoulgemResource[(int)showType].hide();
			return;
		}
		else if(dataType == DataType.DirectUnlock)
		{
			directUnlocks[(int)showType].show();
			return;
		}
		else if(dataType == DataType.Empty || people == null)
		{
			emptys[(int)showType].show();
			return;
		}
		else
			versions[(int)showType].show();

		peopleAvatars[(int)showType].gameObject.SetActive(true);

		// Keeps Update from tweening a change that this redraw already shows.
		latestStamina = people.stamina;
		int i = (int)showType;
		if(showType ==  Type.Complete)
		{
			peopleNameText.setText(people.nickname);
			professionNameText.setText(dbManager.localeString("profession", people.profession.ToString(), "name"));

			// Head, body and foot read slots 0 to 2, so fewer than three slots hides all three
			// icons.
			if(people.equipments != null && people.equipments.Length >= 3)
			{
				updateEquipmentPart(equipmentHead, PART_HEAD);
				updateEquipmentPart(equipmentBody, PART_BODY);
				updateEquipmentPart(equipmentFoot, PART_FOOT);
			}
			else
			{
				equipmentHead.hide();
				equipmentBody.hide();
				equipmentFoot.hide();
			}
		}
		setStamina(people.stamina, people.maxStamina);

		// Fighters show HP and DPS; every other type shows productivity and luck.
		if(people.type == People.Type.attacker || people.type == People.Type.defender)
		{
			battleTexts[i].show();
			produceTexts[i].hide();

			hpTexts[i].setText("HP:" + people.hp);
			atkTexts[i].setText("DPS:" + people.dps);
		}
		else
		{
			battleTexts[i].hide();
			produceTexts[i].show();

			laborTexts[i].setText("Prod:" + people.productivity);
	        luckTexts[i].setText("Luck:" + people.luck);
		}

		// The rank and element enum values are used directly as sprite indices.
		rankRenderers[i].sprite = rankSprites[(int)people.rank];
		elementRenderers[i].sprite = elementSprites[(int)people.element];
		// A stamina of 1 or less loops the hurt animation; advancing by a random time sets the
		// pose at a random point of the loop.
		peopleAvatars[i].sAnim.state.SetAnimation(0, (people.stamina > 1)? "idle_village": "action_hurt", true);
		peopleAvatars[i].sAnim.Update(Random.Range(0.01f, 1f));

		// The path is the zero-padded profession value plus its enum name; for example, value 3
		// loads "Profession/Icons/003_" followed by that name.
		Sprite professionIconSprite = Resources.Load<Sprite>("Profession/Icons/" + ((int)people.profession).ToString("000") + "_" + people.profession.ToString());
		professionIconRenderers[i].sprite = professionIconSprite;

		// The first iLv stars are shown, all with the sprite for that level; for example, iLv 2
		// shows stars 0 and 1 with equipmentStarLVSprites[1], and iLv 0 hides every star.
		for(int j = 0; j < equipmentStars[i].Length; j++)
		{
			if(j < people.iLv)
			{
				equipmentStars[i][j].show();
				equipmentStars[i][j].GetComponent<SpriteRenderer>().sprite = equipmentStarLVSprites[people.iLv - 1];
			}
			else
				equipmentStars[i][j].hide();
		}
	}

	private void initialize()
	{
		dbManager = DatabaseManager.getRuntime();
		staminaRenderers = new SpriteRenderer[2][];
		staminaRenderers[(int)Type.Simple] = simpleStaminaRenderers;
		staminaRenderers[(int)Type.Complete] = completeStaminaRenderers;
		equipmentStars = new UIIcon[2][];
		equipmentStars[(int)Type.Simple] = simpleEquipmentStars;
		equipmentStars[(int)Type.Complete] = completeEquipmentStars;
		equipmentSprites = new Sprite[5][];
        equipmentSprites[0] = equipmentLV1Sprites;
        equipmentSprites[1] = equipmentLV2Sprites;
        equipmentSprites[2] = equipmentLV3Sprites;
        equipmentSprites[3] = equipmentLV4Sprites;
        equipmentSprites[4] = equipmentLV5Sprites;

		for(int i = 0; i < costUnlockTexts.Length; i++)
			healingTexts[i].setText(dbManager.localeString("dialogs", "people", "healing"));
		// Each healing label gets a clone that shows the animated dots; it is parented and
		// registered next to the label so it hides and shows with it.
		healingDotTexts = new TextMeshEx[healingTexts.Length];
		for(int i = 0; i < healingDotTexts.Length; i++)
		{
			healingDotTexts[i] = GameObject.Instantiate(healingTexts[i].gameObject).GetComponent<TextMeshEx>();
			healingDotTexts[i].transform.SetParent(healingTexts[i].transform.parent);
			healingTexts[i].transform.parent.GetComponent<UIComponent>().addChild(healingDotTexts[i].GetComponent<UIComponent>());
			healingDotTexts[i].transform.localScale = healingTexts[i].transform.localScale;
			healingDotTexts[i].textMesh.anchor = TextAnchor.MiddleLeft;
			healingDotTexts[i].setText("...");

			// Centres the label and dots together on the label's old x, measured with "..." at
			// full width; for example, label width 2, dots width 1 and x 0 move the label to -0.5
			// and put the left-anchored dots at 0.5.
			float width = healingTexts[i].renderer.bounds.size.x + healingDotTexts[i].renderer.bounds.size.x;
			Vector3 position = healingTexts[i].transform.localPosition;
			position.x = position.x - width * 0.5f + healingTexts[i].renderer.bounds.size.x * 0.5f;
			healingTexts[i].transform.localPosition = position;

			position.x += healingTexts[i].renderer.bounds.size.x * 0.5f;
			healingDotTexts[i].transform.localPosition = position;
		}

		for(int i = 0; i < 2; i++)
		{
			costUnlockTexts[i].setText(dbManager.localeString("dialogs", "peopleInfo", "unlockNeed"));
			costHaveTexts[i].setText(dbManager.localeString("dialogs", "peopleInfo", "haveRes"));
			costNeedTexts[i].setText(dbManager.localeString("dialogs", "peopleInfo", "costRes"));
			costTapUnlockTexts[i].setText(dbManager.localeString("dialogs", "peopleInfo", "tapUnlock"));

			directTexts[i].setText(dbManager.localeString("dialogs", "peopleInfo", "directUnlock"));
			directTapUnlockTexts[i].setText(dbManager.localeString("dialogs", "peopleInfo", "tapUnlock"));
		}
		// All three button flags start enabled.
		functionBtnEnabled = true;
		equipBtnEnabled = true;
		addStaminaBtnEnabled = true;
	}

	/// <summary>
	/// Stores the arguments without redrawing; callers decide whether updateInfo runs.
	/// </summary>
	private void setAllArgs(People people, Type type, DataType dataType)
	{
		if(this.people != people)
		{
			this.people = people;

			if(people != null)
			{
				peopleAvatars[(int)Type.Simple].initialize(people, dbManager.tribeInfo.country, true);
				peopleAvatars[(int)Type.Complete].initialize(people, dbManager.tribeInfo.country, true);
			}
		}
		showType = type;
		this.dataType = dataType;
	}

	/// <summary>
	/// The stamina value last drawn, compared each frame with the person's live stamina.
	/// </summary>
	private int latestStamina;
	private TextMeshEx[] healingDotTexts;
	/// <summary>
	/// Counts frames spent healing and drives the dot animation.
	/// </summary>
	private int healingDotCount;
	private bool functionBtnEnabled;
	private bool equipBtnEnabled;
	private bool addStaminaBtnEnabled;
	private void Update()
	{
		if(isHiding() || people == null)
			return;

		int i = (int)showType;
		if(latestStamina != people.stamina)
		{
			if(peopleAvatars[i].gameObject.activeSelf)
			{
				// Crossing the threshold of 1 plays get-up then idle when recovering, or a
				// one-shot idle followed by the looping hurt animation, queued with a -0.5 delay,
				// when dropping.
				if(latestStamina <= 1 && people.stamina > 1)
				{
					peopleAvatars[i].sAnim.state.SetAnimation(0, "action_hurt_getup", false);
					peopleAvatars[i].sAnim.state.AddAnimation(0, "idle_village", true, 0f);
				}
				else if(latestStamina > 1 && people.stamina <= 1)
				{
					peopleAvatars[i].sAnim.state.SetAnimation(0, "idle_village", false);
					peopleAvatars[i].sAnim.state.AddAnimation(0, "action_hurt", true, -0.5f);
				}
			}
				

			// The tween runs 0.1 s per stamina point, so going from 2 to 5 takes 0.3 s, and it
			// redraws the bar at each intermediate value cast to int.
			float duration = 0.1f * Mathf.Abs(latestStamina - people.stamina);
			CocosAction.RunAction(gameObject, CCActionTween.Create(duration, (value)=>
    		{
				setStamina((int)value, people.maxStamina);
    		}, latestStamina, people.stamina));

			if(people.stamina > latestStamina)
				SFXspeaker.play(gameObject, "villager_stamina_refill");
			latestStamina = people.stamina;
		}

		updateDeathCountDown();

		// The avatar's Spine animation is advanced by hand each frame.
		if(peopleAvatars[i].gameObject.activeSelf)
			peopleAvatars[i].sAnim.Update(Time.deltaTime);
	}

	/// <summary>
	/// Acts only at zero stamina. While healing, the dots cycle every 10 calls: count / 10 % 4
	/// picks "", ".", ".." or "...", so a count of 25 gives "..". Otherwise it shows the keep time
	/// minus the time since the stamina last changed, clamped at 0.
	/// </summary>
	private void updateDeathCountDown()
	{
		int i = (int)showType;
		if(people.stamina <= 0)
		{
			if(dbManager.tribeInfo.isHealingSomeone(people.id))
			{
				int index = healingDotCount / 10 % 4;
				if(index == 0)
					healingDotTexts[i].setText(string.Empty);
				else if(index == 1)
					healingDotTexts[i].setText(".");
				else if(index == 2)
				    healingDotTexts[i].setText("..");
				else
					healingDotTexts[i].setText("...");
				healingDotCount++;
			}
			else
			{
				long countDown = dbManager.peopleStaminaExhaustedKeepTime - (DatabaseManager.now - people.staminaUpdateTime);
				countDown = (countDown < 0)? 0: countDown;
				deathCountDowns[i].setText(UILabel.getTimeLeftString(countDown));
			}
		}
	}

	/// <summary>
	/// currentStamina may be an intermediate tween value, while the add-stamina button reads the
	/// person's real stamina.
	/// </summary>
	private void setStamina(int currentStamina, int maxStamina)
	{
		int i = (int)showType;

		if(currentStamina > 0)
		{
			normals[i].show();
			dangers[i].hide();
			healings[i].hide();
			staminas[i].show();
			staminas[i].transform.localPosition = staminaNormalPositions[i];
			UIButton button = _addStaminaBtnEventListeners[i].GetComponent<UIButton>();
			button.show();
			button.enabled = people.stamina < maxStamina && addStaminaBtnEnabled;
			updateStaminaRenderer(currentStamina, maxStamina);
		}
		else
		{
			normals[i].hide();
			// At zero stamina a person being healed shows the healing label with no bar; otherwise
			// the bar moves to the danger position and the countdown is shown.
			if(dbManager.tribeInfo.isHealingSomeone(people.id))
			{
				dangers[i].hide();
				healings[i].show();
				staminas[i].hide();
			}
			else
			{
				dangers[i].show();
				healings[i].hide();
				staminas[i].show();
				staminas[i].transform.localPosition = staminaDangerPositions[i];
				updateStaminaRenderer(currentStamina, maxStamina);
				updateDeathCountDown();
			}
			_addStaminaBtnEventListeners[i].GetComponent<UIComponent>().hide();
		}

		// Writes the stored flags to the Complete-layout buttons on every redraw.
		if(showType == Type.Complete)
		{
			_functionBtnEventListener.GetComponent<UIButton>().enabled = functionBtnEnabled;
			_equipBtnEventListener.GetComponent<UIButton>().enabled = equipBtnEnabled;
		}
	}

	/// <summary>
	/// Pips at or beyond maxStamina are hidden. Filled pips are red when currentStamina is 1 or
	/// less and yellow otherwise, and the rest are gray; for example, 1 of 5 gives one red and four
	/// gray, and 3 of 5 gives three yellow and two gray.
	/// </summary>
	private void updateStaminaRenderer(int currentStamina, int maxStamina)
	{
		int showTypeIndex = (int)showType;
		for(int i = 0; i < staminaRenderers[showTypeIndex].Length; i++)
		{
			UIIcon icon = staminaRenderers[showTypeIndex][i].GetComponent<UIIcon>();
			if(i >= maxStamina)
				icon.hide();
			else
			{
				icon.show();
				if(i < currentStamina && currentStamina <= 1)
					staminaRenderers[showTypeIndex][i].sprite = staminaSprites[STAMINA_RED];
				else if(i < currentStamina)
					staminaRenderers[showTypeIndex][i].sprite = staminaSprites[STAMINA_YELLOW];
				else
					staminaRenderers[showTypeIndex][i].sprite = staminaSprites[STAMINA_GRAY];
			}
		}
	}

	/// <summary>
	/// An id of 0 or less means an empty slot; the sprite is picked by the person's iLv and the
	/// part, not by the item id, so iLv must be between 1 and 5.
	/// </summary>
	private void updateEquipmentPart(UIIcon equipmentIcon, int part)
	{
		if(people.equipments[part] <= 0)
			equipmentIcon.hide();
		else
		{
			equipmentIcon.show();
			equipmentIcon.GetComponent<SpriteRenderer>().sprite = equipmentSprites[people.iLv-1][part];
		}
	}

	public override void show()
	{
		base.show();
		updateInfo();
	}

	public override void hide()
	{
		base.hide();
		peopleAvatars[(int)Type.Simple].gameObject.SetActive(false);
		peopleAvatars[(int)Type.Complete].gameObject.SetActive(false);
		// Stops any stamina tween so it cannot keep redrawing while hidden.
		CocosAction.StopAllActions(gameObject);
	}

	/// <summary>
	/// Returns before initialize has run, then passes the cutoff on to both avatars, which are
	/// separate renderers.
	/// </summary>
	public override void setCutoff(bool _cutoff, Vector4 _cutoffArea)
	{
		if(dbManager == null)
			return;

		base.setCutoff(_cutoff, _cutoffArea);
		peopleAvatars[(int)Type.Simple].setCutoff(_cutoff, _cutoffArea);
		peopleAvatars[(int)Type.Complete].setCutoff(_cutoff, _cutoffArea);
	}
}
