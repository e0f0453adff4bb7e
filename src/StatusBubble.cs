/*
 * Fills a floating card for one villager from its People data and wires a compare button. Holding
 * the mouse on the bubble shows the profession description. The compare button opens a
 * "houseDialogs" window for this villager only when no window is already showing.
 */
using UnityEngine;

//村民气泡悬浮窗
public class StatusBubble : MonoBehaviour {
	
	//管理引用
	private DatabaseManager dbManager;
	private WindowManager windowManager;

	//界面组件
	[Header("---- Component Handlers ---------------------------")]
	public SpriteRenderer bg;			//背景
	public UIIcon vipHintBg;			//VIP背景
	public TextMeshEx vipHint;
	public TextMeshEx nameLabel;		//名字
	public GameObject[] stamina;		//精力
	public TextMesh property1;			//特性1
	public TextMesh property2;			//特性2
	public SpriteRenderer element;		//元素
	public SpriteRenderer rank;			//稀有度
	public SpriteRenderer professionIcon;//职业图标
	public TextMeshEx professionLabel;	//职业文本
	public GameObject infoBubble;		//说明气泡
	public TextMeshEx infoLabel;		//说明文本
	public UILabeledButton compareBtn;	//比较按钮

	//游戏资源
	[Header("---- Resources ------------------------------------")]
	public UnityEngine.Color hp;
	public UnityEngine.Color dps;
	public UnityEngine.Color prod;
	public UnityEngine.Color luck;
	public UnityEngine.Sprite[] bgs;
	public UnityEngine.Sprite[] elements;
	public UnityEngine.Sprite[] ranks;

	private Villager villager;

	//初始化
	public void initialize(Villager v, bool isVip) {
		
		dbManager 		= DatabaseManager.getRuntime();
		windowManager 	= WindowManager.getRuntime();
		People data = v.data;

		//数据传递到界面
		villager = v;

		//界面数值
		if (isVip) {
			vipHint.setText(dbManager.localeString("dialogs", "villagerStatusBubble", "Vip"));
			vipHintBg.show();
		} else
			vipHintBg.hide();

		bg.sprite = bgs[(int)data.livesIn];
		nameLabel.setText(data.nickname);
		for (int i = 0; i < stamina.Length; ++i)
			stamina[i].SetActive(i < data.maxStamina);
		// Any type other than worker shows HP and DPS; workers show productivity and luck, each
		// with its own colour.
		if (data.type != People.Type.worker) {
			property1.color = hp;
			property1.text = "HP:" + data.hp;
			property2.color = dps;
			property2.text = "DPS:" + data.dps;
		} else {
			property1.color = prod;
			property1.text = "Prod:" + data.productivity;
			property2.color = luck;
			property2.text = "Luck:" + data.luck;
		}
		element.sprite = elements[(int)data.element];
		rank.sprite = ranks[(int)data.rank];
		// The icon path joins the profession's enum number, padded to three digits, with its name,
		// e.g. value 7 gives "Profession/Icons/007_" followed by the enum name.
		professionIcon.sprite = Resources.Load<Sprite>("Profession/Icons/" + ((int)data.profession).ToString("000") + "_" + data.profession.ToString());
		professionLabel.setText(dbManager.localeString("profession", data.profession.ToString(), "name"));
		infoLabel.setText(dbManager.localeString("profession", data.profession.ToString(), "desc"));
		
		compareBtn.transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "villagerCompare", "btn"));
		UIEventListener btn = compareBtn.GetComponent<UIEventListener>();
		// Tap and press end both call onCompareBtn, where the isShowing check keeps a second
		// window from opening.
		btn.OnTapDelegateList += onCompareBtn;
		btn.OnPressEndDelegateList += onCompareBtn;
		// Starts hidden; OnMouseDown and OnMouseUp, which need a collider on this object, toggle
		// it.
		infoBubble.SetActive(false);
	}

	//事件响应
	//鼠标按下村民
	private void OnMouseDown() {
		//打开说明
		infoBubble.SetActive(true);
	}

	//村民松开鼠标
	private void OnMouseUp() {
		//关闭说明
		infoBubble.SetActive(false);
	}
	
	//点击比较
	public void onCompareBtn(GameObject go) {
		//如果没有窗口已经开启
		if (!windowManager.isShowing()) {
			//打开一个村民比较窗口
			windowManager.open("houseDialogs", this, villager);
		}
	}
}
