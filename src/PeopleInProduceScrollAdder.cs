using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// Fills a horizontal scroll field with one slot per living-area place of a house, plus a final
/// unlock slot when a next size is defined. setLaborInHouse binds the house and builds the slots;
/// updateScrollFieldElements rebuilds them only when the tribe's villager count changes. Residents
/// fill the first slots, sorted best first. The expand and fold buttons tween the field between two
/// rectangles through sizeAnimation and switch every slot between the simple and complete views.
/// </summary>
public class PeopleInProduceScrollAdder : UIScrollFieldAdder {
	private DatabaseManager dbManager;
	private TribalManager tribalManager;
	private ProduceEditPage produceEditPage;

	public UIIcon backgroundMask;
	public UIEventListener backgroundForCut;

	public UIButton expandBtn;
	public UIButton foldBtn;


	public Transform laborDisplay;


	List<People> laborList = new List<People>();
	List<int> peopleInHouse;
	List<LaborInfoDisplay> laborItems = new List<LaborInfoDisplay>();

	public Rect simpleScrollSize;
	public Rect completeScrollSize;

	House house;
	PeopleInfoDisplay.Type displayType;
	/// <summary>
	/// Villager count at the last rebuild, compared each refresh to detect change.
	/// </summary>
	int prvVillagerCount;

	public override void initializingAdder() {
		dbManager = DatabaseManager.getRuntime();
		tribalManager = GameObject.Find("Managers").GetComponent<TribalManager>();
		displayType = PeopleInfoDisplay.Type.Simple;

		base.initializingAdder();

		backgroundForCut.OnTapDelegateList += UIEventListener.blockTapEvent;
		backgroundForCut.OnPressEndDelegateList += UIEventListener.blockPressEndEvent;

		UIEventListener uiEventListener;

		uiEventListener = expandBtn.GetComponent<UIEventListener>();
		uiEventListener.OnTapDelegateList += switchBtnPressed;
		uiEventListener.OnPressEndDelegateList += switchBtnPressed;

		uiEventListener = foldBtn.GetComponent<UIEventListener>();
		uiEventListener.OnTapDelegateList += switchBtnPressed;
		uiEventListener.OnPressEndDelegateList += switchBtnPressed;

		expandBtn.hide();
		foldBtn.hide();
	}


	public void setLaborInHouse(ProduceEditPage produceEditPage, House house) {
		this.house = house;
		this.produceEditPage = produceEditPage;

		peopleInHouse = house.peopleInHouse;
		content.transform.localPosition = Vector3.zero;

		updateInfo();
		resetScollAdder();

		// Stored after updateInfo, so the next refresh rebuilds only if the count moves from here.
		prvVillagerCount = dbManager.tribeInfo.people.Count;
	}


	public override void updateScrollFieldElements() {
		if (dbManager.tribeInfo.people.Count != prvVillagerCount) {
			updateInfo();
			prvVillagerCount = dbManager.tribeInfo.people.Count;
		}
	}

