/*
 * Shows a dino's passive and active ability icons and, optionally, up to two equipped soldiers,
 * each with an info bubble that opens when its icon is touched. initialize looks up the child
 * objects, and looks up the soldier parts only when showSoldier is true. setDino stores the dino
 * and refreshes through updateInfo, which show also calls, so a dino must be set before the panel
 * is shown. While any bubble is open, Update closes all of them on the next left-button release.
 */
using UnityEngine;


public class DinoAbilityDesc : UIIcon 
{
	DatabaseManager dbManager;

	SpriteRenderer passiveIcon;
	SpriteRenderer abilityIcon;
	SpriteRenderer soldier1Icon;
	SpriteRenderer soldier2Icon;

	UIIcon passiveInfo;
	UIIcon abilityInfo;

	TextMeshEx passiveName;
	TextMeshEx passiveDesc;

	TextMeshEx abilityName;
	TextMeshEx abilityDesc;

	SoldierInfoBubble soldierInfo1;
	SoldierInfoBubble soldierInfo2;

	SpriteRenderer soldierSpecialAvatarHint1;
	SpriteRenderer soldierSpecialAvatarHint2;
	public Sprite specialAvatarHintSprite;
	public Sprite specialAvatarMatchedSprite;

	bool isShowingBubble;

	DinoDynamicInfoObject dinoDynamicInfo;
	DinoStaticInfoObject dino;

	Sprite passiveDefault;

	/// <summary>
	/// Fixed by initialize; when false the soldier fields stay null and every soldier path is
	/// skipped.
	/// </summary>
	bool showSoldier;

	// Use this for initialization
	public void initialize(bool showSoldier = true) 
	{
		dbManager = DatabaseManager.getRuntime();

		this.showSoldier = showSoldier;

		passiveDefault = Resources.Load<Sprite>("Ability/Icons/AbilityPassiveIconDefault");

		passiveIcon = transform.Find("PassiveIcon").GetComponent<SpriteRenderer>();
		abilityIcon = transform.Find("AbilityIcon").GetComponent<SpriteRenderer>();

		if (showSoldier)
		{
			soldier1Icon = transform.Find("SoldierIcon1").GetComponent<SpriteRenderer>();
			soldierSpecialAvatarHint1 = transform.Find("SpecialAvatarStatus1").GetComponent<SpriteRenderer>();
			soldier2Icon = transform.Find("SoldierIcon2").GetComponent<SpriteRenderer>();
			soldierSpecialAvatarHint2 = transform.Find("SpecialAvatarStatus2").GetComponent<SpriteRenderer>();
		}

		passiveInfo = transform.Find("PassiveInfo").GetComponent<UIIcon>();
		passiveName = transform.Find("PassiveInfo/Name").GetComponent<TextMeshEx>();
		passiveDesc = transform.Find("PassiveInfo/Desc").GetComponent<TextMeshEx>();

		abilityInfo = transform.Find("AbilityInfo").GetComponent<UIIcon>();
		abilityName = transform.Find("AbilityInfo/Name").GetComponent<TextMeshEx>();
		abilityDesc = transform.Find("AbilityInfo/Desc").GetComponent<TextMeshEx>();

		if (showSoldier)
		{
			soldierInfo1 = transform.Find("SoldierInfo1").GetComponent<SoldierInfoBubble>();
			soldierInfo1.initialize();
			soldierInfo2 = transform.Find("SoldierInfo2").GetComponent<SoldierInfoBubble>();
			soldierInfo2.initialize();
		}

		UIEventListener listener = passiveIcon.GetComponent<UIEventListener>();
		listener.OnTouchStartDelegateList += showPassiveInfo;

		listener = abilityIcon.GetComponent<UIEventListener>();
		listener.OnTouchStartDelegateList += showAbilityInfo;

		if (showSoldier)
		{
			listener = soldier1Icon.GetComponent<UIEventListener>();
			listener.OnTouchStartDelegateList += showSoldier1Info;

			listener = soldier2Icon.GetComponent<UIEventListener>();
			listener.OnTouchStartDelegateList += showSoldier2Info;
		}

		hide();
	}

	void Update()
	{
		// isShowingBubble is set by the show handlers and cleared by hideAllInfoBubble.
		if (!isHiding() && isShowingBubble)
		{
			if (Input.GetMouseButtonUp(0))
			{
				hideAllInfoBubble();
			}
		}
	}

