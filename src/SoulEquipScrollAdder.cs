/*
 * Builds and refreshes the scrolling list of dinos that can be equipped as souls in the soul equip
 * dialog. updateInfo rebuilds soulList from the tribe's dinos using the dialog's main filter and
 * its secondary ability or set filter. It grows the pool of display items when more are needed,
 * binds each shown item to the dino at the same index, and hides the surplus. It then sizes the
 * content area. Items are created once and reused, and are only ever hidden here, never destroyed.
 * initializingAdder must run first because it sets dbManager and soulEquipDialog.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class SoulEquipScrollAdder : UIScrollFieldAdder
{
	DatabaseManager dbManager;
	SoulEquipDialog soulEquipDialog;

	public Transform soulEquipDisplayPrefab;

	/// <summary>
	/// Rebuilt on every updateInfo; items[i] displays soulList[i], and items beyond soulList.Count
	/// are pooled but hidden.
	/// </summary>
	List<DinoDynamicInfoObject> soulList = new List<DinoDynamicInfoObject>();
	List<Transform> items = new List<Transform>();

	public void initializingAdder(SoulEquipDialog soulEquipDialog)
	{
		dbManager = DatabaseManager.getRuntime();
		this.soulEquipDialog = soulEquipDialog;

		base.initializingAdder();
	}

	public override void updateScrollFieldElements()
	{
	}

	public override void updateInfo()
	{
		getSoulList();

		// Creation starts at the current pool size and goes in index order, because
		// createNewElement positions each new item from items[i-1]. For example, 3 items and 5
		// souls creates indices 3 and 4.
		if (items.Count < soulList.Count) {
			for (int i = items.Count; i < soulList.Count; ++i) {
				createNewElement(i);
			}
		}

		for (int i = 0; i < items.Count; ++i) {
			if (i < soulList.Count) {
				items[i].GetComponent<SoulEquipDisplay>().setItem(soulList[i]);

				showAnItem(items[i]);
			} else {
				hideAnItem(items[i]);
			}
		}

		// 依照 soulEquipListBg 的寬度，調整 contentObj 的長寬
		content.width = scrollField.width;

		// With at most two souls the content simply matches the scroll field. Otherwise each soul
		// adds 1.06 plus its vertical margins. For example, 4 souls gives padding.y + padding.w +
		// 4 * 1.06 + 4 * (margin.y + margin.w).
		if (soulList.Count <= 2) {  // 1 or 2 soul
			content.height = scrollField.height;
		} else {  // more than 2 soul
			content.height = padding.y + padding.w;
			content.height += 1.06f * soulList.Count;  // 1.06f 是 soulEquipDisplay bg 縮放後的大小
			content.height += (margin.y + margin.w) * soulList.Count;
		}
	}

	void getSoulList()
	{
		soulList.Clear();

		// soulList keeps the order of tribeInfo.dinos, and dinos excluded by isEquipable are
		// skipped before any settings lookup.
		foreach (DinoDynamicInfoObject dino in dbManager.tribeInfo.dinos) {
			if (!isEquipable(dino))
				continue;

			var dinoData = dbManager.dinoSettings[dino.staticDataID];

			// The dino filter needs an ability and honours every secondary filter type. The
			// discover filter ignores filter2 entirely. The defense filters accept only none or
			// set as secondary filters. Any other filter value adds nothing.
			switch (soulEquipDialog.filter) {
				case SoulEquipDialog.FilterType.dino:
				{
					if (dinoData.dinoAbilityId > 0) {
						if (soulEquipDialog.filter2.type == SoulEquipDialog.AbilityAndSetFilter.Type.none) {
							soulList.Add(dino);
						} else if (soulEquipDialog.filter2.type == SoulEquipDialog.AbilityAndSetFilter.Type.ability) {
							if (dbManager.abilitySettings[dinoData.dinoAbilityId].category == soulEquipDialog.filter2.abilityCategory) {
								soulList.Add(dino);
							}
						} else if (soulEquipDialog.filter2.type == SoulEquipDialog.AbilityAndSetFilter.Type.set) {
							var setData = dbManager.dinoSetTable[soulEquipDialog.filter2.setID];
							if (isInSet(setData, dinoData.id)) {
								soulList.Add(dino);
							}
						}
					}
				}
				break;

				case SoulEquipDialog.FilterType.discover:
				{
					if (dinoData.discoverAbilityId > 0)
						soulList.Add(dino);
				}
				break;

				case SoulEquipDialog.FilterType.house:
				case SoulEquipDialog.FilterType.arrowTower:
				case SoulEquipDialog.FilterType.eggTower:
				case SoulEquipDialog.FilterType.wall:
				{
					// The dino's equipDefenseType must equal the filter's enum value minus one, so
					// these four filters map to defense type indices one below their enum values.
					if (dinoData.defenseAbilityId > 0 && dinoData.equipDefenseType == (int)soulEquipDialog.filter - 1) {
						if (soulEquipDialog.filter2.type == SoulEquipDialog.AbilityAndSetFilter.Type.none) {
							soulList.Add(dino);
						} else if (soulEquipDialog.filter2.type == SoulEquipDialog.AbilityAndSetFilter.Type.set) {
							var setData = dbManager.dinoSetTable[soulEquipDialog.filter2.setID];
							if (isInSet(setData, dinoData.id)) {
								soulList.Add(dino);
							}
						}
					}
				}
				break;
			}
		}
	}

	bool isEquipable(DinoDynamicInfoObject dino)
	{
		// A targetType of 0 excludes the target dino itself, and any dino already in
		// targetSoulList is excluded as well.
		if (soulEquipDialog.targetType == 0 && dino.id == soulEquipDialog.targetID)
			return false;

		foreach (int soulID in soulEquipDialog.targetSoulList) {
			if (soulID == dino.id)
				return false;
		}

		return true;
	}

	/// <summary>
	/// Returns true as soon as Dino.isSameEvoGroup holds for the given id and any id in the set. It
	/// returns false for a set with no dinoIds.
	/// </summary>
	bool isInSet(DinoSetInfoObject setData, int id)
	{
		for (int j = 0; j < setData.dinoIds.Length; ++j) {
			if (Dino.isSameEvoGroup(setData.dinoIds[j], id, dbManager))
				return true;
		}

		return false;
	}

	protected override void createNewElement(int i)
	{
		Transform item = UnityEngine.Object.Instantiate(soulEquipDisplayPrefab) as Transform;
		item.GetComponent<SoulEquipDisplay>().initialize(soulEquipDialog);
		items.Add(item);

		content.addChild(item.GetComponent<UIComponent>());

		// Every item gets the same small negative z. The first item sits at padding.y + margin.y,
		// and each later item is placed 1.06 + margin.w + margin.y below the previous one. With
		// both margins at 0.1, that is 1.26 lower.
		Vector3 localPos = new Vector3(0, 0, -0.1f);
		float scaleYNum = 1.06f;
		if (i == 0) {
			localPos.y = padding.y + margin.y;
		} else {
			localPos.y = items[i-1].localPosition.y;
			localPos.y -= (scaleYNum + margin.w + margin.y);
		}
		item.localPosition = localPos;
	}

	// 專供 auto equip 使用
	public SoulEquipDisplay getSpecificElement(int type)
	{
		// Only the last three digits of type are used as the static id, so 2015 gives 15. The
		// first item is returned whose soul matches that id, whose equip cooldown has passed and
		// which is draggable. Otherwise the result is null. The i < soulList.Count check skips
		// pooled items that are hidden.
		int dinoId = type % 1000;
		for (int i = 0; i < items.Count; ++i) {
			if (i < soulList.Count && 
			    soulList[i].staticDataID == dinoId && 
				soulList[i].startEquipCDTime + dbManager.equipDinoCD < DatabaseManager.now && 
				items[i].GetComponent<SoulEquipDisplay>().isDraggable) {
				return items[i].GetComponent<SoulEquipDisplay>();
			}
		}

		return null;
	}

	public void scrollToTarget(float yPos)
	{
		// The offset is relative and accumulates, so calling twice with 1 moves the content down
		// by 2.
		content.transform.localPosition += new Vector3(0, -yPos, 0);
	}
}
