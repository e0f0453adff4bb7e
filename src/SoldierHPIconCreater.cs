/*
 * Lays out one HP icon per battlefield soldier in a grid, grouped by soldier type. soldierIDSet
 * must register the soldier IDs first, because an ID's position in soldierIDList selects its group
 * in soldierHPIconsList. cereatSoldierIcon instantiates the prefab, hands it 16 sprites and the
 * soldier's HP, and files it in its group; the icon's destroy delegate removes it again. Every
 * frame each group is sorted by HP and all icons are repositioned, and the grid uses smaller icons
 * and longer rows as the total count grows.
 */
using UnityEngine;
using System.Collections.Generic;

//每個戰場士兵的身上都有 HP Bar , 但DP Bar 是與該士兵 Object 作為連結
//但 HP Icon 會脫離 該士兵對象的附錄，所有 Icon的出現，是由 SoldierHpIconCreater 所創建，與Destory（本來就有）
public class SoldierHPIconCreater : UIContent
{
	private SpriteSheet soldierHpSpriteSheet_S;
	private SpriteSheet soldierHpSpriteSheet_M;
	private SpriteSheet soldierHpSpriteSheet_L;
	private SpriteSheet soldierHpSpriteSheet_XS;

	private  Transform soldierHpItem;

	public Vector3 margin;
	public Vector3 padding;

	public List<int> soldierIDList = new List<int>(); //記錄場上目前有幾種兵;
	/// <summary>
	/// One list per registered ID, in the same order as soldierIDList.
	/// </summary>
	private List<List<SoldierHPIcon>> soldierHPIconsList = new List<List<SoldierHPIcon>>();
	/// <summary>
	/// Running counter used for icon names and the first placement; it keeps rising after deletes.
	/// </summary>
	private int iconID = 0;

	private enum SoldierHPIconType{
		green  = 0,
		yellow = 1,
		orange = 2,
		red = 3
	}

	private enum SoldierHPIconSize{
		s = 0,
		m = 1,
		l = 2,
	}


	//以左下為原點，設定每一大小的 寬
	private float iconWidth_xs = 0.12f ;
	private float iconWidth_s = 0.22f ;
	private float iconWidth_m = 0.3f  ;
	private float iconWidth_l = 0.46f;

	//以左下為原點，設定每一大小的 高
	private float iconHeight_xs = 0.12f ;
	private float iconHeight_s = 0.22f ;
	private float iconHeight_m = 0.3f  ;
	private float iconHeight_l = 0.46f;

	// Use this for initialization
	void Start () {
		soldierHpSpriteSheet_S = new SpriteSheet ("Soldier/PVPSoldierHP/SoldierHpIcon_s");
		soldierHpSpriteSheet_M = new SpriteSheet ("Soldier/PVPSoldierHP/SoldierHpIcon_m");
		soldierHpSpriteSheet_L = new SpriteSheet ("Soldier/PVPSoldierHP/SoldierHpIcon_l");
		soldierHpSpriteSheet_XS = new SpriteSheet ("Soldier/PVPSoldierHP/SoldierHpIcon_xs");
		soldierHpItem = Resources.Load<Transform>("PVP/SoldierHPIcon");
	}

	void Update() {

		//Resort list
		for(int i=0;i<soldierHPIconsList.Count;i++){
			// Lowest HP first within each type, so the weakest soldier sits at the start of its
			// group.
			soldierHPIconsList[i].Sort( (SoldierHPIcon x, SoldierHPIcon y) =>{return x.soldierHp.CompareTo(y.soldierHp);});
		}

		//check iconHp value and sort it

		resetIconPostion();
	}






	public void soldierIconDeleteDeleget(GameObject iconObject){
		SoldierHPIcon icon = iconObject.GetComponent<SoldierHPIcon>();
		deleteSoldierIcon(icon);	
	}

	public void soldierIDSet(List<int> list){

		soldierIDList.AddRange (list);

		//判斷有幾種兵
		for (int a=0;a<soldierIDList.Count;a++) {
			soldierHPIconsList.Add(new List<SoldierHPIcon>());
		}
	}


	//狀態1：創造新 Icon的函數，回拆創造出來的 Icon 
	public SoldierHPIcon cereatSoldierIcon(int soldierID , float soldierHP){
		
		// Initial slot from the running counter; resetIconPostion below replaces it with the real
		// grid slot.
		Vector3 iconPos = getIconPostion (iconID);
		Transform iconTransform = (Transform)Instantiate(soldierHpItem,iconPos,Quaternion.identity);
		SoldierHPIcon temIcon = iconTransform.GetComponent<SoldierHPIcon>();
		temIcon.name ="Icon_"+iconID;
		temIcon.setSoldierHPIcons (getSoldierSprites(soldierID));
		temIcon.soldierID = soldierID;
		temIcon.setHP (soldierHP);
		temIcon.destroyDelegate = soldierIconDeleteDeleget;
		temIcon.hide ();
		
		// Sizing here counts the icons before this one is added; resetIconPostion sizes every icon
		// again afterwards, and the icon's own Update then picks the matching sprite.
		setIconSize (temIcon);
		
		temIcon.setSoldierIcon ();
		
		temIcon.show ();
		
		temIcon.transform.parent = this.transform;
		//search id
		int soldierListIndex = soldierIDList.FindIndex ((int a) => {
			return a == soldierID;
		});
		List<SoldierHPIcon> soldierIconsList = soldierHPIconsList [soldierListIndex];
		soldierIconsList.Add (temIcon); 
		resetIconPostion ();
		iconID++;
		
		return temIcon;
		
	}

