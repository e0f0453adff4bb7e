/*
 * Keeps a scrolling grid of backpack battle items in step with the database backpack. updateInfo
 * filters the backpack into backpackList, grows a pool of display prefabs to match, then fills or
 * hides each display and sizes the content area. createNewElement lays each new display out in
 * rows of itemInRow and forwards its drag starts to the parent BattleItemSelectDialog, so
 * initializingAdder must run first.
 */
using UnityEngine;
using System.Collections.Generic;

//战斗道具ScrollField加成器
public class BattleItemScrollFieldAdder : UIScrollFieldAdder {
	
	//管理者
	private DatabaseManager dbManager;

	//外部组件引用
	private BattleItemSelectDialog battleItemDialog; //战斗道具界面

	//带来的组件参照
	public Transform backpackItemDisplayPrefab;			//背包道具显示预设
	public int itemInRow = 7; 							//一列中能有几个

	//新建组件
	private List<ItemInfoObject> backpackList 	= new List<ItemInfoObject>(); 	//背包道具
	private List<Transform> items 				= new List<Transform>();		//预设组

	//初始化
	public override void initializingAdder() {
		dbManager = DatabaseManager.getRuntime();
		battleItemDialog = transform.parent.GetComponent<BattleItemSelectDialog>();
		//父级初始化
		base.initializingAdder();
	}

	//刷新ScrollField加成器
	public override void updateScrollFieldElements() {
	}

	//更新要显示的内容
	public override void updateInfo() {
		//获取数据
		getItemList();
		//确保至少添加到要显示队伍的长度
		if (items.Count < backpackList.Count)
			for (int i = items.Count; i < backpackList.Count; ++i)
				createNewElement(i);
		//依次修改数据
		for (int i = 0; i < items.Count; ++i)
			if (i < backpackList.Count) {
				// Displays are pooled: those past the list length are hidden, never destroyed, and
				// are reused on later refreshes.
				items[i].GetComponent<ItemDisplay>().setItem(backpackList[i]);
				showAnItem(items[i]);
			} else
				hideAnItem(items[i]);
		//更新容器大小
		content.width = scrollField.width;
		//容器高度
		if (backpackList.Count <= 14)
			content.height = scrollField.height;
		else {
			// Up to 14 items the content keeps the field's height. Past that, e.g. 15 items at 7
			// per row gives ceil(15/7) = 3 rows, so height = padding.y + padding.w + 3 × item
			// height + 3 × (margin.x + margin.z) + one more item height. items[0] exists here
			// because the pool was grown to at least the list length.
			content.height = padding.y + padding.w;
			content.height += items[0].GetComponent<UIComponent>().height * Mathf.Ceil((float)backpackList.Count / (float)itemInRow);
			content.height += (margin.x + margin.z) * Mathf.Ceil((float)backpackList.Count / (float)itemInRow);
			content.height += items[0].GetComponent<UIComponent>().height;
		}
	}

	//获取背包中的道具
	private void getItemList() {
		// The list is rebuilt from scratch on each refresh; entries with an amount of zero or
		// less, or a type not strictly between 3003 and 3510, are dropped.
		backpackList.Clear();
		//读取数据
		//获取所有的道具(筛选)
		foreach (ItemInfoObject item in dbManager.tribeInfo.backpack) {
			//如果剩余不足1件，跳过
			if (item.amount <= 0) continue;
			//战斗道具
			if (3003 < item.type && item.type < 3510)
				backpackList.Add(item);
		}
	}
	
	//生成新元素
	protected override void createNewElement(int i) {
		//生成
		Transform trans = Instantiate(backpackItemDisplayPrefab);
		trans.GetComponent<ItemDisplay>().initialize(true, false);
		//拖拽开始响应
		trans.GetComponent<UIEventListener>().OnDragStartDelegateList += battleItemDialog.startDrag;
		//储存
		items.Add(trans);
		//放入容器
		content.addChild(trans.GetComponent<UIIcon>());
		//设置位置
		Vector3 position = new Vector3(0, 0, -0.1f);
		float width = trans.GetComponent<UIComponent>().width;
		float height = trans.GetComponent<UIComponent>().height;
		// The grid cell comes from the index, e.g. i = 9 at 7 per row gives column 2, row 1.
		// Positions are taken from the left neighbour (i - 1) and from the item one row up (i -
		// itemInRow), so elements must be created in index order, as updateInfo does.
		int x = i % itemInRow;
		int y = i / itemInRow;
		if (x == 0) position.x = padding.x + margin.x + width / 2;
		else { 
			position.x = items[i - 1].localPosition.x;
			position.x += width + margin.z + margin.x;
		}
		if (y == 0) position.y = - (padding.y + margin.y + height / 2);
		else {
			position.y = items[i - itemInRow].localPosition.y;
			position.y -= height + margin.w + margin.y;
		}
		trans.localPosition = position;
	}
}
