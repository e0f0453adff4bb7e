/*
 * Keeps a production house's harvest bubble up to date. Each frame it counts monitored produce
 * entries as finished or still producing, checks for a new-space unlock hint and checks for an
 * active bonus-hour window for the house type. It pushes these to the bubble only when any of them
 * changed. initialize must run first; until then dbManager is null and Update does nothing.
 */
using UnityEngine;

public class ProductionHouseHarvestBubbleControl : MonoBehaviour {
	DatabaseManager dbManager;
	public int[] monitoredProduceIDs; // server ID
	private int houseId = -1, houseType = -1;

	[SerializeField] private int _itemDoneCnt = 0;
	public int itemDoneCnt {
		get { return _itemDoneCnt; }
		private set { _itemDoneCnt = value; }
	}
	[SerializeField] private int _itemWorkingCnt = 0;
	public int itemWorkingCnt {
		get { return _itemWorkingCnt; }
		private set { _itemWorkingCnt = value; }
	}
	private bool _isNewSpaceUnlock = false;
	public bool isNewSpaceUnlock {
		get { return _isNewSpaceUnlock; }
		private set { _isNewSpaceUnlock = value; }
	}
	private bool _isBonusHour;
	public bool isBonusHour {
		get { return _isBonusHour; }
		private set { _isBonusHour = value; }
	}

	public HarvestItemBubble harvestBubble = null;

	public void initialize(int houseId, int houseType) {
		dbManager = DatabaseManager.getRuntime();
		this.houseId = houseId;
		this.houseType = houseType;

		// default value
		this.itemDoneCnt = 0;
		this.itemWorkingCnt = 0;

		// One bubble slot per monitored produce ID plus two more, so for example three IDs give
		// five slots.
		this.harvestBubble.initialize(monitoredProduceIDs.Length + 1 + 1); // 1 for new space unlock, 1 for raid window
	}

	void Update () {
		if (dbManager == null) return;
		// update info
		int doneCnt = 0;
		int workingCnt = 0;
		for (int i = 0; i < monitoredProduceIDs.Length; i++) { // calculate done & working item
			int pID = monitoredProduceIDs[i];
			// IDs with no current production entry are counted as neither done nor working.
			if (dbManager.tribeInfo.produceDataList.ContainsKey(pID)) {
				ProduceData pData = dbManager.tribeInfo.produceDataList[pID];
				long produceDuration = dbManager.produceSetting[pID].produceTime;
				// An entry is done only when start plus duration is strictly before now. With
				// start 1000 and duration 500, a now of 1500 still counts as working and 1501
				// counts as done.
				if (pData.startProduceTime + produceDuration < DatabaseManager.now)
					doneCnt++;
				else
					workingCnt++;
			}
		}
		// calculate new space info
		bool isNewSpaceUnlock = false;
		if (dbManager.isShowHouseUnlockHint(houseId)) {
			if (dbManager.houseNewSpaceUnlockHint[houseId]) {
				isNewSpaceUnlock = true;
			}
		}

		// calculate bonus hour
		bool isBonusHour = false;
		// Active when any multiplier setting for this house type has start ≤ now ≤ end, with both
		// ends inclusive.
		isBonusHour = dbManager.produceMultiplesSettings.Find(x => (x.houseType == houseType && (x.startTime <= DatabaseManager.now && x.endTime >= DatabaseManager.now))) != null;

		// update done cnt UI
		if (doneCnt != itemDoneCnt || workingCnt != itemWorkingCnt || isNewSpaceUnlock != this.isNewSpaceUnlock || isBonusHour != this.isBonusHour) {
			itemDoneCnt = doneCnt;
			itemWorkingCnt = workingCnt;
			this.isNewSpaceUnlock = isNewSpaceUnlock;
			this.isBonusHour = isBonusHour;
			// The bubble receives the done count, but the working count collapsed to 1 if anything
			// is in progress and 0 otherwise.
			harvestBubble.updateInfo(itemDoneCnt, (itemWorkingCnt > 0 ? 1 : 0), isBonusHour, isNewSpaceUnlock);
		}
	}
}