	/// <summary>
	/// With a living area of 3 and a requirement listed for size 4, itemAmount is 4. Residents fill
	/// indices up to their count, index 3 is the unlock slot, and the remaining indices below 3 are
	/// empty places.
	/// </summary>
	public override void updateInfo() {
		int livingAreaWidth = house.dynamicData.livingAreaSize;

		LivingAreaRequirement nextRequirement =
			dbManager.livingAreaRequirements[(HouseType)house.type].ContainsKey(livingAreaWidth + 1) ?
				dbManager.livingAreaRequirements[(HouseType)house.type][livingAreaWidth + 1] :
				null;

		int itemAmount = livingAreaWidth + (nextRequirement == null ? 0 : 1);

		// update items
		for (int i = laborItems.Count; i < itemAmount; i++) {
			createNewElement(i);
		}

		getLaborList();

		for (int i = 0; i < laborItems.Count; i++) {
			if (i < peopleInHouse.Count) {
				laborItems[i].setDataType(PeopleInfoDisplay.DataType.People);
				laborItems[i].setPeople(laborList[i], getWorkingArea(laborList[i].id));
				laborItems[i].show();
				showAnItem(laborItems[i].transform);
			} else if (nextRequirement != null && i == itemAmount - 1) {
				int requirement = nextRequirement.requiredSoulgem;

				// At the required tribal level the slot offers a paid unlock. Below it, an
				// early-access cost of -1 means only a preview, otherwise a direct unlock priced
				// at the early-access soul gems.
				if (dbManager.tribeInfo.tribalLevel >= nextRequirement.requiredTribalLv) {
					laborItems[i].setDataType(PeopleInfoDisplay.DataType.CostUnlock);
				}
				else {
					if (nextRequirement.earlyAccessRequiredSoulgem == -1) {
						laborItems[i].setDataType(PeopleInfoDisplay.DataType.NextUnlock);
					}
					else {
						laborItems[i].setDataType(PeopleInfoDisplay.DataType.DirectUnlock);
						requirement = nextRequirement.earlyAccessRequiredSoulgem;
					}
				}

				laborItems[i].setPeople(null, -1);
				laborItems[i].setUnlockInfo(
					nextRequirement.requiredTribalLv,
					dbManager.tribeInfo.wood, nextRequirement.requiredWood,
					dbManager.tribeInfo.stone, nextRequirement.requiredStone,
					requirement
				);
				laborItems[i].show();
				showAnItem(laborItems[i].transform);
			} else if (i < livingAreaWidth) {
				laborItems[i].setDataType(PeopleInfoDisplay.DataType.Empty);
				laborItems[i].setPeople(null, -1);
				laborItems[i].show();
				showAnItem(laborItems[i].transform);
			} else {
				laborItems[i].hide();
				hideAnItem(laborItems[i].transform);
			}
		}

		// calc size
		content.height = scrollField.height; // height is fit
		// Width is both paddings plus each slot's width and both margins. With paddings 10 and 10,
		// slot width 100, margins 5 and 5 and 3 slots, it comes to 20 + 300 + 30 = 350.
		content.width = padding.x + padding.z;
		content.width += laborItems[0].GetComponent<LaborInfoDisplay>().getDisplayWidth() * itemAmount;
		content.width += (margin.x + margin.z) * itemAmount;

		// Content never gets narrower than the visible field.
		if (content.width <= scrollField.width) content.width = scrollField.width;
	}


	protected override void createNewElement(int i) {
		LaborInfoDisplay temp = Instantiate(laborDisplay).GetComponent<LaborInfoDisplay>();
		temp.initialize(produceEditPage);

		laborItems.Add(temp);
		content.addChild(temp);
		temp.setDisplayType(displayType);

		Vector3 position = new Vector3(0f, -padding.y -margin.y, -0.1f);
		float width = temp.GetComponent<LaborInfoDisplay>().getDisplayWidth();

		// Each slot is placed after the previous one, so slots must be created in index order.
		if (i == 0) {
			position.x = padding.x + margin.x;
		} else {
			position.x = laborItems[i-1].transform.localPosition.x;
			position.x += width + margin.z + margin.x;
		}
		position.y = 0 - (padding.y + margin.y);
		temp.transform.localPosition = position;
	}

	void getLaborList() {
		// Returns before clearing, so an empty house keeps the list from the previous call.
		if (peopleInHouse.Count <= 0) return;

		laborList.Clear();

		for (int i = 0; i < peopleInHouse.Count; i++) {
			laborList.Add(
				tribalManager.peopleManager.people[ peopleInHouse[i] ]
			);
		}
		laborList.Sort(sortByQuality);
	}

	/// <summary>
	/// Scans the produce assignments and returns the produce id held by this person, or -1 when
	/// none matches.
	/// </summary>
	int getWorkingArea(int peopleId) {
		foreach (KeyValuePair<int, ProduceData> p in dbManager.tribeInfo.produceDataList) {
			if (p.Value.peopleID == peopleId) {
				return p.Value.produceID;
			}
		}
		return -1;
	}

	/// <summary>
	/// Sorts best first by rank, then max stamina, productivity and luck, each used only to break a
	/// tie in the one before. Ranks 2 and 3 put the rank-3 person first, because y is compared to
	/// x.
	/// </summary>
	int sortByQuality(People x, People y) {
		float xValue = (float)x.rank;
		float yValue = (float)y.rank;

		if (xValue == yValue) {
			xValue = x.maxStamina;
			yValue = y.maxStamina;
			if (xValue == yValue) {
				xValue = x.productivity;
				yValue = y.productivity;
				if (xValue == yValue) {
					xValue = x.luck;
					yValue = y.luck;
				}
			}
		}
		return (yValue.CompareTo(xValue));
	}



