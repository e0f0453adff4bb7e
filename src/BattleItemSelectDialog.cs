/*
 * Lets the player equip up to three battle items on one creature by dragging between a backpack
 * grid and three slots. open copies the creature's battleItems into a working list. Drags change
 * that list and the shared database backpack at once, while the creature and the server are
 * updated only in close, and only if a slot changed. startDrag, fed by both the slots and the
 * backpack displays, records the source; Update moves the drag sprite and detects the release;
 * stopDrag applies the drop and refreshes both views.
 */
using UnityEngine;
using System.Collections.Generic;

public class BattleItemSelectDialog : UIDialog {
	
	//管理者，引用
	private DatabaseManager dbManager;
	private DinoDialogs dinoDialogs;

	//游戏组件
	[Header("---- Component Handlers ---------------------------")]
	public BattleItemScrollFieldAdder scrollAdder; 	//ScrollField加成器
	public Transform itemDrager;					//拖拽显示的战斗道具
	public BattleItemDisplay battleItemDisplay; 	//战斗道具显示
	public BoxCollider2D[] slotColliders;			//道具栏碰撞体
	public SpriteRenderer[] glows; 					//道具栏发光图片

	//数据来源
	private DinoDynamicInfoObject dino; //灵兽
	private List<int> items;			//道具栏数据

	//新建数据
	private bool isDragging;	//拖拽中
	private ItemInfoObject dragItem; 	//拖拽道具
	/// <summary>
	/// 0–2 means a slot and 3 means the backpack; it is reset to -1 after each drop.
	/// </summary>
	private int dragFrom; 				//拖拽来源

	//游戏资源
	[Header("---- Resource Links -------------------------------")]
	public UnityEngine.Sprite lockIcon;
	public UnityEngine.Sprite emptyIcon;
	
