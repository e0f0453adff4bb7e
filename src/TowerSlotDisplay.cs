/*
 * Draws one defence slot of a tower: its number, whether it is locked or open, and the villager
 * posted there with element, stamina and ability. It also shows arrows toward the neighbouring
 * slots. initialize sets the zero-based slot index, setTower and setPeople supply the data, and
 * updateInfo redraws from them. Call them in that order; updateInfo needs a tower. While the
 * villager is shown, Update plays random idle actions and animates stamina changes. hide stops
 * those actions and disables the touch colliders.
 */
using UnityEngine;

public class TowerSlotDisplay : UIIcon {

	/// <summary>
	/// These constants index the resource arrays below, so each array's entries must follow this
	/// order.
	/// </summary>
	private const int RES_BG_OPEN = 0;
	private const int RES_BG_CLOSE = 1;

	private const int RES_MA_DEFAULT = 0;
	private const int RES_MA_GRAY = 1;

	private const int RES_STAMINA_YELLOW = 0;
	private const int RES_STAMINA_RED = 1;
	private const int RES_STAMINA_GRAY = 2;

	public SpriteRenderer background;
	public SpriteRenderer number;
	public UIIcon peopleInfos;
	public SpriteRenderer element;
	public SpriteRenderer[] staminas;
	public Villager villager;
	public UIIcon arrow01;
	public UIIcon arrow02;
	public UIIcon arrow03;
	public UILabel putMessage;

	public UIIcon enhancedSlotBg;
	public SpriteRenderer abilityIcon;

	public UIEventListener infoArea;
	public UIEventListener dragArea;

	public UIIcon peopleGlow;
	public UIIcon abilityGlow;

	public Sprite[] resBackgrounds;
	public Sprite[] resNumbers;
	public Material[] resNumberMaterials;
	public Sprite[] resElements;
	public Sprite[] resStaminas;

	private DatabaseManager dbManager;
	private int displayIndex;
	private Tower tower;
	private People people;

	/// <summary>
	/// Seconds until the villager's next random action, reset each time to a random value from 10
	/// to 15.
	/// </summary>
	private float changeActionTimeCount;
	/// <summary>
	/// The stamina value last drawn, compared each frame to detect a change.
	/// </summary>
	private int latestStamina;

	public void initialize(int index) {
		dbManager = DatabaseManager.getRuntime();
		displayIndex = index;
		number.sprite = resNumbers[index];
	}

	public void setTower(Tower tower) {
		this.tower = tower;
	}

	public void setPeople(People people) {
		this.people = people;
	}

	public bool isLocked() {
		if(tower == null){
			return true;
		}

		// Requirement rows are keyed from 1, so display slot 0 reads row 1.
		int towerIndex = displayIndex + 1;
        int requiredLv = dbManager.defenseAreaRequirements[(HouseType)tower.type][towerIndex].requiredTribalLv;
        if (dbManager.tribeInfo.tribalLevel < requiredLv) {
			return true;
		}

		return false;
	}

	public void updateInfo() {
		int towerIndex = displayIndex + 1;
        int requiredLv = dbManager.defenseAreaRequirements[(HouseType)tower.type][towerIndex].requiredTribalLv;
        if (dbManager.tribeInfo.tribalLevel < requiredLv) {
			background.sprite = resBackgrounds[RES_BG_CLOSE];
			number.sharedMaterial = resNumberMaterials[RES_MA_GRAY];

            hideInformations ();

			// The locked slot's text is the localized format string filled in with the required
			// level.
			string label_advancelebel = dbManager.localeString("dialogs","tower","unlockLV");
			label_advancelebel = string.Format (label_advancelebel, requiredLv);

			putMessage.GetComponent<TextMeshEx>().setText(label_advancelebel);
		}
		else {
			background.sprite = resBackgrounds[RES_BG_OPEN];
			number.sharedMaterial = resNumberMaterials[RES_MA_DEFAULT];

			if (people == null) {
                hideInformations ();

				putMessage.GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "produceResource", "dropHint"));
			}
			else {
                peopleInfos.show ();
				element.sprite = resElements[(int)people.element];

				latestStamina = people.stamina;
				setStamina(people.stamina, people.maxStamina);

				villager.gameObject.SetActive(true);
				villager.initialize (people, dbManager.tribeInfo.country, true);
				villager.sAnim.state.SetAnimation (0, "idle_village", true);
				changeActionTimeCount = UnityEngine.Random.Range(10f, 15f);

				putMessage.hide();

				// The ability shown depends on the villager's profession.
				AbilityInfoObject ability = dbManager.abilitySettings[PVPHouse.getDefecneProfessionAbilityID((int)people.profession, dbManager)];
				abilityIcon.sprite = ability.icon;
				
                peopleGlow.hide ();
                abilityGlow.hide ();
			}