	void switchBtnPressed(GameObject go) {
		// The switch buttons stay hidden while the tween runs and the matching one returns when
		// the sequence ends.
		hideSwitchBtn();

		float animationTime = 0.2f;
		CCActionInterval action = null;

		// Folding tweens the size first and switches the slots to simple afterwards; expanding
		// switches the slots to complete before growing, so the slots are in complete view while
		// the field grows.
		if (displayType == PeopleInfoDisplay.Type.Complete) {
			displayType = PeopleInfoDisplay.Type.Simple;
			CameraControl.getRuntime().showFilter(-5f);

			action = CCSequence.Create(
				CCCallFunc.Create(delegate() {backgroundMask.hide();}),
				
				CCEaseIn.Create(
					CCActionTween.Create(animationTime, sizeAnimation, displayType, 0, 1),
					2
				),

				CCCallFunc.Create(gameObject, "setDisplayType", displayType)
			);
		}
		else {
			displayType = PeopleInfoDisplay.Type.Complete;

			action = CCSequence.Create(
				CCCallFunc.Create(delegate() {backgroundMask.show();}),
				CCCallFunc.Create(gameObject, "setDisplayType", displayType),

				CCEaseOut.Create(
					CCActionTween.Create(animationTime, sizeAnimation, displayType, 0, 1),
				2)
			);
		}

		CocosAction.RunAction(gameObject,
			CCSequence.Create(
				action,
				CCCallFunc.Create(showSwitchBtn)
			)
		);
	}



	void showSwitchBtn() {
		if (displayType == PeopleInfoDisplay.Type.Complete)
		 	foldBtn.show();
		else
		 	expandBtn.show();
	}

	public void hideSwitchBtn() {
		expandBtn.hide();
		foldBtn.hide();
	}

	void setDisplayType(PeopleInfoDisplay.Type type) {
		LaborInfoDisplay item;
		for (int i = 0; i < laborItems.Count; i++) {
			item = laborItems[i].GetComponent<LaborInfoDisplay>();
			item.setDisplayType(type);
		}
	}

	void resetScollAdder() {
		expandBtn.show();
		displayType = PeopleInfoDisplay.Type.Simple;
		setDisplayType(displayType);
		// With value 0 and target Complete, the origin is the simple rectangle, so this snaps the
		// field to the simple size with no tween.
		sizeAnimation(0, PeopleInfoDisplay.Type.Complete);
	}

	/// <summary>
	/// value runs 0 to 1 from the tween; position and size are lerped between the two rectangles,
	/// and the collider is resized to keep input matching the visible area.
	/// </summary>
	public void sizeAnimation(double value, object arg) {
		float eased = (float)value;
		PeopleInfoDisplay.Type target = (PeopleInfoDisplay.Type)arg;

		Rect origin, destination;

		if (target == PeopleInfoDisplay.Type.Simple) {
			origin = completeScrollSize;
			destination = simpleScrollSize;
		}
		else {
			origin = simpleScrollSize;
			destination = completeScrollSize;
		}

		transform.localPosition = new Vector3(
			Mathf.Lerp(origin.x, destination.x, eased),
			Mathf.Lerp(origin.y, destination.y, eased),
			transform.localPosition.z
		);

		scrollField.width = Mathf.Lerp(origin.width, destination.width, eased);
		scrollField.height = Mathf.Lerp(origin.height, destination.height, eased);
		content.height = scrollField.height;

		scrollField.GetComponent<BoxCollider2D>().size = new Vector2(scrollField.width, scrollField.height);
	}

	public LaborInfoDisplay getLaborItem(int index) {
		// Returns null with a log for an index at or past the slot count.
		if (index >= laborItems.Count) {
			Debug.Log("No such item");
			return null;
		}
		return laborItems[index];
	}

	public void switchDisplayToIdle(int peopleID) {
		// Matches the slot by the person's id; nothing happens if that person is not shown.
		LaborInfoDisplay laborItem = laborItems.Find(x => x.getPeople() != null && x.getPeople().id == peopleID);

		if (laborItem != null) laborItem.switchToIdle();
	}

	public bool hasPeople() {
		return (peopleInHouse.Count > 0) ? true : false;
	}


	public void hide() {
		scrollField.hide();
		backgroundMask.hide();
	}

	public void show() {
		scrollField.show();
	}
}