	//初始化
	public override void initialize () {
		//管理器
		dbManager 		= DatabaseManager.getRuntime();
		dinoDialogs 	= transform.parent.GetComponent<DinoDialogs>();
		//组件初始化
		scrollAdder.initializingAdder();
		battleItemDisplay.initialize();
		//文本初始化
		transform.Find("Title").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "battleItem", "eqipBattleItem"));
		//按键注册
		UIEventListener btn;
		btn = transform.Find("ButtonCancel").GetComponent<UIEventListener>();
		btn.OnTapDelegateList += dinoDialogs.exit.turnOn;
		btn.OnPressEndDelegateList += dinoDialogs.exit.turnOn;
		btn = transform.Find("ButtonBack").GetComponent<UIEventListener>();
		btn.OnTapDelegateList += dinoDialogs.back.turnOn;
		btn.OnPressEndDelegateList += dinoDialogs.back.turnOn;
		//道具栏注册
		for (int i = 0; i < 3; ++i) {
			btn = slotColliders[i].GetComponent<UIEventListener>();
			btn.OnDragStartDelegateList += startDrag;
			btn.OnTapDelegateList += onUnlock;
		}
		//隐藏
		hide();
	}
	
	//选择确认界面
	private void Update() {
		//没有联系灵兽，不刷新
		if (dino == null) return;
		//先全部关闭闪光
		hideAllGlow();
		//选择修改
		itemDrager.localPosition = new Vector3(0, 0, 30);
		// The drag sprite is parked at local z 30 every frame and follows the mouse only while
		// dragging; a glow shows only for backpack drags over an unlocked slot.
		if (isDragging) {
			//跟随鼠标
			itemDrager.position = CameraControl.convertMousePositionToWorld(Input.mousePosition, transform.position.z) + new Vector3(0f, 0.6f, -1.2f);
			//结束拖拽
			if (Input.GetMouseButtonUp(0))
				stopDrag();
			//查看是否有拖拽道具的区域
			if (dragFrom == 3) { //从背包拖拽
				int slot = getMouseSlotPos();
				if (slot >= 0 && slot < 3)
					glows[slot].enabled =true;
			}
		}
	}

	//刷新信息
	public void updateInfo() {
		//刷新(父级内部会确认是否显示)
		scrollAdder.updateInfo();
		//战斗道具显示
		battleItemDisplay.show(items);
	}
	
	//打开
	public void open(bool animated, DinoDynamicInfoObject targetDino) {
		dino = targetDino;
		//复制一份灵兽战斗道具数据
		items = new List<int>();
		// This is a copy, so edits stay out of the creature's data until close compares and
		// commits them.
		items.AddRange(dino.battleItems);
		//显示
		show();
		//开启动画
		if (animated) {
			transform.gameObject.AddComponent<BouncyEffect>().begin(0.4f, 1.5f, 1.5f, 0.05f, -0.1f);
			SFXspeaker.play(transform.gameObject, "SE_Fuse", 0.5f);
		}
	}
	
	//关闭
	public void close() {
		//先检查道具栏是否改变了
		bool itemsChanged = false;
		for (int i = 0; i < 3; ++i) {
			// Only the first three entries are compared; on any difference, the whole working list
			// replaces battleItems and is sent through changeBattleItem.
			if (items[i] != dino.battleItems[i]) {
				itemsChanged = true;
				break;
			}
		}
		if (itemsChanged) {
			//更新灵兽内部战斗道具
			dino.battleItems.Clear();
			dino.battleItems.AddRange(items);
			//更新数据
			StartCoroutine(dbManager.changeBattleItem(dino.id, dino.battleItems.ToArray()));
		}
		//隐藏
		hide();
	}
	
	//重写显示
	public override void show() {
		updateInfo();
		//开启碰撞体
		for (int i = 0; i < 3; ++i)
			slotColliders[i].enabled = true;
		//显示
		base.show();
	}
	
	//重写隐藏
	public override void hide() {
		itemDrager.localPosition = new Vector3(0, 0, 30);
		hideAllGlow();
		battleItemDisplay.hide();
		//关闭碰撞体
		for (int i = 0; i < 3; ++i)
			slotColliders[i].enabled = false;
		base.hide();
	}
	
	//隐藏全部闪光
	private void hideAllGlow() {
		for (int i = 0; i < 3; ++i)
			glows[i].enabled = false;
	}

	//开始拖拽
	public void startDrag(GameObject go, Vector2 delta) {
		//先检查拖拽物品是否是已有物品
		dragFrom = 3;
		for (int i = 0; i < 3; ++i) {
			if (go == slotColliders[i].gameObject) {
				// A negative slot value returns before isDragging is set, so the drag never
				// starts.
				if (items[i] < 0) return; //没有道具的栏位不能被拖拽
				dragItem = new ItemInfoObject(items[i], 1, 1);
				dragFrom = i;
				break;
			}
		}
		//判断拖拽来源，如果来自背包，获取道具信息
		if (dragFrom == 3) //从背包拖拽
			dragItem = go.GetComponent<ItemDisplay>().getItem();
		isDragging = true;
		itemDrager.GetComponent<SpriteRenderer>().sprite = dbManager.getItemIcon(dragItem.type);
	}

	//停止拖拽
	private void stopDrag() {
		int slot = getMouseSlotPos();
		//从背包拖拽
		if (dragFrom == 3) {
			// Dropped on a slot: a repeated class shows a hint and changes nothing. Otherwise any
			// item already in the slot goes back to the backpack, one of the dragged type is taken
			// out, and it takes the slot.
			if (slot < 3) {
				//查看是不是重复类型
				if (checkRepeat(dragItem.type, slot)) {
					StartCoroutine(SystemDialog.confirmDialog(dbManager.localeString("dialogs", "battleItem", "repeatedHint"), string.Empty));
				} else {
					if (items[slot] > BattleItemDisplay.emptySlot)
						addItem(items[slot]);
					reduceItem(dragItem.type);
					items[slot] = dragItem.type;
					//音效
					SFXspeaker.play(gameObject, "runes_mosaic", 1f);
				}
			}
		} else { //从队列拖拽
			//存到背包
			if (slot != dragFrom) {
				addItem(dragItem.type);
				items[dragFrom] = BattleItemDisplay.emptySlot;
			}
		}
		isDragging = false;
		dragItem = null;
		dragFrom = -1;
		updateInfo();
	}

	//查看道具栏中道具是否与拖入道具相同
	//未解锁的槽值为-2, 已解锁未放置道具的槽值为-1
	//战斗道具按每五个编号一类分类
	private bool checkRepeat(int type, int slot) {
		//测试列表
		List<int> testItems = new List<int>();
		// Works on a copy with the candidate already placed. Negative values become -1, -2, -3…,
		// so unfilled slots never match, and types are rounded down to a multiple of five. E.g.
		// slots [3005, empty, locked] with 3007 dropped into slot 1 give [3005, 3005, -1], a
		// repeat; dropping 3012 gives 3010, which is no repeat.
		testItems.AddRange(items);
		testItems[slot] = type;
		//设定assistant_value
		int av = -1;
		for (int i = 0; i < testItems.Count; ++i) {
			if (testItems[i] < 0) {
				testItems[i] = av;
				av -= 1;
			}
			else testItems[i] = testItems[i] - testItems[i] % 5;
		}
		//检查
		if (testItems[0] == testItems[1] || testItems[1] == testItems[2] || testItems[0] == testItems[2])
			return true;
		return false;
	}

	//扣减背包战斗道具
	private void reduceItem(int type) {
		//查看背包中是否有该物品
		List<ItemInfoObject> backpack = dbManager.tribeInfo.backpack;
		// Takes one from the first matching entry and removes that entry once its amount reaches
		// zero.
		ItemInfoObject item = backpack.Find(x => x.type == type);
		item.amount--;
		//清空
		if (item.amount == 0)
			backpack.Remove(item);
	}

	//添加背包战斗道具
	private void addItem(int type) {
		//查看背包中是否有该物品
		List<ItemInfoObject> backpack = dbManager.tribeInfo.backpack;
		//增加
		ItemInfoObject item = backpack.Find(x => x.type == type);
		// Returns one to an existing entry, or adds a new entry built with ItemInfoObject(type, 1,
		// 1) when none matches.
		if (item != null) item.amount++;
		else backpack.Add(new ItemInfoObject(type, 1, 1));
	}

	//获取鼠标位置碰撞体槽位序号
	private int getMouseSlotPos() {
		// 3 means no slot; locked slots are skipped, and the first unlocked slot under the mouse
		// wins.
		int slot = 3;
		for (int i = 0; i < 3; ++i) {
			if (items[i] > BattleItemDisplay.lockedSlot && slotColliders[i].OverlapPoint(CameraControl.convertMousePositionToWorld(Input.mousePosition)) ){ 
				slot = i;
				break;
			}
		}
		return slot;
	}

	//解锁新栏位
	public void onUnlock(GameObject go) {
		//查看序号
		int slot = 0;
		// If go matches no collider, slot 0 is the one checked.
		for (int i = 0; i < 3; ++i) {
			if (slotColliders[i] == go.GetComponent<BoxCollider2D>()) {
				slot = i;
				break;
			}
		}
		//如果已经解锁，直接返回
		if (items[slot] != BattleItemDisplay.lockedSlot)
			return;
		//打开购买道具栏界面
		dinoDialogs.purchaseSlot.turnOn();
	}

	//新开slot
	public void newSlot() {
		//将第一个未解锁的道具栏解锁
		for (int i = 0; i < 3; ++i) {
			// Unlocks only the first locked slot in index order, then refreshes.
			if (items[i] == BattleItemDisplay.lockedSlot) {
				items[i] = BattleItemDisplay.emptySlot;
				break;
			}
		}
		updateInfo();
	}

	//拖拽状态获取
	public bool isDraggingItem() {
		return isDragging;
	}

	//获取指定位置物品
	public int getSlotItem(int index) {
		return items[index];
	}
}
