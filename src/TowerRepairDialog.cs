/*
 * Runs the tower-repair mode, where the player picks damaged defence towers one after another.
 * Each pick is paid for in wood and stone and played as a repair animation. initialize wires the
 * cancel and info buttons to triggers and must run before open. onSelectTarget feeds picks from
 * outside into target, which the update coroutine polls each frame. While the mode is active, the
 * coroutine narrows the camera's drag range; end restores it, hides the UI and raises
 * repairTowerDone on HouseDialogs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TowerRepairDialog : MonoBehaviour {

	private CameraControl cameraCtrl;
	private DatabaseManager dbManager;
	private WindowManager windowManager;
	private HouseManager houseManager;
	private HouseDialogs houseDialogs;

	public Transform topAnchor;
	public Transform bottomRightAnchor;
	public Transform bottomLeftAnchor;
	public UIButton cancelButton;
	public UIButton infoButton;

	/// <summary>
	/// These triggers are set by a tap or press end and are reset by the update loop at the start
	/// of each round.
	/// </summary>
	private CoroutineUtility.Trigger cancel = new CoroutineUtility.Trigger();
	private CoroutineUtility.Trigger infomation = new CoroutineUtility.Trigger();
	/// <summary>
	/// The camera drag range is saved on open so that end can put it back.
	/// </summary>
	private Rect mouseBoundary;

	private SLGTower target;

	public void initialize() {
		cameraCtrl = CameraControl.getRuntime();
		dbManager = DatabaseManager.getRuntime();
		windowManager = WindowManager.getRuntime();
		houseManager = GameObject.Find("Managers").GetComponent<HouseManager>();
		houseDialogs = transform.parent.GetComponent<HouseDialogs>();

		// Each anchor is moved to the matching window-manager corner, and then its local z is
		// reset to 0.
		topAnchor.position = windowManager.top.position;
		topAnchor.localPosition = new Vector3(topAnchor.localPosition.x, topAnchor.localPosition.y, 0f);
		bottomRightAnchor.position = windowManager.bottomRight.position;
		bottomRightAnchor.localPosition = new Vector3(bottomRightAnchor.localPosition.x, bottomRightAnchor.localPosition.y, 0f);
		bottomLeftAnchor.position = windowManager.bottomLeft.position;
		bottomLeftAnchor.localPosition = new Vector3(bottomLeftAnchor.localPosition.x, bottomLeftAnchor.localPosition.y, 0f);

		cancelButton.transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "cancel"));
		cancelButton.GetComponent<UIEventListener>().OnTapDelegateList += cancel.turnOn;
		cancelButton.GetComponent<UIEventListener>().OnPressEndDelegateList += cancel.turnOn;
		infoButton.GetComponent<UIEventListener>().OnTapDelegateList += infomation.turnOn;
		infoButton.GetComponent<UIEventListener>().OnPressEndDelegateList += infomation.turnOn;

		hide();
	}

	public void show() {
		topAnchor.gameObject.SetActive(true);
		bottomRightAnchor.gameObject.SetActive(true);
		bottomLeftAnchor.gameObject.SetActive(true);
	}

	public void hide() {
		topAnchor.gameObject.SetActive(false);
		bottomRightAnchor.gameObject.SetActive(false);
		bottomLeftAnchor.gameObject.SetActive(false);
	}

	public bool isHiding() {
		// The top anchor stands for all three anchors, because show and hide always switch them
		// together.
		return !topAnchor.gameObject.activeSelf;
	}

	public void onSelectTarget(SLGTower target) {
		// Only damaged defence towers are accepted. Any other pick is ignored, and the loop keeps
		// waiting.
		if (target.tower.dynamicData.damaged) {
			if (target.tower.isDefenceTower()) {
				this.target = target;
			}
		}
	}

	public void open() {
		StartCoroutine(update());
	}

	IEnumerator update() {
		
		show();
		mouseBoundary = cameraCtrl.mouseBoundary;
		// The horizontal drag range runs from the position for the last tower to the position for
		// 0.1, and the saved vertical limits are reused.
		cameraCtrl.mouseBoundary = Rect.MinMaxRect(HouseManager.getPositionX(houseManager.towers.Count), mouseBoundary.yMax, HouseManager.getPositionX(0.1f), mouseBoundary.yMin);
		yield return new WaitForSeconds(0.1f);

		while (true) {
			// Each round starts clean, so a pick or button press left over from the previous round
			// is dropped.
			target = null;
			cancel.reset();
			infomation.reset();
			while (target == null) {
				if (cancel.isOn()) {
					end();
					yield break;
				}
				if (infomation.isOn()) {
					// The loop waits for the hint dialog to close before it polls again.
					yield return SystemDialog.textInfoDialog(dbManager.localeString("dialogs", "tower", "repair", "hint"));
				}
				yield return null;
			}

			var woodCost = target.tower.repairWoodCost;
			var stoneCost = target.tower.repairStoneCost;

			// Resources are deducted locally as soon as the server request starts, without waiting
			// for it to finish.
			if (dbManager.tribeInfo.wood >= woodCost && dbManager.tribeInfo.stone >= stoneCost) {
				StartCoroutine(dbManager.repairTower(target.tower.id));
				dbManager.tribeInfo.wood -= woodCost;
				dbManager.tribeInfo.stone -= stoneCost;
				dbManager.missionCenter.updateMissionProgress(MissionCenter.MissionGroup.towerRepair, 1);
				target.changeProfitSpeed();
				target.tower.consumePeopleStaminaForRepair();
				target.tower.dynamicData.damaged = false;
				target.tower.updateDefenseSequence(dbManager.tribeInfo);
				target.hideDamagedInfoUI();

				// The fire points come in world space. They are converted to the tower's local
				// space because the animation is parented to the tower and places its children
				// locally.
				var firePoints3 = target.tower.getDamagedFirePoints();
				Vector2[] firePoints2 = new Vector2[firePoints3.Length];
				for (int i = 0; i < firePoints2.Length; i++) {
					firePoints2[i] = target.tower.transform.InverseTransformPoint(firePoints3[i]);
				}
				Rect fireRange = target.tower.getDamagedFireRange();

				var anime = TowerRepairAnimation.Create(fireRange, firePoints2);
				anime.transform.SetParent(target.tower.transform);
				var position = target.tower.transform.position;
				// The depth comes from the first fire point, or 0 when there are none.
				position.z = firePoints3.Length > 0 ? firePoints3[0].z : 0f;
				anime.transform.position = position;

				// The tower's fire is hidden after the watering stage, matching the animation's
				// timing.
				CocosAction.RunAction(gameObject, CCSequence.Create(
					CCDelayTime.Create(TowerRepairAnimation.WAIT_WATERING_TIME),
					CCCallFunc.Create(target.tower.hideDamagedAnime)
				));
			}
			else {
				// If resources are short, a yes answer sends the player to the gathering camp and
				// leaves the mode. A no answer returns to picking.
				var result = -1;
				SFXspeaker.play(gameObject, "SE_Fuse", 0.5f);
				yield return StartCoroutine(SystemDialog.yesNoDialog(dbManager.localeString("dialogs", "tower", "repair", "notEnough"), res => result = res));
				if (result == SystemDialog.SystemDialogButtonID.YES) {
					houseDialogs.towerMoveToGatheringCamp.turnOn();
					break;
				}
			}
		}

		end();
	}

	/// <summary>
	/// Returns true if any wall, egg, arrow or voodoo tower house is damaged.
	/// </summary>
	bool hasNeedRepairTower() {
		for (int i = 0;i < dbManager.tribeInfo.houses.Count;i++) {
			var house = dbManager.tribeInfo.houses[i];
			if ((HouseType)house.type == HouseType.wall ||
				(HouseType)house.type == HouseType.eggTower ||
				(HouseType)house.type == HouseType.arrowTower ||
				(HouseType)house.type == HouseType.voodooTower) {
				if (house.damaged) {
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Clears the pick and restores the camera drag range before signalling that repair is done.
	/// </summary>
	void end() {
		target = null;
		this.cameraCtrl.mouseBoundary = mouseBoundary;
		houseDialogs.repairTowerDone.turnOn();
		hide();
	}
}