	void updateInfo()
	{
		// show icons
		if (dbManager.abilitySettings.ContainsKey(dino.passiveAbilityID))
		{
			passiveIcon.sprite = Resources.Load<Sprite>("Ability/Icons/" + dbManager.abilitySettings[dino.passiveAbilityID].abilityIcon);
		}
		else
		{
			passiveIcon.sprite = passiveDefault;
		}
		// Unlike the passive icon, a missing active ability keeps the old sprite and labels.
		if (dbManager.abilitySettings.ContainsKey(dino.abilityID))
		{
			abilityIcon.sprite = Resources.Load<Sprite>("Ability/Icons/" + dbManager.abilitySettings[dino.abilityID].abilityIcon);
		}

		// set labels
		passiveName.setText(dbManager.localeString("abilities", dino.passiveAbilityID.ToString(), "name"));
		// Passive name and description are looked up even when the id has no entry in
		// abilitySettings.
		passiveDesc.setText(dbManager.localeString("abilities", dino.passiveAbilityID.ToString(), "desc"));

		if (dbManager.abilitySettings.ContainsKey(dino.abilityID))
		{
			AbilityInfoObject info = dbManager.abilitySettings[dino.abilityID];
			abilityName.setText(dbManager.localeString("abilities", info.id, "name"));
			// The description format receives the first three ability parameters, so each active
			// ability needs at least three.
			abilityDesc.setText(string.Format(dbManager.localeString("abilities", info.id, "desc"), info.parameters[0], info.parameters[1], info.parameters[2]));
		}

		// Soldier slots are only refreshed when a dino with dynamic info has been set.
		if (dinoDynamicInfo != null && showSoldier)
		{
			// check soldier 1
			People soldier = (dinoDynamicInfo.equipPeopleIds.Count > 0 ? dbManager.tribeInfo.people.Find(x => x.id == dinoDynamicInfo.equipPeopleIds[0]) : null);
			if (soldier != null)
			{
				// The profession number is padded to three digits, so profession 7 loads
				// Soldier_007.
				soldier1Icon.sprite = Resources.Load<Sprite>("Soldier/Icons/Soldier_" + ((int) soldier.profession).ToString("000"));
				soldierInfo1.setData(soldier);
				soldier1Icon.gameObject.SetActive(true);
				if (soldier.hasSpecialAvatarAbility)
				{
					// Soldiers with a special avatar ability show the matched sprite when
					// compatible with this dino, otherwise the hint sprite.
					soldierSpecialAvatarHint1.sprite = soldier.isCompatibleWith(dino.id) ? specialAvatarMatchedSprite : specialAvatarHintSprite;
				}
				else
				{
					soldierSpecialAvatarHint1.sprite = null;
				}
			}
			else
			{
				soldier1Icon.sprite = null;
				soldier1Icon.gameObject.SetActive(false);
				soldierSpecialAvatarHint1.sprite = null;
			}
			
			// check soldier 2
			soldier = (dinoDynamicInfo.equipPeopleIds.Count > 1 ? dbManager.tribeInfo.people.Find(x => x.id == dinoDynamicInfo.equipPeopleIds[1]) : null);
			if (soldier != null)
			{
				soldier2Icon.sprite = Resources.Load<Sprite>("Soldier/Icons/Soldier_" + ((int) soldier.profession).ToString("000"));
				soldierInfo2.setData(soldier);
				soldier2Icon.gameObject.SetActive(true);
				if (soldier.hasSpecialAvatarAbility)
				{
					soldierSpecialAvatarHint2.sprite = soldier.isCompatibleWith(dino.id) ? specialAvatarMatchedSprite : specialAvatarHintSprite;
				}
				else
				{
					soldierSpecialAvatarHint2.sprite = null;
				}
			}
			else
			{
				soldier2Icon.sprite = null;
				soldier2Icon.gameObject.SetActive(false);
				soldierSpecialAvatarHint2.sprite = null;
			}
		}
	}

	public void setDino(DinoDynamicInfoObject dino)
	{
		dinoDynamicInfo = dino;
		// The static data is looked up in dinoSettings by staticDataID.
		this.dino = dbManager.dinoSettings[dino.staticDataID];

		updateInfo();
	}

	public void setDino(DinoStaticInfoObject dino)
	{
		// Leaves dinoDynamicInfo as it was, so the soldier slots keep data from an earlier dynamic
		// dino.
		this.dino = dino;

		updateInfo();
	}

	public void showPassiveInfo(GameObject go)
	{
		// Bubbles open only for positive ids, and an opened bubble stays until the next button
		// release.
		if (dino.passiveAbilityID > 0)
		{
			passiveInfo.show();
			isShowingBubble = true;
		}
	}

	public void showAbilityInfo(GameObject go)
	{
		if (dino.abilityID > 0)
		{
			abilityInfo.show();
			isShowingBubble = true;
		}
	}

	public void showSoldier1Info(GameObject go)
	{
		// Checks soldier1ID on the dynamic info rather than equipPeopleIds, and needs dynamic info
		// to have been set.
		if (dinoDynamicInfo.soldier1ID > 0)
		{
			soldierInfo1.show();
			isShowingBubble = true;
		}
	}

	public void showSoldier2Info(GameObject go)
	{
		if (dinoDynamicInfo.soldier2ID > 0)
		{
			soldierInfo2.show();
			isShowingBubble = true;
		}
	}

	public void hideAllInfoBubble()
	{
		passiveInfo.hide();
		abilityInfo.hide();
		if (showSoldier)
		{
			soldierInfo1.hide();
			soldierInfo2.hide();
		}
		isShowingBubble = false;
	}

	public override void show()
	{
		updateInfo();

		base.show();
	}

	public override void hide()
	{
		// Closes open bubbles before hiding the panel.
		hideAllInfoBubble();
		base.hide();
	}
}
