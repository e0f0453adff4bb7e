/*
 * Picks the icons and label of a return-home marker from a profession and a destination string. A
 * positive number is a tower position looked up through the HouseManager on the "Managers" object.
 * Zero or negative picks a production-house sprite, and a string that does not parse falls back to
 * applyNowhereIcons; an unknown tower or house shows "?".
 */
using UnityEngine;

//回家标记
public class GoHomeBubble : MonoBehaviour {
	
	//游戏组件
	[Header("---- Components -----------------------------------")]
	public SpriteRenderer icon;		//图标
	public SpriteRenderer iconEx;	//额外图标
	public TextMesh label;			//文本，塔楼编号

	//游戏资源
	[Header("---- Resources ------------------------------------")]
	public UnityEngine.Sprite[] icons;
	
	//初始化
	public void initialize(People.Profession profession, string str) {
		int x = 0;
		// Convert.ToInt32 turns a null string into 0, which goes to the production-house branch
		// and then to the default icons.
		try { x = System.Convert.ToInt32(str); }
		catch { applyNowhereIcons(profession); return; }

		if (x > 0)
			applyTowerIcons(profession, x);
		else
			applyProductionHouseIcons(profession, x);
	}

	//处理动态图标
	//应用福利房的图标
	private void applyNowhereIcons(People.Profession profession) {
		//读取信息
		People.Setting s = DatabaseManager.getRuntime().professionSettings[profession];
		label.color = new Color(0.73f, 0, 0.08f);
		//防御者写塔楼抵挡，其他写福利
		if (s.type != People.Type.defender) {
			icon.sprite = null;
			iconEx.sprite = icons[(int)s.livesIn];
			label.text = "X" + "  ";
		} else {
			icon.sprite = icons[(int)s.livesIn];
			iconEx.sprite = null;
			label.text = "X";
		}
	}

	//应用生产房图标
	private void applyProductionHouseIcons(People.Profession profession, int x) {
		// Keys -1 to -4 map to fixed icons entries, e.g. "-2" shows icons[12] in iconEx with an
		// empty label.
		System.Collections.Generic.Dictionary<int, UnityEngine.Sprite> buildings = new System.Collections.Generic.Dictionary<int, UnityEngine.Sprite> {
			{ -1, 	icons[11] },
			{ -2, 	icons[12] },
			{ -3,  	icons[13] },
			{ -4, 	icons[10] },
		};
		if (buildings.ContainsKey(x)) {
			icon.sprite = null;
			iconEx.sprite = buildings[x];
			label.text = string.Empty;
		} else
			applyDefaultHouseIcons();
	}

	//应用塔楼图标
	private void applyTowerIcons(People.Profession profession, int x) {
		GameObject managers = GameObject.Find("Managers");
		Tower t = null;
		if (managers != null) {
			HouseManager hm = managers.GetComponent<HouseManager>();
			t = hm.getHouseByPositionID(x);
		}
		if (t != null) {
			icon.sprite = icons[t.type];
			iconEx.sprite = null;
			label.color = Color.white;
			label.text = x.ToString();
		} else
			applyDefaultHouseIcons();
	}

	//应用默认房屋图标
	private void applyDefaultHouseIcons() {
		icon.sprite = null;
		iconEx.sprite = null;
		label.color = Color.white;
		label.text = "?" + "  ";
	}
}