			// Slots 4 and above always show arrow03; lower slots check whether the next slot is
			// unlocked. For example, slot 2 reads its own row 3 and the next row 4. If row 4 is
			// unlocked it shows arrow02, otherwise arrow03. Slot 0 shows either arrow01 or no
			// arrow.
			if (displayIndex >= 4) {
				arrow01.hide();
				arrow02.hide();
				arrow03.show();
			}
			else {
				int nextTowerIndex = towerIndex + 1;
                int nextRequiredLv = dbManager.defenseAreaRequirements[(HouseType)tower.type][nextTowerIndex].requiredTribalLv;
                if (dbManager.tribeInfo.tribalLevel < nextRequiredLv) {
					if (displayIndex <= 0) {
						arrow01.hide();
						arrow02.hide();
						arrow03.hide();
					}
					else {
						arrow01.hide();
						arrow02.hide();
						arrow03.show();
					}
				}
				else {
					if (displayIndex <= 0) {
						arrow01.show();
						arrow02.hide();
						arrow03.hide();
					}
					else {
						arrow01.hide();
						arrow02.show();
						arrow03.hide();
					}
				}
			}
		}
	}

	void Update() {
		// This runs only while the villager is active, and updateInfo activates it only after a
		// villager is set, so people is non-null here.
		if (villager.sAnim != null && villager.gameObject.activeSelf) {
			changeActionTimeCount -= Time.deltaTime;
			if (changeActionTimeCount <= 0f) {
				var actions = new string[] {
					"action_scratch_ass",
					"action_fight_01",
					"action_fight_02",
					"action_fight_03",
					"action_fight_04"
				};
				// A random action plays once, and the looping idle animation is queued after it.
				villager.sAnim.state.SetAnimation(0, actions[UnityEngine.Random.Range(0, actions.Length)], false);
				villager.sAnim.state.AddAnimation(0, "idle_village", true, 0);
				changeActionTimeCount = UnityEngine.Random.Range(10f, 15f);
			}

			// The skeleton is advanced by hand here, once per frame.
			villager.sAnim.Update(Time.deltaTime);

			if (latestStamina != people.stamina) {
				// The tween takes 0.1 s per point of change. For example, stamina going from 5 to
				// 2 takes 0.3 s and redraws each whole value on the way.
				var tweenDuration = 0.1f * Mathf.Abs(latestStamina - people.stamina);
				CocosAction.RunAction(gameObject, CCActionTween.Create(tweenDuration, value => setStamina((int)value, people.maxStamina), (long)latestStamina, (long)people.stamina));

				if (people.stamina > latestStamina) {
					// stamina recover
					SFXspeaker.play(gameObject, "villager_stamina_refill");
				}

				latestStamina = people.stamina;
			}
		}
	}

	/// <summary>
	/// Icons past maxStamina are hidden. Filled icons are red when only one point is left and
	/// yellow otherwise; empty icons are gray. With a max of 3, stamina 1 shows red, gray, gray,
	/// and stamina 2 shows yellow, yellow, gray.
	/// </summary>
	void setStamina(int currentStamina, int maxStamina) {
		for (int i = 0;i < staminas.Length;i++) {
			var staminaIcon = staminas[i].GetComponent<UIIcon>();
			if (i >= maxStamina) {
				staminaIcon.hide();
			}
			else {
				staminaIcon.show();
				if (i < currentStamina && currentStamina <= 1) {
					staminas[i].sprite = resStaminas[RES_STAMINA_RED];
				}
				else if (i < currentStamina) {
					staminas[i].sprite = resStaminas[RES_STAMINA_YELLOW];
				}
				else {
					staminas[i].sprite = resStaminas[RES_STAMINA_GRAY];
				}
			}
		}
	}

	void hideInformations ()
	{
		peopleInfos.hide();
		villager.gameObject.SetActive(false);
        arrow01.hide ();
        arrow02.hide ();
        arrow03.hide ();
        enhancedSlotBg.hide ();
        abilityIcon.sprite = null;
        peopleGlow.hide ();
        abilityGlow.hide ();
	}

	/// <summary>
	/// Re-enables the touch areas. Only updateInfo turns the villager back on.
	/// </summary>
	public override void show() {
		base.show();
		infoArea.GetComponent<BoxCollider2D>().enabled = true;
		dragArea.GetComponent<BoxCollider2D>().enabled = true;
	}

	/// <summary>
	/// Stopping all actions also cancels any stamina tween in progress.
	/// </summary>
	public override void hide() {
		base.hide();
		villager.gameObject.SetActive(false);
		CocosAction.StopAllActions(gameObject);
		infoArea.GetComponent<BoxCollider2D>().enabled = false;
		dragArea.GetComponent<BoxCollider2D>().enabled = false;
	}
}
