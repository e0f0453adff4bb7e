/*
 * Tower damage bubble. While visible it refreshes every frame, showing the repair wood and stone
 * costs coloured by whether the tribe can afford them. It also shows one of three panels chosen by
 * the tower's damagedLevel: a protection countdown, a damage countdown with the remaining status
 * percent, or a fully-damaged view with that percent. initialize must run before show or Update,
 * because it stores the tower and database that updateInfo reads.
 */
using UnityEngine;

public class DamagedInfoBubble : UIIcon {
	public Color resEnoughColor;
	public Color resNotEnoughColor;

	public UIIcon protectingBg;
	public UIIcon damagingBg;
	public UIIcon fullDamagedBg;

	public TextMeshEx repairCostText;
	public TextMesh woodCost;
	public TextMesh stoneCost;

	public UIIcon protecting;
	public TextMesh protectingTime;

	public UIIcon damaging;
	public TextMesh damagingTime;
	public TextMesh damagingPercent;

	public UIIcon fullDamaged;
	public TextMesh fullDamagedPercent;

	DatabaseManager dbManager;
	SLGTower slgTower;

	public void initialize(SLGTower slgTower){
		dbManager = DatabaseManager.getRuntime();
		this.slgTower = slgTower;

		repairCostText.setText(dbManager.localeString("dialogs", "tower", "repair", "cost"));

		// Starts hidden, so Update skips all work until show is called.
		hide();
	}

	void Update(){
		if(isHiding()){
			return;
		}

		updateInfo();
	}

	public void updateInfo(){
		int cost = slgTower.tower.repairWoodCost;
		woodCost.text = cost.ToString();
		// A cost equal to the current stock counts as affordable.
		woodCost.color = cost <= dbManager.tribeInfo.wood ? resEnoughColor : resNotEnoughColor;

		cost = slgTower.tower.repairStoneCost;
		stoneCost.text = cost.ToString();
		stoneCost.color = cost <= dbManager.tribeInfo.stone ? resEnoughColor : resNotEnoughColor;

		// A damagedLevel at or below 1 shows the protection panel.
		if(slgTower.tower.damagedLevel <= 1){
			protectingBg.show();
			protecting.show();
			damagingBg.hide();
			damaging.hide();
			fullDamagedBg.hide();
			fullDamaged.hide();

			// Time left is the buffer time minus the time elapsed since damage started, clamped to
			// 0. For example, a buffer of 600 with 250 elapsed leaves 350.
			long protectingTimeLeft = dbManager.buildingDamagedBufferTime - (DatabaseManager.now - slgTower.tower.dynamicData.startDamagedTime);
			protectingTimeLeft = protectingTimeLeft < 0 ? 0 : protectingTimeLeft;
			protectingTime.text = UILabel.getTimeLeftString(protectingTimeLeft);
		}
		else if(slgTower.tower.damagedLevel < 2){
			protectingBg.hide();
			protecting.hide();
			damagingBg.show();
			damaging.show();
			fullDamagedBg.hide();
			fullDamaged.hide();

			long damagingTimeOrigin = dbManager.buildingDamagedTotalTime - dbManager.buildingDamagedBufferTime;
			// Elapsed time is measured from the end of the buffer. With a total of 1000, a buffer
			// of 400 and 700 elapsed since damage started: origin 600 minus (700 - 400) leaves
			// 300.
			long damagingTimeLeft = damagingTimeOrigin - (DatabaseManager.now - slgTower.tower.dynamicData.startDamagedTime - dbManager.buildingDamagedBufferTime);
			damagingTimeLeft = damagingTimeLeft < 0 ? 0 : damagingTimeLeft;
			damagingTime.text = UILabel.getTimeLeftString(damagingTimeLeft);

			// A statusDown of 0.25 displays as 75%.
			damagingPercent.text = string.Format("{0:0%}", 1 - slgTower.tower.statusDown);
		}
		else{
			protectingBg.hide();
			protecting.hide();
			damagingBg.hide();
			damaging.hide();
			fullDamagedBg.show();
			fullDamaged.show();

			fullDamagedPercent.text = string.Format("{0:0%}", 1 - slgTower.tower.statusDown);
		}
	}

	public override void show(){
		// Refreshes immediately so the first visible frame already shows current values.
		base.show();
		updateInfo();
	}

	public override void hide(){
		base.hide();
	}
}