	private List<Sprite> getSoldierSprites(int soldierID){
		List<Sprite> soldierSprites = new List<Sprite> ();
		for (int i = 0; i < 4; i++) {
			SoldierHPIconType hpType = (SoldierHPIconType)i;
			// Sprites are stored band by band and size by size, so index = band * 4 + size;
			// soldier 3 at yellow and m is 03_yellow_m at index 6, the slot SoldierHPIcon reads as
			// iconSize + 4.
			soldierSprites.Add (soldierHpSpriteSheet_XS.get(soldierID.ToString("00") + "_" + hpType.ToString()+"_xs"));
			soldierSprites.Add (soldierHpSpriteSheet_S.get (soldierID.ToString("00") + "_" + hpType.ToString()+"_s"));
			soldierSprites.Add (soldierHpSpriteSheet_M.get (soldierID.ToString("00") + "_" + hpType.ToString()+"_m"));
			soldierSprites.Add (soldierHpSpriteSheet_L.get (soldierID.ToString("00") + "_" + hpType.ToString()+"_l"));
		}
		return soldierSprites;
	}

	public void deleteSoldierIcon(SoldierHPIcon icon){
		int soldierListIndex = soldierIDList.FindIndex ((int a) => {
			return a == icon.soldierID;
		});
		List<SoldierHPIcon> soldierIconsList = soldierHPIconsList [soldierListIndex];

		// Removal moves the later icons of this and the following groups back one slot on the
		// repositioning below.
		soldierIconsList.Remove (icon);

		resetIconPostion ();
		
	}

	private void resetIconPostion()
	{
		for(int i=0;i<soldierHPIconsList.Count;i++){
			List<SoldierHPIcon> soldierIconsList = soldierHPIconsList[i];
			for(int k=0;k<soldierIconsList.Count;k++){
				setIconPostion(soldierIconsList[k]);
			}
		}
	}

	private void setIconPostion(SoldierHPIcon icon){
		setIconSize (icon);
		icon.transform.localPosition = getIconPostion (getSoldiersIndex (icon));
	}

	private void setIconSize(SoldierHPIcon icon){
		int soldierCount = getTotalSoldiersNumber();
		// Size tiers: up to 5 icons use 3 (l), 6 to 14 use 2 (m), 15 to 30 use 1 (s) and more use
		// 0 (xs); getIconPostion uses the same bounds.
		if (soldierCount <= 5) {
			icon.iconSize = 3;
		} else if (soldierCount > 5 && soldierCount <= 14) {
			icon.iconSize = 2;
		} else if(soldierCount > 14 && soldierCount <= 30){
			icon.iconSize = 1;
		}
		else
		{
			icon.iconSize = 0;
		}
	}

	// switch combine with setIconSize
	private Vector3 getIconPostion(int soldierIndex){
	
		int totalSoldiersNumber = getTotalSoldiersNumber ();
		//決定圖表的橫列顯示數量
		int lineTypeSize;
		float iconTypeWidth;
		float iconTypeHeight;

		if (totalSoldiersNumber <= 5) {
			lineTypeSize = 5;
			iconTypeWidth = iconWidth_l;
			iconTypeHeight = iconHeight_l;
		} else if (totalSoldiersNumber > 5 && totalSoldiersNumber <= 14) {
			lineTypeSize = 7;
			iconTypeWidth = iconWidth_m;
			iconTypeHeight = iconHeight_m;
		} else if (totalSoldiersNumber > 14 && totalSoldiersNumber <= 30) {
			lineTypeSize = 10;
			iconTypeWidth = iconWidth_s;
			iconTypeHeight = iconHeight_s;
		} else {
			lineTypeSize = 18;
			iconTypeWidth = iconWidth_xs;
			iconTypeHeight = iconHeight_xs;
		}

		// With 10 icons the m tier applies, 7 per row: index 8 lands at column 1, row 1, so x =
		// 0.15 + (0.3 + padding.x) and y = -(0.15 + 0.3 + margin.y).
		int column = soldierIndex % lineTypeSize;
		int row = soldierIndex / lineTypeSize;

		float iconPosX = (iconTypeWidth / 2f) + (iconTypeWidth + padding.x)*column;
		float iconPosY = (iconTypeHeight / 2f) + (iconTypeHeight + margin.y)*row;

		// Rows grow downward, so y is negated, and the first icon's center sits half an icon in
		// from the origin.
		Vector3 now_pos = new Vector3(iconPosX,-iconPosY,0);
		return now_pos;
	}

	private int getSoldiersIndex(SoldierHPIcon icon){
		//取出我到底是第幾個 Icon set
		int soldierListIndex = soldierIDList.FindIndex ((int a) => {
			return a == icon.soldierID;
		});

		List<SoldierHPIcon> soldierIconsList = soldierHPIconsList [soldierListIndex];
		//搜尋該種兵中的 vertion 
		int myIndex = soldierIconsList.FindIndex ((SoldierHPIcon a) => {
			return a == icon;
		});
		// The flat slot is the count of icons in all earlier groups plus this icon's place in its
		// own group.
		return getSoldiersNumberBeforeIconList (soldierListIndex)+myIndex;
	}

	private int getSoldiersNumberBeforeIconList(int listIndex){
		int count = 0;
		for (int i = 0; i < listIndex; i++) {
			count += soldierHPIconsList [i].Count;
		}
		return count;
	}

	private int getTotalSoldiersNumber(){
		int count = 0;
		for (int i = 0; i < soldierHPIconsList.Count; i++) {
			count += soldierHPIconsList [i].Count;
		}
		return count;
	}

}
