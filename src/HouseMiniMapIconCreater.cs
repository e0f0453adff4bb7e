/*
 * Builds a horizontal PVP minimap of house slots placed between two background end pieces and a
 * dino icon. Either init clears the old icons, creates one blank slot per position through
 * setHouseNumber, and then paints each slot from its house data. resetIconPostion computes each
 * icon's target x and stretches the background between the end pieces. Update keeps the background
 * fitted to the end pieces and, when focus is on, enlarges the slot nearest the camera. Deleted
 * icons report back through houseIconDeleteDeleget, which removes them and gives the remaining
 * icons new targets to slide to.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class HouseMiniMapIconCreater : UIContent {

	public GameObject houseMinoMapIconPrefab;

	List<HouseMiniMapIcon> houseMiniMapIcons = new List<HouseMiniMapIcon>();

	SpriteSheet houseMiniMapIconSpriteSheet;

	HouseMiniMapIcon dinoMiniMapIcon;
	HouseMiniMapIcon bgMiniMapIcon_01;
	HouseMiniMapIcon bgMiniMapIcon_02;

	public Transform backGroundPrefab;

	/// <summary>
	/// pitch is the outer margin, counted twice in the total width; pitchWithIcon is the gap
	/// between neighbouring house slots.
	/// </summary>
	float pitch = 0.2f;
	float pitchWithIcon = 0.05f;

	// 배경에 대한 설정

	float backGroundSideSize;

	float bgMiniMapIcon_01_x;
	float bgMiniMapIcon_02_x;

	/// <summary>
	/// World x of every tower, sorted from largest to smallest by the HouseManager init.
	/// getFocusHousID returns an index into this list, and setFocusHouse treats that index as a
	/// slot index.
	/// </summary>
	List<float> housePostionX = new List<float>();
	private int lastFocusHouseID = -1;
	private Transform cameraTransform;
	private bool isShowFacusHouse = true;

	/// <summary>
	/// Sums all icon widths plus two margins and the gaps between house slots: three 0.3-wide
	/// houses with three 0.5-wide fixed pieces give 0.9 + 1.5 + 0.4 + 0.1 = 2.9.
	/// </summary>
	public float getMiniMapWidth
	{
		get
		{
			float width = 0.0f;
			width += dinoMiniMapIcon == null? 0:dinoMiniMapIcon.width;
			width += bgMiniMapIcon_01 == null? 0:bgMiniMapIcon_01.width;
			width += bgMiniMapIcon_02 == null? 0:bgMiniMapIcon_02.width;

			for(int i=0;i<houseMiniMapIcons.Count;i++)
			{
				width += houseMiniMapIcons[i].width;
			}

			width += pitch*2;
			width += pitchWithIcon*(houseMiniMapIcons.Count-1);

			return width;
		}
	}

	/// <summary>
	/// Start replaces any assigned prefab with the one loaded from Resources; creatIcon
	/// instantiates this prefab, so icons can only be created once it is set.
	/// </summary>
	void Start () 
	{
		houseMinoMapIconPrefab = Resources.Load("PVP/HouseMiniMapIcon") as GameObject;
	}

	void Update () 
	{
		// The sprite sheet is assigned only in setHouseNumber, so this check waits until an init
		// has created the end pieces that setBackGroundImage reads.
		if (houseMiniMapIconSpriteSheet != null) {
			setBackGroundImage();
		}
		if (isShowFacusHouse) {
			setFocusHouse(getFocusHousID(), false);
		}
	}

	public void init(TribalInfoObject tribalInfo) 
	{
		// This layout has no camera reference, so per-frame focus tracking is switched off.
		isShowFacusHouse = false;
		if(houseMiniMapIcons.Count!=0)
		{
			// The list is cleared, and the icons are destroyed from a copy; removing element i and
			// stepping i back empties the copy one entry at a time.
			List<HouseMiniMapIcon> tempObj = new List<HouseMiniMapIcon>(houseMiniMapIcons);
			houseMiniMapIcons.Clear();
			for(int i =0;i<tempObj.Count;i++)
			{
				HouseMiniMapIcon destoryObj = tempObj[i];
				tempObj.Remove(destoryObj);
				Destroy(destoryObj.gameObject);
				i--;
			}
		}

		// Only houses that get slots are counted: cages, incarceration houses and
		// counterattack-profit houses are skipped. One extra slot is added, and the totem is
		// painted at position 0 last.
		int houseCount = 0;

		for(int i=0; i < tribalInfo.houses.Count; i++)
		{
			HouseDynamicInfoObject obj = tribalInfo.houses[i];
			
			if(obj.type != (int)HouseType.cage && obj.type != (int)HouseType.incarceration && obj.profitType != (int)HouseProfitType.COUNTERATTACK)
			{
				houseCount++;
			}
		}

		setHouseNumber(houseCount+1);
		for(int i=0;i<tribalInfo.houses.Count;i++)
		{
			HouseDynamicInfoObject obj = tribalInfo.houses[i];
			if(obj.type != (int)HouseType.cage && obj.type != (int)HouseType.incarceration && obj.profitType != (int)HouseProfitType.COUNTERATTACK)
			{
				setHouseIconTypeWithProstionID(obj.type, obj.positionID, Tower.getElement(obj.defendedAreaPeopleSequence, tribalInfo));
			}
		}

		setHouseIconTypeWithProstionID((int)HouseType.totem, 0, Element.none);
	}

	public void init(HouseManager hm, bool isShowFacusHouse = true) 
	{
		// Needs an object named CameraPivot in the scene; getFocusHousID measures distances
		// against its x.
		this.cameraTransform = GameObject.Find("CameraPivot").transform;
		this.isShowFacusHouse = isShowFacusHouse;
		// Slots are numbered from 0, so the count is the highest positionID plus one. Starting at
		// 1 guarantees at least two slots.
		int maxPostion = 1;

		// 초기화 누적될까 지우자!
		if(houseMiniMapIcons.Count!=0)
		{
			List<HouseMiniMapIcon> tempObj = new List<HouseMiniMapIcon>(houseMiniMapIcons);
			houseMiniMapIcons.Clear();
			for(int i =0;i<tempObj.Count;i++)
			{
				HouseMiniMapIcon destoryObj = tempObj[i];
				tempObj.Remove(destoryObj);
				Destroy(destoryObj.gameObject);
				i--;
			}
		}

		// 하우스 포지션 얻어내자!
		housePostionX.Clear ();
		for (int i = 0; i < hm.towers.Count; i++) 
		{
			if(maxPostion <hm.towers[i].positionID)
				maxPostion = hm.towers[i].positionID;

			// The collected x values are sorted in descending order below: 3, -1, 5 become 5, 3,
			// -1.
			housePostionX.Add(hm.towers[i].transform.position.x);
		}

		// 정렬
		housePostionX.Sort(delegate(float x, float y) { return -x.CompareTo(y);});

		// 하우스 갯수 정해주자.
		setHouseNumber (maxPostion+1);// 최대값 + 센터 까지!

		// 하우스 아이콘 타입 세팅
		for(int i=0;i<hm.towers.Count;i++)
		{
			setHouseIconTypeWithProstionID(hm.towers[i].type,hm.towers[i].positionID, hm.towers[i].element);
		}
		// strongFocus forces the first layout even when the nearest index equals the previous one.
		if (isShowFacusHouse) {
			setFocusHouse(getFocusHousID(), true);
		}
	}
	/// <summary>
	/// Loads a fresh sprite sheet on every call, because setHouseIconTypeWithProstionID and
	/// creatIcon both draw sprites from it.
	/// </summary>
	private void setHouseNumber(int houseNumber)
	{
		// 스프라이트 시트 로드
		houseMiniMapIconSpriteSheet = new SpriteSheet("Houses/PVPHouseMiniMap/PVPHouseMiniMap");

		// The two end pieces and the dino are created only once and kept across inits.
		// backGroundSideSize stores the unscaled background width, which is later used as the
		// divisor when stretching it.
		if(bgMiniMapIcon_01 == null)
		{
			// 배경이랑 센터 이미지를 설정하자 ㅎ;
			bgMiniMapIcon_01 = creatIcon("Mini_Map_BG_03");
			bgMiniMapIcon_02 = creatIcon("Mini_Map_BG_01");
			dinoMiniMapIcon = creatIcon("MiniMap_Dino");

			// 배경의 사래 설정
			backGroundSideSize = backGroundPrefab.GetComponent<SpriteRenderer>().bounds.size.x;
		}

		// 갯수에 맞춰서 배경과 하우스들을 생성하자
		creatHouseEmptyWithHouseNumber (houseNumber);
		// Passing true moves the icons straight to their positions instead of letting them slide.
		resetIconPostion (true);
	}

	private void creatHouseEmptyWithHouseNumber (int houseNumber)
	{
		for(int i=0;i<houseNumber;i++)
		{
			creatHouseIcon(i);
		}
	}

	/// <summary>
	/// Any unlisted type returns an empty name, which is passed to the sheet lookup unchanged.
	/// </summary>
	private string getHouseIconName (int houseType)
	{
		string houseIconName = string.Empty;

		switch (houseType) {
		case (int)HouseType.voodooTower : houseIconName ="MiniMap_House"; break;
		case (int)HouseType.arrowTower : houseIconName ="MiniMap_ArrowTower"; break;
		case (int)HouseType.eggTower : houseIconName ="MiniMap_EggTower"; break;
		case (int)HouseType.wall : houseIconName ="MiniMap_Wall"; break;
		case (int)HouseType.space : houseIconName = "MiniMap_Empty"; break;
		case (int)HouseType.totem : houseIconName = "MiniMap_Totem"; break;
		}

		return houseIconName;
	}
	
	public void setHouseIconTypeWithProstionID (int houseType, int prostionID, Element element)
	{
		HouseMiniMapIcon obj = getHouseIconWithProstionID(prostionID);
		// Positions that have no slot are ignored.
		if(obj==null) return;

		// Fire, wood and water tint the icon red, green and cyan; none, or any other element,
		// keeps it white.
		Color color = new Color(1,1,1);
		switch(element)
		{
		case Element.fire: color = Color.red; break;
		case Element.wood: color = Color.green; break;
		case Element.water: color = Color.cyan; break;
		case Element.none: break;

		}

		obj.setHouseIcon(houseMiniMapIconSpriteSheet.get(getHouseIconName(houseType)), color);
		obj.hoseType = (HouseType)houseType;
	}

	private HouseMiniMapIcon getHouseIconWithProstionID (int prostionID)
	{
		// Returns the first slot whose houseID matches, or null.
		HouseMiniMapIcon obj = houseMiniMapIcons.Find(delegate (HouseMiniMapIcon x){ return x.houseID == prostionID;});

		return obj;
	}

	private void creatHouseIcon (int houseID)
	{
		// New slots start with the space sprite and the space type, which is how
		// deleteHouseIconWithProstionID recognises unfilled slots.
		HouseMiniMapIcon obj =creatIcon (getHouseIconName ((int)HouseType.space));
		obj.houseID = houseID;
		houseMiniMapIcons.Add (obj);
		obj.hoseType = HouseType.space;

	}

	private HouseMiniMapIcon  creatIcon (string nameIcon)
	{
		// Spawned slightly in front of this object in z, then parented so that later positions are
		// local.
		GameObject go = Instantiate (houseMinoMapIconPrefab, new Vector3(transform.position.x,transform.position.y,transform.position.z-0.001f), Quaternion.identity) as GameObject;

		HouseMiniMapIcon houseMinimapIcon = go.GetComponent<HouseMiniMapIcon>();
		houseMinimapIcon.setHouseIcon(houseMiniMapIconSpriteSheet.get(nameIcon), new Color(1, 1, 1));
		go.transform.parent = this.transform;

		return houseMinimapIcon;
	}

	private void resetIconPostion (bool changeMinMapWidth = false)
	{
		// 배경의 포지션을 조정한다.
		//재정비
		if (changeMinMapWidth) {
			float MiniMaoWidth = getMiniMapWidth;

			// Places the end pieces so their outer edges lie half the total width from the centre.
			// With a total of 2.9 and both ends 0.5 wide, bg_01 sits at -(1.9/2) - 0.25 = -1.2 and
			// bg_02 at 0.95 + 0.25 = 1.2. Without the flag, as after a deletion, the ends keep
			// their old x.
			bgMiniMapIcon_01_x = (MiniMaoWidth - (bgMiniMapIcon_01.width + bgMiniMapIcon_02.width)) / 2 * -1 - bgMiniMapIcon_01.width / 2;
			bgMiniMapIcon_02_x = (MiniMaoWidth - (bgMiniMapIcon_01.width + bgMiniMapIcon_02.width)) / 2 + bgMiniMapIcon_02.width / 2;
			setIconPoint (bgMiniMapIcon_01, changeMinMapWidth);
			setIconPoint (bgMiniMapIcon_02, changeMinMapWidth);
		}

		// 각 하우스와 던전 이미지의 포지션을 조정한다.
		setIconPoint (dinoMiniMapIcon, changeMinMapWidth);
		for (int i=0; i<houseMiniMapIcons.Count; i++) {
			setIconPoint (houseMiniMapIcons [i], changeMinMapWidth);
		}
		setBackGroundImage ();
	}

	private void setIconPoint (HouseMiniMapIcon icon, bool changeMinMapWidth)
	{
		float setPoint = 0;

		if (icon == bgMiniMapIcon_01) {
						setPoint = bgMiniMapIcon_01_x;
				} else if (icon == bgMiniMapIcon_02) {
						setPoint = bgMiniMapIcon_02_x;
				} else if (icon == dinoMiniMapIcon) {
						// Icons are laid out right to left from bg_02's inner edge. Slot k sits
						// past pitch, the widths of slots 0 to k-1, k gaps and half its own width:
						// with 0.3-wide slots and an inner edge at 0.95, slot 1 lands at 0.95 -
						// (0.3 + 0.05 + 0.15 + 0.2) = 0.25. The dino goes beyond every slot.
						setPoint = bgMiniMapIcon_02_x - bgMiniMapIcon_02.width / 2  - (getIconsWidth (houseMiniMapIcons.Count - 1) + pitchWithIcon * houseMiniMapIcons.Count + icon.width / 2 + pitch);
				} else {
						int index = houseMiniMapIcons.FindIndex (delegate (HouseMiniMapIcon a) { return a == icon; });
						setPoint = bgMiniMapIcon_02_x - bgMiniMapIcon_02.width / 2 - (getIconsWidth (index - 1) + pitchWithIcon * (index) + icon.width / 2 + pitch);
				}

		// Without the flag only targetX changes, and the icon's own Update then slides it there.
		if (changeMinMapWidth) {
			icon.transform.localPosition = new Vector3 (setPoint, icon.transform.localPosition.y, icon.transform.localPosition.z);
				}
		icon.targetX = setPoint;
	}

	/// <summary>
	/// Includes the slot at iconIndex itself; a negative index gives 0.
	/// </summary>
	private float getIconsWidth (int iconIndex) // 해당 아이콘까지의 크기를 얻어낸다.
	{
		float width = 0;
		if (iconIndex < 0)
			return width;

		for(int i=0; i<=iconIndex; i++)
		{
			if(i>houseMiniMapIcons.Count)
				break;

			width+=houseMiniMapIcons[i].width;
		}

		return width;

	}

	private void setBackGroundImage ()
	{
		// Stretches the background from bg_01's inner edge to bg_02's inner edge by scaling x by
		// the span over the sprite's own width: a span of 1.9 over a 1.0-wide sprite gives a scale
		// of 1.9.
		backGroundPrefab.localPosition = new Vector3(bgMiniMapIcon_01.transform.localPosition.x + bgMiniMapIcon_01.width / 2, 0, 0);
		float width = Mathf.Abs(backGroundPrefab.localPosition.x - (bgMiniMapIcon_02.transform.localPosition.x - bgMiniMapIcon_02.width / 2));

		backGroundPrefab.localScale = new Vector3(width/backGroundSideSize, 1,1);
	}

	/// <summary>
	/// Called by SendMessage from a dropping icon. The remaining icons only get new targets, so
	/// they slide into place.
	/// </summary>
	public void houseIconDeleteDeleget (GameObject iconObject)
	{
		HouseMiniMapIcon deleteIcon = iconObject.GetComponent<HouseMiniMapIcon>();
		houseMiniMapIcons.Remove (deleteIcon);

		resetIconPostion ();
	}

	public void deleteHouseIconWithProstionID (int prostionID)
	{
		HouseMiniMapIcon icon = getHouseIconWithProstionID (prostionID);
		if (icon == null)
			return;
		// The shake and removal happen later, in the icon's Update and in houseIconDeleteDeleget.
		icon.deleteSelf = true;

		int index = houseMiniMapIcons.FindIndex (delegate (HouseMiniMapIcon a) {return a== icon;});

		// Also marks every space slot from just before the house to the end of the list. When the
		// house is slot 0, both loops start at -1 and mark nothing more.
		for(int i=index-1; i<houseMiniMapIcons.Count && i>=0 ;i++)
		{
			if(houseMiniMapIcons[i].hoseType == HouseType.space)
			{
				houseMiniMapIcons[i].deleteSelf = true;
			}
		}

		// Walks back from just before the house, marking space slots until a non-space slot stops
		// it.
		for(int i=index-1; i>=0;i--)
		{
			if(!(houseMiniMapIcons[i].hoseType == HouseType.space))
			{
				break;
			}
			else
			{
				houseMiniMapIcons[i].deleteSelf = true;
			}
		}
	}

	private void setFocusHouse(int houseProstion, bool strongFocus)
	{
		// Without strongFocus, the layout runs only when the focused index changes. Each run
		// resets every slot, scales the focused one to 1.4, raises it by 0.05 and brings it
		// forward in z, then re-lays out so the wider bounds are included.
		if (!strongFocus && lastFocusHouseID == houseProstion) {
			return;
		} else {
			lastFocusHouseID = houseProstion;
		}

		for (int i = 0; i < houseMiniMapIcons.Count; i++) 
		{
			if(houseProstion==i)
			{
				houseMiniMapIcons[i].transform.localScale = new Vector3(1.4f,1.4f, 1.0f);
				houseMiniMapIcons[i].transform.localPosition = new Vector3(houseMiniMapIcons[i].transform.localPosition.x, 0.05f, -0.002f);
			}
			else 
			{
				houseMiniMapIcons[i].transform.localScale = new Vector3(1.0f,1.0f, 1.0f);
				houseMiniMapIcons[i].transform.localPosition = new Vector3(houseMiniMapIcons[i].transform.localPosition.x, 0.0f, -0.001f);
			}

		}
		resetIconPostion (true);
	}

	private int getFocusHousID()
	{
		// Returns the index of the tower x nearest the camera, or -1 when there are no towers.
		// minLong of 0 means unset, so the first entry fills it; an exact match returns at once,
		// and ties keep the earlier index.
		int minHouseIndex = -1;
		float minLong = 0;

		for (int i = 0; i < housePostionX.Count; i++) {
			float a = Mathf.Abs(housePostionX [i] - this.cameraTransform.position.x);
			if (a == 0)
			{
				minHouseIndex = i;
				break;
			}
			if(minLong ==0)
			{
				minLong = a;
				minHouseIndex = i;
			}
			else if(a < minLong)
			{
				minLong = a;
				minHouseIndex = i;
			}
		}
		return minHouseIndex;
	}
}
