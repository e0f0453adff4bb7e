/*
 * Builds the altar's grid of devote slots. updateInfo merges the static slot list from
 * GuildAltarDialog.devoteItems with the current devote records, keyed by sn, into display objects.
 * It then hands one object to each slot's GuildAltarDevoteItemDisplay. Slot objects are created
 * only as needed up to devoteItemCount and laid out in rows of itemInRow, each placed relative to
 * earlier slots. initializingAdder must run before updateInfo, because updateInfo reads the dialog
 * and dbManager that it stores.
 */
using System.Collections.Generic;
using UnityEngine;

public class GuildAltarDevoteItemScrollAdder : UIScrollFieldAdder
{
	/// <summary>
	/// 資料庫管理
	/// </summary>
	private DatabaseManager dbManager;
	private GuildAltarDialog guildAltarDialog;

	/// <summary>
	/// 祭壇獻祭項目預置物
	/// </summary>
	public Transform guildAltarDevoteItemPrefab;
	private List<Transform> items = new List<Transform>();

	/// <summary>
	/// 獻祭物件數量
	/// </summary>
	public int itemInRow = 3;
	/// <summary>
	/// This is the fixed number of slots kept in the grid, however many static items exist. With
	/// itemInRow 3 it gives three rows.
	/// </summary>
	private int devoteItemCount = 9;


	/// <summary>
	/// 初始化設置
	/// </summary>
	/// <param name="guildAltarDialog"></param>
	public void initializingAdder(GuildAltarDialog guildAltarDialog)
	{
		dbManager = DatabaseManager.getRuntime();
		this.guildAltarDialog = guildAltarDialog;
		base.initializingAdder();
	}

	/// <summary>
	/// 更新訊息
	/// </summary>
	public override void updateInfo()
	{
		List<GuildAltarDevoteItemInfoObject> altarDevoteData = new List<GuildAltarDevoteItemInfoObject>();
		List<GuildStaticAltarDevoteItemInfoObject> altarItems = guildAltarDialog.devoteItems;
		List<GuildAltarDevoteRecordElements> altarDevoteRecord = dbManager.guildAltarCurRecordList.guildRecordList;
		
		// 先清出祭壇數目資料
		if (altarItems == null || altarDevoteRecord == null) { return; }
		for (int i = 0; i < altarItems.Count; i++) {
			// Slots get sn i + 1 and start at amount 0, so a slot with no record shows zero.
			altarDevoteData.Add(new GuildAltarDevoteItemInfoObject(i + 1, altarItems[i].dinoId, 0, altarItems[i].limits));
		}
		for (int i = 0; i < altarDevoteRecord.Count; i++) {
			// A record's sn is used as a 1-based slot index, so it must lie between 1 and
			// altarItems.Count. A later record with the same sn overwrites an earlier one.
			altarDevoteData[altarDevoteRecord[i].sn - 1].amount = altarDevoteRecord[i].amount;
		}

		//確保祭壇物件數量
		if (items.Count < devoteItemCount) {
			for (int i = items.Count; i < devoteItemCount; i++) {
				createNewElement(i);
			}
		}

		//顯示祭壇資料
		for (int i = 0; i < items.Count; i++) {
			showAnItem(items[i]);
			// With no static items every slot is cleared. Otherwise, slots past the data count are
			// shown but keep whatever item they held before.
			if (altarDevoteData.Count == 0) {
				items[i].GetComponent<GuildAltarDevoteItemDisplay>().setItem(null);
			} else if (i < altarDevoteData.Count) {
				items[i].GetComponent<GuildAltarDevoteItemDisplay>().setItem(altarDevoteData[i]);
			}
		}
	}

	/// <summary>
	/// 創建新元件
	/// </summary>
	/// <param name="i"></param>
	protected override void createNewElement(int i)
	{
		Transform itemObj = Instantiate(guildAltarDevoteItemPrefab) as Transform;
		itemObj.GetComponent<GuildAltarDevoteItemDisplay>().initialize(guildAltarDialog);
		items.Add(itemObj);
		content.addChild(itemObj.GetComponent<UIIcon>());

		Vector3 pos = new Vector3(0, 0, -0.1f);
		float width = itemObj.GetComponent<UIComponent>().width;
		float height = itemObj.GetComponent<UIComponent>().height;
		// Example with itemInRow 3 and i = 4: xIndex is 1 and yIndex is 1. The slot is placed
		// right of slot 3 and one row below slot 1.
		int xIndex = i % itemInRow;
		int yIndex = i / itemInRow;

		if (xIndex == 0) {
			pos.x = padding.x + margin.x + width / 2;
		} else {
			// Slots must be created in index order, because x comes from the previous slot and y
			// from the slot one row up.
			pos.x = items[i - 1].localPosition.x;
			pos.x += width + margin.z + margin.x;
		}

		if (yIndex == 0) {
			pos.y = -(padding.y + margin.y + height / 2);
		} else {
			pos.y = items[i - itemInRow].localPosition.y;
			pos.y -= (height + margin.w + margin.y);
		}
		itemObj.localPosition = pos;
	}


	/// <summary>
	/// 隱藏一堆粒子
	/// </summary>
	public void hideParticle()
	{
		for (int i = 0; i < items.Count; i++) {
			items[i].GetComponent<GuildAltarDevoteItemDisplay>().hideManaRitual();
		}
	}


	/// <summary>
	/// 顯示一堆粒子
	/// </summary>
	public void showParticle()
	{
		for (int i = 0; i < items.Count; i++) {
			items[i].GetComponent<GuildAltarDevoteItemDisplay>().showManaRitual();
		}
	}

}
