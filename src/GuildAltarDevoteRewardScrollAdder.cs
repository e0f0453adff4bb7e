/*
 * Fills the reward dialog's grid with the devote gifts taken from the static altar info in
 * initializingAdder. updateInfo grows the pool of prefab instances to the gift count, shows one
 * gift per slot and hides the extra slots. createNewElement lays slots out row by row, each
 * relative to its left and upper neighbours.
 */
using System.Collections.Generic;
using UnityEngine;

public class GuildAltarDevoteRewardScrollAdder : UIScrollFieldAdder
{
	/// <summary>
	/// 資料庫管理
	/// </summary>
	private DatabaseManager dbManager;
	private GuildAltarRewardDialog altarRewardDialog;

	/// <summary>
	/// 祭壇獻祭項目預置物
	/// </summary>
	public Transform guildAltarDevoteItemPrefab;
	private List<Transform> items = new List<Transform>();
	private List<GuildStaticAltarDevoteGifts> altarDevoteGifts = new List<GuildStaticAltarDevoteGifts>();

	/// <summary>
	/// 獻祭物品個數
	/// </summary>
	public int itemInRow = 3;

	/// <summary>
	/// 初始設置
	/// </summary>
	/// <param name="altarRewardDialog"></param>
	public void initializingAdder(GuildAltarRewardDialog altarRewardDialog)
	{
		base.initializingAdder();
		dbManager = DatabaseManager.getRuntime();
		this.altarRewardDialog = altarRewardDialog;
		// updateInfo iterates this list, so initializingAdder must run before the first update.
		altarDevoteGifts = dbManager.guildStaticAltarDevoteInfo.altarDevoteGifts;
	}

	/// <summary>
	/// 更新專業分配獻祭獎勵項目
	/// </summary>
	public override void updateInfo()
	{
		//確保獎勵物件數量
		if (items.Count < altarDevoteGifts.Count) {
			for (int i = items.Count; i < altarDevoteGifts.Count; i++) {
				createNewElement(i);
			}
		}

		//顯示獎勵資料
		for (int i = 0; i < items.Count; i++) {
			if (i < altarDevoteGifts.Count) {
				// Slots are filled in reverse. With 3 gifts and 3 slots, slot 0 shows gift 2 and
				// slot 2 shows gift 0.
				items[i].GetComponent<RewardDisplay>().setItem(altarDevoteGifts[items.Count - i - 1]);
				showAnItem(items[i]);
			} else {
				// Surplus slots are hidden rather than destroyed so they can be reused.
				hideAnItem(items[i]);
			}
		}
	}

	/// <summary>
	/// 創建一個新元素
	/// </summary>
	/// <param name="i"></param>
	protected override void createNewElement(int i)
	{
		Transform itemObj = Instantiate(guildAltarDevoteItemPrefab) as Transform;
		itemObj.GetComponent<ItemDisplay>().initialize(true, false);
		items.Add(itemObj);
		content.addChild(itemObj.GetComponent<UIComponent>());

		Vector3 pos = new Vector3(0, 0, -0.1f);
		float width = itemObj.GetComponent<UIComponent>().width;
		float height = itemObj.GetComponent<UIComponent>().height;
		int xIndex = i % itemInRow;
		int yIndex = i / itemInRow;

		if (xIndex == 0) {
			pos.x = padding.x + margin.x + width / 2;
		} else {
			// As in the devote grid, this relies on slots i - 1 and i - itemInRow already
			// existing.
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
}
