/*
 * Runs one tower move. open attaches a TowerDrager to the tower and starts the update coroutine,
 * which shows a cancel button and hint until the drag begins. It then walks the tower's positionID
 * one step per frame toward the drager's target, shifting the neighbours. The move is saved
 * through dbManager.moveHouse, and end restores the camera's mouse boundary and turns on
 * moveTowerDone, both on cancel and on completion.
 */
using UnityEngine;
using System.Collections;

public class TowerMoveDialog : MonoBehaviour {
	CameraControl cameraCtrl;
	DatabaseManager dbManager;
	WindowManager windowManager;
	HouseManager houseManager;

	HouseDialogs houseDialogs;

	public UIIcon background;

	UIButton cancelButton;
	TextMeshEx hint;

	/// <summary>
	/// Turned on by tap or press end of the cancel button; reset at the start of each move, so an
	/// earlier press does not cancel it.
	/// </summary>
	public CoroutineUtility.Trigger cancel = new CoroutineUtility.Trigger();

	/// <summary>
	/// Camera mouse boundary saved before the move and restored in end.
	/// </summary>
	Rect mouseBoundary;

	Tower tower;
	TowerDrager towerDrager;

	public void initialize(){
		cameraCtrl = CameraControl.getRuntime ();
		dbManager = DatabaseManager.getRuntime ();
		windowManager = WindowManager.getRuntime ();
		houseManager = GameObject.Find ("Managers").GetComponent<HouseManager> ();

		houseDialogs = transform.parent.GetComponent<HouseDialogs> ();

		background.transform.position = windowManager.bottom.position + new Vector3 (0, 0.4f, -0.1f);
		background.hide ();

		cancelButton = transform.Find ("CancelButton").GetComponent<UIButton> ();
		cancelButton.transform.Find ("Label").GetComponent<TextMeshEx> ().setText (dbManager.localeString ("dialogs", "cancel"));
		cancelButton.transform.position = windowManager.bottomRight.position + new Vector3 (-1, 0.4f, -0.2f);
		cancelButton.GetComponent<UIEventListener> ().OnTapDelegateList += cancel.turnOn;
		cancelButton.GetComponent<UIEventListener> ().OnPressEndDelegateList += cancel.turnOn;
		cancelButton.hide ();

		hint = transform.Find ("Hint").GetComponent<TextMeshEx> ();
		hint.setText (dbManager.localeString ("dialogs", "house", "moveHint"));
		hint.transform.position = cancelButton.transform.position + new Vector3(-1.2f, -0.04f, 0);
		hint.renderer.enabled = false;
	}

	public void open(Tower tower){
		this.tower = tower;
		towerDrager = tower.gameObject.AddComponent<TowerDrager> ();

		StartCoroutine(update());
	}

	IEnumerator update(){
		cancel.reset ();

		mouseBoundary = cameraCtrl.mouseBoundary;
		// The horizontal limits come from HouseManager.getPositionX for the last tower index and
		// for 0.1, and the y limits come from the saved boundary.
		cameraCtrl.mouseBoundary =  Rect.MinMaxRect (
			HouseManager.getPositionX(houseManager.towers.Count - 1), mouseBoundary.yMax,
			HouseManager.getPositionX(0.1f), mouseBoundary.yMin
		);
		background.show ();
		cancelButton.show ();
		hint.renderer.enabled = true;

		while(!towerDrager.tracking){
			if(cancel.isOn()){
				towerDrager.destroy();
				end();
				yield break;
			}
			yield return null;
		}

		background.hide ();
		cancelButton.hide ();
		hint.renderer.enabled = false;

		// Loops as long as a TowerDrager is still attached to the tower.
		while(tower.GetComponent<TowerDrager>() != null){
			if(towerDrager.targetPositionID < tower.positionID){
				moveRight();
			}else if(towerDrager.targetPositionID > tower.positionID){
				moveLeft();
			}
			yield return null;
		}

		// The save request is not awaited; end follows after 0.3 s.
		StartCoroutine (dbManager.moveHouse ());

		yield return new WaitForSeconds (0.3f);
		end ();

	}

	/// <summary>
	/// A lower target id moves the tower down one id while the neighbour at that id moves up and
	/// gets a fresh TowerMover. For example, tower 3 targeting 1 passes the towers at 2 and then 1
	/// over two frames.
	/// </summary>
	void moveRight(){
		int pid = tower.positionID - 1;
		Tower t = houseManager.getHouseByPositionID (pid);
		if (t != null) {
			TowerMover[] towerMover = t.GetComponents<TowerMover>();
			foreach(var _towerMover in towerMover){
				Destroy(_towerMover);
			}

			t.positionID ++;
			t.gameObject.AddComponent<TowerMover>();
		}
		tower.positionID --;
	}

	/// <summary>
	/// Mirror of moveRight: the tower moves up one id and the neighbour there moves down.
	/// </summary>
	void moveLeft(){
		int pid = tower.positionID + 1;
		Tower t = houseManager.getHouseByPositionID (pid);
		if (t != null) {
			TowerMover[] towerMover = t.GetComponents<TowerMover>();
			foreach(var _towerMover in towerMover){
				Destroy(_towerMover);
			}
			
			t.positionID --;
			t.gameObject.AddComponent<TowerMover>();
		}
		tower.positionID ++;
	}

	void end(){
		background.hide ();
		cancelButton.hide ();
		hint.renderer.enabled = false;

		cameraCtrl.mouseBoundary = mouseBoundary;
		houseDialogs.moveTowerDone.turnOn ();
	}
}
